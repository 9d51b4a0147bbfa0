using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	///  Exposes methods expected of a DNET module
	/// </summary>
	[ComVisible(true)]
	[Guid("9B954E6D-E4DC-4825-89B1-58557CAA105F")]
	public interface IDNETCaptureModule
	{
		/// <summary>
		/// Prepares to trace the provided DLL.
		/// </summary>
		/// <param name="dllPath">Path to the NET object to trace</param>
		/// <returns>Non-zero on error</returns>
		int SetDllPath(string dllPath);

		/// <summary>
		/// Allows the capture core to determine if the handle is a .net control.
		/// </summary>
		/// <param name="windowHandle">The handle to check for .NET type.</param>
		/// <param name="isNETControl">Boolean, output value containing the test result</param>
		/// <returns>Non-zero on error</returns>
		int IsNETControl(IntPtr windowHandle, out bool isNETControl);

		/// <summary>
		/// Capture the .NET Control based upon its windowhandle passed in.
		/// </summary>
		/// <param name="windowHandle">The handle to the window/control to capture</param>
		/// <param name="captureConfigHandle">hadle to capture configuration and statistics object</param>
		/// <param name="controlToken">OUT-string. The symbolic variable name to identify the control in the .QAS or .QAC file.</param>
		/// <param name="writeSelf">OUT- flag to indicate whether WriteControlHTML should write the control for this process.</param>
		/// <param name="writeWinAPIChildren">OUT- flag to indicate whether the capture should write Win32 controls inside this control as children or just write those for this dll</param>
		/// <returns>Non-zero on error</returns>
		int CaptureNETControl(IntPtr windowHandle, IntPtr captureConfigHandle, out string controlToken, out bool writeSelf, out bool writeWinAPIChildren);

		/// <summary>
		/// Attempts to set the control token on the provided submenu. Only for .NET components like ToolStripMenuItem
		/// that can be in the popup window or on the main form.
		/// </summary>
		/// <param name="controlToken">The components token to look up and apply the checkbox token to</param>
		/// <param name="submenuControlId">The control id to look up and apply the token to</param>
		/// <param name="isSet">Out. boolean that indicates whether the checkbox control setter was found</param>
		/// <returns></returns>
		int TrySetSubmenu(string controlToken, string submenuControlId, out bool isSet);
		
		/// <summary>
		/// Post processes the captured .NET control, protecting it from garbage collection
		/// and adding symbols for nested controls
		/// </summary>
		/// <param name="controlToken">The token to identify the main control being captured</param>
		/// <returns>Non-zero on error</returns>
		int PostProcessNETControl(string controlToken);

		/// <summary>
		/// Write the .NET control to the stream
		/// </summary>
		/// <param name="windowHandle">The window handle of the control to write</param>
		/// <param name="stream">The stream to write to</param>
		/// <param name="controlId">ControlID of the control. Request it here for only one call to get it </param>
		/// <returns>Non-zero on error</returns>
		int WriteControlHTML(IntPtr windowHandle, IntPtr stream, string controlId);

		/// <summary>
		/// Write the .NET control token save information to the stream
		/// </summary>
		/// <param name="controlToken">The control token representing the control to write</param>
		/// <param name="stream">The stream to write to</param>
		/// <param name="section">The section of the stream to write to</param>
		/// <returns>Non-zero on error</returns>
		int WriteNETControl(string controlToken, IntPtr stream, int section);

		/// <summary>
		/// Removes the control and all child control tokens from the control Dictionary
		/// </summary>
		/// <param name="controlToken">The control to remove</param>
		/// <returns>Non-zero on error</returns>
		int DeleteNETControl(string controlToken);

		/// <summary>
		/// Remove all unreferenced newcontrol_x_x_x symbols used as control variables in AWS from the control variable spool
		/// </summary>
		/// <param name="captureConfigHandle">The handle to the capture config object. 
		/// Used for spooling control variables</param>
		/// <returns>Non-zero on error</returns>
		int CleanUpUnreferencedSymbols(IntPtr captureConfigHandle);

		/// <summary>
		/// Start intercepting subsequent function calls for load testing purposes.
		/// </summary>
		int StartLoadTestRecord();

		/// <summary>
		/// Stop intercepting function calls for load testing purposes.
		/// </summary>
		int SuspendLoadTestRecord();

		/// <summary>
		/// Resume intercepting function calls for load testing purposes.
		/// </summary>
		int ResumeLoadTestRecord();

		/// <summary>
		/// Complete intercepting function calls for load testing purposes.
		/// </summary>
		int StopLoadTestRecord();
	}
}
