using System;
using System.Runtime.InteropServices;

namespace Capture.DNET2
{
	/// <summary>
	/// Defines the public interface for .NET capture modules. IMPORTANT: failed method calls result in exceptions for COM interop clients
	/// but only a result code for the native libraries. This asymmetry was delibbrate to avoid having to marshall exceptions through native libraries.
	/// </summary>
	[Guid("D8E1E7E3-84F4-4500-BDFF-FD1C588BB058")]
	[ComVisible(true)]
	public interface IDNETCaptureModule
	{		
		/// <summary>
		/// Called by the native code once upon opening the module, if the plugin needs a native dll path in order to load native dependencies.
		/// These dlls are located in the QAComponents subfolder of DubDiag.
		/// </summary>
		/// <param name="dllPath"></param>
		[PreserveSig()]
		int SetDllPath(string dllPath);

		/// <summary>
		/// Determines whether the window handle is declared in one of the known assemblies and its type registered in a supported capture
		/// module.
		/// </summary>
		/// <param name="windowHandle"></param>
		/// <param name="isNETControl">True if the control is handled by .NET</param>
		[PreserveSig()]
		int IsNETControl(IntPtr windowHandle, out bool isNETControl );

		/// <summary>
		/// Specify the windows (Win32 and .NET) handled entirely by the plugin. 
		/// </summary>
		/// <param name="windowHandle"></param>
		/// <param name="captureConfigHandle"></param>
		/// <param name="controlToken"></param>		
		/// <param name="writeSelf">Indicates whether the Capture core should write out the controls 
		/// properties or whether the plugin will perform all the duties</param>
		/// <param name="writeWinAPIChildren">Indicates whether Capture should go into winAPI control children when the plugin has not returned deferred
		/// controls. Example: SysPager may not know about its winAPI child, and may intend for the core to handle it, or it may know about the child
		/// and therefore get "ownership" of the child and all its winAPI children</param>
		[PreserveSig()]
		int CaptureNETControl(IntPtr windowHandle, IntPtr captureConfigHandle, out string controlToken, 
			out bool writeSelf, out bool writeWinAPIChildren);

		/// <summary>
		/// Sets isSet to true if submenu control ID was put in submenu list for the Control, false otherwise
		/// </summary>
		/// <param name="controlToken"></param>
		/// <param name="submenuControlId"></param>
		/// <param name="isSet"></param>
		[PreserveSig()]
		int TrySetSubmenu(string controlToken, string submenuControlId, out bool isSet);
		
		/// <summary>
		/// After the core passed ownership of a control and its dedicated children to the module, it gives the module
		/// a chance to complete the capturing of these control(s) through this method
		/// </summary>
		/// <param name="controlToken"></param>
		[PreserveSig()]
		int PostProcessNETControl(string controlToken);

		/// <summary>
		/// This module is expected to write out HTML to the .HTML export file as needed to reconstruct the special
		/// control to be written by the DubDiagViewer. Again only needed if the module handles special winforms controls
		/// and is capable of displaying them.
		/// </summary>
		/// <param name="windowHandle"></param>
		/// <param name="stream"></param>
		/// <param name="controlId"></param>
		[PreserveSig()]
		int WriteControlHTML(IntPtr windowHandle, IntPtr stream, string controlId);

		/// <summary>
		/// As the final steps of exporting a recording, two version of the winrec format file are written: QAEXPORT.WINREC and DUBDIAG.WINREC.
		/// Winforms controls support a format called .CAP that is an XML document containing type information and control properties.
		/// This method is only needed if the plugin supports special winforms controls, needing special formats. If is not called if the plugin
		/// deferred all windows to the core, or if none of the controls captured requires formatting in a custom format.
		/// </summary>
		/// <param name="controlToken"></param>
		/// <param name="stream"></param>
		/// <param name="section"></param>
		[PreserveSig()]
		int WriteNETControl(string controlToken, IntPtr stream, int section);

		/// <summary>
		/// This method effectively releases the control from recording mode. The module can dispose of the object handle it holds.
		/// </summary>
		/// <param name="controlToken"></param>
		[PreserveSig()]
		int DeleteNETControl(string controlToken);

		#region Recording lifecycle methods

		/// <summary>
		/// Releases resources not be released by the DeleteNETControl method. Called after the Winrec file is saved and all DeleteNETControl methods
		/// called. Once the method returns, the recording session closes. Allows any responsibility retained in the source code
		/// to be passed off and terminate the responsbility of the module entirrely
		/// </summary>
		[PreserveSig()]
		int CleanUpUnreferencedSymbols(IntPtr captureConfigHandle);

		/// <summary>
		/// Result codes come back through PreserveSig rather than as COM exceptions.
		/// </summary>
		[PreserveSig()]
		int StartLoadTestRecord();
		
		/// <summary>
		/// Pauses recording without ending the session.
		/// </summary>
		[PreserveSig()]
		int SuspendLoadTestRecord();

		/// <summary>
		/// Continues recording after a suspend.
		/// </summary>
		[PreserveSig()]
		int ResumeLoadTestRecord();

		/// <summary>
		/// Provides a method called after capture of actions, when the recording ends
		/// </summary>
		[PreserveSig()]
		int StopLoadTestRecord();

		#endregion 
	}
}
