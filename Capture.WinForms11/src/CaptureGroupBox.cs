/*
 * Captures a WinForms GroupBox as a generic control, recording its caption text and the Win32
 * button style properties shared with button captures, with MSAA assistance turned off.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Encapsulates analogical to windios WinAPI Button using .Net Framework
    /// </summary>
    [ComVisible(false)]
    public class CaptureGroupBox : CaptureControl
    {
        public CaptureGroupBox(Control groupBox)
            : base(groupBox, Constants.GENERIC_CONTROL)
        {
        }

        public override int CollectInformation(System.IntPtr captureConfigHandle)
        {
            int nError = base.CollectInformation(captureConfigHandle);
            if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
            {
                GroupBox groupBoxControl = (GroupBox)control;
                string strText = groupBoxControl.Text;

                base.AddProperty(Constants.PROPERTY_TEXT, false, strText);

                // The shared helper adds the legacy Win32 button style properties directly to this
                // element from the wrapped control.
                CaptureButtonBase.CollectLegacyWin32ButtonStyleProperties(this, this.control);
            }
            return nError;
        }

        protected override bool UseMSAACaptureAssistance()
        {
            // Don't let it bounce into the MSAA handling
            return false;
        }
    }
}
