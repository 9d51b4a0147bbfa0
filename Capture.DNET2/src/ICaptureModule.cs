using System;

namespace Capture.DNET2
{
	/// <summary>
	/// This interface defines a plug-in to the C version of Capture. The implementation of this interface is
	/// responsible for handling special .NET winform controls.
	/// </summary>
	public interface ICaptureModule
	{
		/// <summary>
		/// Indicates whether this module knows about and therefore has the responsibilty to capture the a certain control or window.
		/// </summary>
		bool IsNETControl(IntPtr windowHandle);

		/// <summary>
		/// Returns a result code; the element is passed by reference so the module can fill it in.
		/// </summary>
		int CreateCaptureElement(IntPtr windowHandle, IntPtr captureConfigHandle, ref CaptureElement capElement);

		/// <summary>
		/// Returns a result code rather than throwing.
		/// </summary>
		int WriteControlHTML(IntPtr windowHandle, IntPtr stream, string controlId);
	}
}
