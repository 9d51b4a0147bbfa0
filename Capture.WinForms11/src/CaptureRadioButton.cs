#region Description
/********************************************************
* CaptureRadioButton                                    *
*                                                       *
* Encapsulation of the .NET winforms RadioButton        *
* widget to work with Capture.                          *
*********************************************************/
#endregion
#region Using Directives

using System;
using System.Runtime.InteropServices;
using Capture.DNET11;
using System.Windows.Forms;

#endregion

namespace Capture.WinForms11
{
	/// <summary>
	/// Summary description for CaptureRadioButton.
	/// </summary>
	[ComVisible(false)]
    public class CaptureRadioButton : CaptureButtonBase
    {
        /// <summary>
        /// A radio button drawn with Button appearance is reported as a PushButton.
        /// </summary>
        public CaptureRadioButton(Control button, Appearance radioButtonAppearance)
            :   base(button, radioButtonAppearance == Appearance.Button ? "PushButton" : "RadioButton")
        {
        }
        
		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			int nRetVal					= base.CollectInformation(captureConfigHandle);
			if(nRetVal == CaptureApi.kNoCaptureAgentError)
			{
				// Set the properties that are distinct to RadioButton here
				RadioButton rb			= control as RadioButton;
				// A control that is not a RadioButton makes rb null and throws a
				// NullReferenceException here.
				bool isChecked			= rb.Checked;

				this.AddProperty("Checked", false, isChecked);
			}
			return nRetVal;
		}
	}
}
