using System;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// Result code the capture agent reports when a step raised no error.
	/// </summary>
	[ComVisible(false)]
	public class CaptureApi
	{
		public const int kNoCaptureAgentError = 0;
	}
}
