/*
 * Captures a UI Automation menu item as a MenuItem that reports type Command, no submenu id,
 * unchecked, and its Name as text, once base collection returns 0.
 */
using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;


namespace Capture.UIA
{
	class UIAMenuItem : UIAElement
	{
		public UIAMenuItem(UIAElementInfo elementInfo)
			: base(elementInfo, "MenuItem") 
		{ 
		}

		public override int CollectInformation(System.IntPtr captureConfigHandle)
		{
			int rc = base.CollectInformation(captureConfigHandle);
			if (rc == 0)
			{
				AddProperty("MenuItem Type", false, "Command");
				AddProperty("SubMenuControlId", false, string.Empty);
				// menu is localizable so use the Name instead of the AutomationId
				AddProperty("Text", false, UIAName);
				AddProperty("Checked", false, false);
			}

			return rc;
		}
	}
}
