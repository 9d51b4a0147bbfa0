#region Description
/********************************************************
* CaptureNumericUpDown                                  *
*                                                       *
* Encapsulation of the .NET winforms NumericUpDown      *
* widget to work with Capture.                          *
*********************************************************/
#endregion

#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

#endregion

namespace Capture.WinForms11
{
    /// <summary>
    /// Summary description for CaptureNumericUpDown.
    /// </summary>
    [ComVisible(false)]
    public class CaptureNumericUpDown : CaptureUpDownBase
    {
        /// <summary>
        /// All construction is left to CaptureUpDownBase.
        /// </summary>
        public CaptureNumericUpDown(Control numericUpDown)
            : base(numericUpDown)
        {
        }

        /// <summary>
        /// After the base succeeds, adds the current value and its bounds as the decimal values
        /// held by the control.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int nRetVal = base.CollectInformation(captureConfigHandle);

            if (nRetVal == Capture.DNET11.CaptureApi.kNoCaptureAgentError)
            {
                NumericUpDown nud = control as NumericUpDown;
                this.AddProperty("Value", false, nud.Value);
                this.AddProperty("Minimum Value", false, nud.Minimum);
                this.AddProperty("Maximum Value", false, nud.Maximum);
            }
            return nRetVal;
        }

        /// <summary>
        /// Parses the requested value as an Int32 and then assigns it to the control. A parse
        /// failure gives the args error, a value outside Minimum..Maximum gives the range error,
        /// and any other failure gives the unknown error.
        /// </summary>
        protected override int SetValue(UpDownBase upDownBase, object valueToSet)
        {
            int nRetVal = Capture.DNET11.CaptureApi.kNoCaptureAgentError;

            int convertedValue = -1;
            try
            {
                // Int32.Parse accepts only whole numbers within the Int32 range, so "2.5" fails
                // with FormatException and "3000000000" fails with OverflowException; both give
                // the args error.
                convertedValue = Int32.Parse(valueToSet.ToString());
            }
            catch (ArgumentNullException)
            {
                nRetVal = Capture.DNET11.ErrorCodes.ERROR_CCMD_SETVALUE_ARGS;
            }
            catch (FormatException)
            {
                nRetVal = Capture.DNET11.ErrorCodes.ERROR_CCMD_SETVALUE_ARGS;
            }
            catch (OverflowException)
            {
                nRetVal = Capture.DNET11.ErrorCodes.ERROR_CCMD_SETVALUE_ARGS;
            }
            if (nRetVal == Capture.DNET11.CaptureApi.kNoCaptureAgentError)
            {
                NumericUpDown numericUpDown = upDownBase as NumericUpDown;
                try
                {
                    // The NumericUpDown Value setter throws ArgumentOutOfRangeException for values
                    // outside Minimum..Maximum, which is mapped to the range error.
                    numericUpDown.Value = (decimal)convertedValue;
                }
                catch (ArgumentOutOfRangeException)
                {
                    nRetVal = Capture.DNET11.ErrorCodes.ERROR_CCMD_SETVALUE_RANGE;
                }
                catch (Exception)
                {
                    nRetVal = Capture.DNET11.ErrorCodes.ERROR_CCMD_SETVALUE_UNKNOWN;
                }
            }
            return nRetVal;
        }
    }
}
