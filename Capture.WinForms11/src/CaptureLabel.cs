/*
 * Captures a WinForms Label as a label control whose only added property is its text; the
 * link-label capture derives from this class.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Captures a Label.
    /// </summary>
    /// <remarks>
    /// WINFORMS CAPTURE LOGIC
    ///
    /// Label
    /// + LinkLabel
    /// </remarks>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class CaptureLabel : CaptureControl
    {
        #region Constructor

        public CaptureLabel(Control label)
            : base(label, Constants.LABEL_CONTROL)
        {
        }

        #endregion

        #region CaptureControl Overrides

        public override int CollectInformation(System.IntPtr captureConfigHandle)
        {
            int nError = base.CollectInformation(captureConfigHandle);
            if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
            {
                Label labelControl = (Label)control;

                // Added only when base collection succeeds; the control must be a Label or a
                // subclass, or the cast throws.
                string strText = labelControl.Text;
                base.AddProperty(Constants.PROPERTY_TEXT, false, strText);
            }
            return nError;
        }

        #endregion

    }
}
