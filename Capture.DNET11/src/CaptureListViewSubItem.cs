using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// One column cell of a list view row.
	/// </summary>
	[ComVisible(false)]
	public class CaptureListViewSubItem : CaptureElement
	{
		/// <summary>
		/// The id joins the owner id, the row and the column, e.g. "list1:4:1".
		/// </summary>
		public CaptureListViewSubItem(string ownerControlId, Rectangle rect, bool enabled, string text,
			int row, int column)
			: base(ownerControlId + ":" + row.ToString() + ":" + column.ToString(), "ListViewSubItem")
		{
			AddBaseProperties(enabled, true, false, false, rect, rect, false, false);
			AddProperty("Text", false, text);
			AddProperty("Row Index", false, row);
			AddProperty("Column Index", false, column);
		}
	}
}
