/*
 * Captures a text element as a Label whose Text property is its UIA name, with a null name
 * becoming an empty string. After its children are filtered, if its screen rectangle has zero or
 * negative width or height, each child that lacks a Clipping Parent gets this element's parent
 * control ID instead. Children that already have a Clipping Parent keep it.
 */
using System;
using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

namespace Capture.UIA
{
    // Represents a control capturer for the "Text" control.
    internal class UIAText : UIAElement
    {
        public UIAText(UIAElementInfo elementInfo)
            : base(elementInfo, @"Label")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int nErrorCode = base.CollectInformation(captureConfigHandle);
            if (nErrorCode == 0)
            {
                // UIAName may be null; the coalesce ensures the Text property is always a string.
                string sText = UIAName ?? string.Empty;
                AddProperty("Text", false, sText);
            }

            return nErrorCode;
        }

        override protected int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int nErrorCode = base.DoPostCollectFiltering(captureConfigHandle);
            if (nErrorCode == 0)
            {
                // If bounding rectangle is not valid, clipping parent likely not set properly.
                if (ScreenRelativeRectangle.Height <= 0 || ScreenRelativeRectangle.Width <= 0)
                {
                    // Skipped when the parent control ID is null or empty, so no empty clipping
                    // parent is ever written to a child.
                    if (!string.IsNullOrEmpty(ElementInfo.ParentUIAElementControlId))
                    {
                        foreach (CaptureElement childControl in childControls)
                        {
                            CapturedProperty cp = childControl.GetProperty("Clipping Parent");
                            if (cp == null) // Don't overwrite a clipping parent that's already set.
                            {
                                childControl.AddProperty("Clipping Parent", true, ElementInfo.ParentUIAElementControlId);
                            }
                        }
                    }
                }
            }

            return nErrorCode;
        }
    }
}
