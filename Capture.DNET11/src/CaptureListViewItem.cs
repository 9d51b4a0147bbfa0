using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// One row of a list view; its column cells are added as CaptureListViewSubItem children.
	/// </summary>
	[ComVisible(false)]
	public class CaptureListViewItem : CaptureElement
	{
		/// <summary>
		/// The id joins the owner id and the row index, e.g. "list1:4". Requested is only written
		/// when true and Search Path only when one matched.
		/// </summary>
		public CaptureListViewItem(string ownerControlId, string text, Rectangle bounds,
			Rectangle stateIconRect, Rectangle iconRect, int index, bool focused, bool selected,
			bool enabled, bool requested, bool visible, Rectangle checkBoxRect, bool isChecked,
			string searchPath, ArrayList subItemTexts)
			: base(ownerControlId + ":" + index.ToString(), "ListViewItem")
		{
			AddBaseProperties(enabled, visible, focused, false, bounds, bounds, false, false);
			AddProperty("Text", false, text);
			AddProperty("Index", false, index);
			AddProperty("Selected", false, selected);
			AddProperty("StateIconRect", false, stateIconRect);
			AddProperty("IconRect", false, iconRect);
			AddProperty("CheckBoxRect", false, checkBoxRect);
			AddProperty("Checked", false, isChecked);
			AddProperty("SubItem Text", false, subItemTexts);

			if (requested)
			{
				AddProperty("Requested", false, requested);
			}

			if (searchPath != null && searchPath.Length > 0)
			{
				AddProperty("Search Path", false, searchPath);
			}
		}
	}
}
