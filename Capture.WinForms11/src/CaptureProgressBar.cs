#region Description
/********************************************************
* CaptureProgressBar                                    *
*                                                       *
* Encapsulation of the .NET winforms ProgressBar        *
* widget to work with Capture.                          *
*********************************************************/
#endregion
#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Capture.DNET11;

#endregion


namespace Capture.WinForms11
{
	/// <summary>
	/// Summary description for CaptureProgressBar.
	/// </summary>
	[ComVisible(false)]
    public class CaptureProgressBar : CaptureControl
    {
		public CaptureProgressBar(Control progressBar)
			:	base(progressBar, "ProgressBar")
		{}

        /// <summary>
        /// After the base succeeds, reports the bar's Value, Maximum and Minimum exactly as the
        /// control holds them.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
			int nRetVal					= base.CollectInformation(captureConfigHandle);
			if(nRetVal == CaptureApi.kNoCaptureAgentError)
			{
				// A direct cast, so a control that is not a ProgressBar throws
				// InvalidCastException here instead of being skipped.
				ProgressBar pb			= (ProgressBar)control;

				int value				= pb.Value;
				int maximum				= pb.Maximum;
				int minimum				= pb.Minimum;

				this.AddProperty("Value", false, value);
				this.AddProperty("Maximum Value", false, maximum);
				this.AddProperty("Minimum Value", false, minimum);
			}
			return nRetVal;
        }
    }
}
