/*
 * Captures a scroll viewer pane. After pane collection succeeds, it captures scroll bars through
 * the scroll pattern. After its children are filtered, if the viewer's own screen rectangle is
 * empty, it points their clipping parent at the viewer's parent instead.
 */
using System;
using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

namespace Capture.UIA
{
    // Represents a control capturer for the "ScrollViewer" pane.
    internal class UIAScrollViewer : UIAPane
    {
        public UIAScrollViewer(UIAElementInfo elementInfo)
            : base(elementInfo)
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int nErrorCode = base.CollectInformation(captureConfigHandle);
            if (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS)
            {
                // Capture scrollbars of scroll viewer by querying controlType of element rather than Name or Automation Id
                CaptureScrollBarsByScrollPatternAndUpdate();
            }

            return nErrorCode;
        }

        override protected int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int nErrorCode = base.DoPostCollectFiltering(captureConfigHandle);
            if (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS)
            {
                // When this rectangle is empty, each child's existing Clipping Parent is removed
                // and replaced with the control ID of this viewer's parent, whether or not the
                // child had one set.
                if (this.ScreenRelativeRectangle.IsEmpty)
                {
                    foreach (CaptureElement child in childControls)
                    {
                        child.RemoveProperty("Clipping Parent");
                        child.AddProperty("Clipping Parent", true, this.ElementInfo.ParentUIAElementControlId);
                    }
                }
            }

            return nErrorCode;
        }
    }
}
