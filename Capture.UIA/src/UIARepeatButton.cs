/*
 * Captures a repeat button through the shared button base with the GenericControl archetype. After
 * base collection succeeds it adds an Enable Auto Transmutation property set to false. The factory
 * picks this class by the exact RepeatButton UIA class name.
 */
using System;
using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

namespace Capture.UIA
{
    // Represents a control capturer for the "RepeatButton" control.
    internal class UIARepeatButton : UIAButtonBase
    {
        // Constructor.
        public UIARepeatButton(UIAElementInfo elementInfo)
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
