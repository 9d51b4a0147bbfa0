#region Description
/********************************************************
* CaptureTabPage                                        *
*                                                       *
* Encapsulation of the .NET winforms TabPage widget to  *
* work with Capture.                                    *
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
	/// Summary description for CaptureTabPage.
	/// </summary>
	[ComVisible(false)]
    public class CaptureTabPage : CaptureControl
    {
        /// <summary>
        /// Reports a tab page as a "GenericControl" element.
        /// </summary>
        public CaptureTabPage(Control tabPage)
			:	base(tabPage, "GenericControl")
		{}

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int retVal = base.CollectInformation(captureConfigHandle);
            if(retVal == CaptureApi.kNoCaptureAgentError)
            {
                // The page is marked Hide From Checkpoint only after the base succeeds.
                this.AddProperty("Hide From Checkpoint", true, true);
            }
            return retVal;
        }
		/// <summary>
		/// Tab pages return false here, opting out of the base class's MSAA capture assistance.
		/// </summary>
		protected override bool UseMSAACaptureAssistance()
		{
			return false;
		}
    }
}
