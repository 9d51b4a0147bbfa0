using System;

namespace Capture.DNET11
{
	/// <summary>
	/// The .NET interface to native calls to interact with a capture .dll module/plug-in
	/// </summary>
	public interface ICaptureModule
	{
		/// <summary>
		/// Method to check if the handle provided is a known NET control to the module
		/// </summary>
		/// <param name="windowHandle">Provided handle to check</param>
		/// <returns>True indicating the handle is a known .NET control</returns>
		bool IsNETControl(IntPtr windowHandle);

		/// <summary>
		/// Create a capture element and populate with properties and symbolic ids.
		/// </summary>
		/// <param name="windowHandle">Handle to the window/control to capture</param>
		/// <param name="captureConfigHandle">Handle to the capture configuration object to write progress to</param>
		/// <param name="capElement">The CaptureElement which represents the window in memory that gets
		/// written into the .QAS/QAC file later</param>
		/// <returns>0 on success, non-zero on error.</returns>
		int CreateCaptureElement(IntPtr windowHandle, IntPtr captureConfigHandle, ref CaptureElement capElement );
		
		/// <summary>
		/// Write the represented html of a capture element to the stream.
		/// </summary>
		/// <param name="windowHandle">Handle of window to write</param>
		/// <param name="stream">Stream handle to write to</param>
		/// <param name="controlId">ControlID of the control. The control id is accessible from the window handle but is provided for minimizing interop calls on request</param>
		/// <returns>0 on success, non-zero on error.</returns>
		int WriteControlHTML(IntPtr windowHandle, IntPtr stream, string controlId );
	}
}
