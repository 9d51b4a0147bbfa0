/*
 * Captures a WPF Page under the Window archetype: after base collection succeeds, it reports the
 * page Title as Text plus fixed values for window state, resizing, MDI and title bar visibility.
 */
using System;
using Capture.DNET11;

namespace Capture.WPF3
{
    /// <summary>
    /// WPF Capture Page.
    /// </summary>
    public class WPFPage : WPFElement
    {
        public WPFPage(WPFElementInfo info) : base(info, "Window")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int captureErrorCode = base.CollectInformation(captureConfigHandle);
            if(captureErrorCode == CaptureEvents.NO_ERROR)
            {
                System.Windows.Controls.Page page = elementInfo.FrameworkElement as System.Windows.Controls.Page;

                // A null Title is reported as an empty string rather than skipped.
                string captionText = string.Empty;
                if(page.Title != null)
                {
                    captionText = page.Title;
                }
                AddProperty("Text", false, captionText);

                // Hard code these properties
                AddProperty("Window Is Maximized", false, false);
                AddProperty("Window Is Minimized", false, false);
                // A page is always reported as restored, never maximized or minimized, and as not
                // resizable without a title bar.
                AddProperty("Window Is Restored", false, true);

                AddProperty("Can Resize", false, false);

                AddProperty("MDI", true, false);
                AddProperty("Title Bar Visible", false, false);
            }
            return captureErrorCode;
        }
    }
}
