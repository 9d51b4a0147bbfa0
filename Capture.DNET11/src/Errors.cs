using System;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// Result code of a capture step that succeeded.
	/// </summary>
	[ComVisible(false)]
	public class Errors
	{
		public const int SUCCESS = 0;
	}
}
