#region Description
/********************************************************
* CaptureNETWFElement                                   *
*                                                       *
* FAKE control used to visits .NET Winforms windows.    *
* This FAKE control provides services that window       *
* information is always gathered about visited windows. *
*********************************************************/
#endregion

#region Using Directives
using System;
using System.Runtime.InteropServices;
using Capture.DNET11;
#endregion

namespace Capture.WinForms11
{
	/// <summary>
	/// Summary description for CaptureNETWFElement.
	/// </summary>
    public class CaptureNETWFElement : CaptureElement
    {
        /// <summary>
        /// GA_PARENT asks GetAncestor for the real parent window, never the owner.
        /// </summary>
        private const uint GA_PARENT = 1;

        [DllImport("user32.dll")]
        static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        static extern IntPtr GetAncestor(IntPtr hwnd, uint gaFlags);

        /// <summary>
        /// Stands in for a visited window with no dedicated wrapper. Its ID is the handle value as
        /// a string, and it records base window properties when constructed.
        /// </summary>
        public CaptureNETWFElement(IntPtr windowHandle) : base(windowHandle.ToString(), "GenericControl")
        {
            IntPtr desktopHwnd = GetDesktopWindow();
            IntPtr ancestorHwnd = IntPtr.Zero;

            ancestorHwnd = GetAncestor(windowHandle, GA_PARENT);

            // Top-level windows, whose parent is the desktop or none, are reported as "Window";
            // all others keep "GenericControl".
            if(ancestorHwnd == IntPtr.Zero || ancestorHwnd == desktopHwnd)
            {
                this.archetype = "Window";
            }

            WindowHandleInfo handleInfo = new WindowHandleInfo(windowHandle);

            base.AddProperty("Window Class", false, handleInfo.WindowClassName);
            base.AddBaseProperties(
                    handleInfo.Enabled, 
                    handleInfo.IsVisible,
                    handleInfo.HasFocus,
                    true, // checkpoint
                    handleInfo.ScreenRelativeCoordinates,
                    handleInfo.ScreenRelativeClientCoordinates,
                    false, // isTransparent not determined
                    false); // mask present not determined
        }

		/// <summary>
		/// All properties were gathered in the constructor, so this only reports success.
		/// </summary>
		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			// Well, it was called, anyway.
			return 0;
		}
	}
}
