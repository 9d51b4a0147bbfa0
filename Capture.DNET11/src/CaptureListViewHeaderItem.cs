using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// One column of a native header control, made up from the header's item data.
	/// </summary>
	[ComVisible(false)]
	public class CaptureListViewHeaderItem : CaptureElement
	{
		public CaptureListViewHeaderItem(string ownerControlId, Rectangle itemRect, bool visible, string text, int index)
			: base(ownerControlId + ":" + index.ToString(), "ListViewHeaderItem")
		{
			AddBaseProperties(true, visible, false, false, itemRect, itemRect);
			AddProperty("Text", false, text);
			AddProperty("Column Index", false, index);
			AddProperty("Index", false, index);
		}
	}
}
