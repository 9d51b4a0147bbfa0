using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// One node of a tree view: its line, text and expansion box rectangles and its state.
	/// </summary>
	[ComVisible(false)]
	public class CaptureTreeItem : CaptureElement
	{
		private string text = string.Empty;
		private Rectangle textRectangle = Rectangle.Empty;

		/// <summary>
		/// The line rectangle is the node's screen rectangle; the item path names the node from
		/// the root, e.g. "Root/Child".
		/// </summary>
		public CaptureTreeItem(string controlId, string text, string itemPath, bool focused,
			bool selected, bool visible, bool expanded, bool hasChildren, bool hasExpansionBox,
			Rectangle lineRectangle, Rectangle textRectangle, Rectangle expansionBoxRectangle)
			: base(controlId, "TreeItem")
		{
			this.text = text;
			this.textRectangle = textRectangle;

			AddBaseProperties(true, visible, focused, false, lineRectangle, lineRectangle, false, false);
			AddProperty("Text", false, text);
			AddProperty("Item Path", false, itemPath);
			AddProperty("Selected", false, selected);
			AddProperty("Expanded", false, expanded);
			AddProperty("Has Children", true, hasChildren);
			AddProperty("Has Expansion Box", true, hasExpansionBox);
			AddProperty("Expansion Rectangle", true, expansionBoxRectangle);
			AddProperty("Text Rectangle", true, textRectangle);
			AddProperty("Line Rectangle", true, lineRectangle);
		}

		public string Text
		{
			get { return text; }
		}

		public Rectangle TextRectangle
		{
			get { return textRectangle; }
		}
	}
}
