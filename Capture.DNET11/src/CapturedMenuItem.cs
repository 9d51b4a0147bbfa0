using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// One item of a native menu. Its properties are set when it is made; the id of the submenu
	/// it opens is set later, when the submenu is captured.
	/// </summary>
	[ComVisible(false)]
	public class CapturedMenuItem : CaptureElement
	{
		private bool focused;
		private bool enabled;
		private Rectangle itemRect;
		private string submenuControlId = string.Empty;

		public CapturedMenuItem(string ownerControlId, int index, string text, Rectangle itemRect, bool enabled, bool focused, bool isChecked, string menuItemType)
			: base(ownerControlId + ":" + index.ToString(), "MenuItem")
		{
			this.focused = focused;
			this.enabled = enabled;
			this.itemRect = itemRect;

			AddBaseProperties(enabled, !itemRect.IsEmpty, focused, false, itemRect, itemRect);
			AddProperty("Text", false, text);
			AddProperty("Index", false, index);
			AddProperty("MenuItem Type", false, menuItemType);
			AddProperty("Checked", false, isChecked);
			AddProperty("SubMenuControlId", true, this.submenuControlId);
		}

		public bool Focused
		{
			get { return this.focused; }
		}

		public bool Enabled
		{
			get { return this.enabled; }
		}

		public Rectangle ItemRect
		{
			get { return this.itemRect; }
		}

		public string SubmenuControlId
		{
			get { return this.submenuControlId; }
			set
			{
				this.submenuControlId = value;
				AddProperty("SubMenuControlId", true, value);
			}
		}
	}
}
