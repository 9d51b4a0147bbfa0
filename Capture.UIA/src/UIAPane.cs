/*
 * Captures a pane as a generic control and, once base collection succeeds, adds an Enable Auto
 * Transmutation property set to false. Scroll viewers derive from it and inherit this property.
 */
using System;
using Capture.DNET11;

namespace Capture.UIA
{
    // Represents a control capturer for the "Pane" control.
    internal class UIAPane : UIAElement
    {
        public UIAPane(UIAElementInfo elementInfo)
            : base(elementInfo, @"GenericControl")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int nErrorCode = base.CollectInformation(captureConfigHandle);
            if (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS)
            {
                AddProperty("Enable Auto Transmutation", true, false);
            }

            return nErrorCode;
        }
    }
}
