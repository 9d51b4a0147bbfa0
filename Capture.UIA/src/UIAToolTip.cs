using System;
using Capture.DNET11;
using Capture.Interop;

namespace Capture.UIA
{
    /// <summary>
    /// Tooltip window that is always recorded as transient.
    /// </summary>
    class UIAToolTip : UIAWindow
    {
        public UIAToolTip(UIAElementInfo elementInfo)
            : base(elementInfo)
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int ret = base.CollectInformation(captureConfigHandle);
            if (ret == 0)
            {
                // UIAWindow may already have added the transient property. Get rid of it.
                this.RemoveProperty("Transient");

                // This is a tooltip, it should always be transient
                this.AddProperty("Transient", false, true);
            }
            return ret;
        }
    }
}
