using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// One tab of a tab control, made from the tab's text and rectangle.
	/// </summary>
	[ComVisible(false)]
	public class CaptureTabItem : CaptureElement
	{
		/// <summary>
		/// The id joins the owner id and the tab index, e.g. "tabs1:2".
		/// </summary>
		public CaptureTabItem(string ownerControlId, string text, int index, Rectangle rect,
			bool selected, bool focused)
			: base(ownerControlId + ":" + index.ToString(), "TabItem")
		{
			AddBaseProperties(true, true, focused, false, rect, rect, false, false);
			AddProperty("Text", false, text);
			AddProperty("Index", false, index);
			AddProperty("Selected", false, selected);
		}
	}
}
