#region Description
/********************************************************
* CapturePictureBox                                     *
*                                                       *
* Encapsulation of the .NET winforms Image widget to    *
* work with Capture.                                    *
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
	/// Summary description for CapturePictureBox.
	/// </summary>
	[ComVisible(false)]
    public class CapturePictureBox : CaptureControl
    {
		/// <summary>
		/// Reports a picture box as an "Image" element.
		/// </summary>
		public CapturePictureBox(Control pictureBox)
			:	base(pictureBox, "Image")
		{}

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
			int nRetVal					= base.CollectInformation(captureConfigHandle);
			if(nRetVal == CaptureApi.kNoCaptureAgentError)
			{
				// Click Through is always reported as false.
				this.AddProperty("Click Through", true, false);

				PictureBox pb			= control as PictureBox;
				if(pb != null)
				{
					// Src is reported only when the control really is a PictureBox, and its value
					// is always an empty string.
					string url			= string.Empty;
					this.AddProperty("Src", false, url);
				}
			}
			return nRetVal;
        }
    }
}
