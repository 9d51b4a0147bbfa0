using System;

namespace Capture.WPF3
{
    /// <summary>
    /// A WPF RepeatButton, such as the line and page buttons of a scroll bar or track. It is
    /// recorded as a generic control that is never transmuted into another archetype.
    /// </summary>
    public class WPFRepeatButton : WPFButtonBase
    {
        public WPFRepeatButton(WPFElementInfo elementInfo)
            : base(elementInfo, "GenericControl")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnCode = base.CollectInformation(captureConfigHandle);
            if (returnCode == 0)
            {
                AddProperty("Enable Auto Transmutation", true, false);
            }

            return returnCode;
        }
    }
}
