using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// One item of a list box or of a combo box list. The item has no window of its own, so every
	/// property is given by the owner when the item is made.
	/// </summary>
	[ComVisible(false)]
	public class CaptureListBoxItem : CaptureElement
	{
		private Rectangle itemRect = Rectangle.Empty;
		private bool selected = false;

		/// <summary>
		/// The id joins the owner id and the index, as ListItem does: owner "list1" with index 3
		/// gives "list1:3".
		/// </summary>
		public CaptureListBoxItem(string ownerControlId, string text, int index, Rectangle itemRect,
			bool selected, bool enabled, bool visible)
			: base(ownerControlId + ":" + index.ToString(), "ListBoxItem")
		{
			this.itemRect = itemRect;
			this.selected = selected;

			AddBaseProperties(enabled, visible, false, false, itemRect, itemRect, false, false);
			AddProperty("Text", false, text);
			AddProperty("Index", false, index);
			AddProperty("Selected", false, selected);
		}

		public Rectangle ItemRect
		{
			get { return itemRect; }
		}

		public bool IsSelected
		{
			get { return selected; }
		}
	}
}
