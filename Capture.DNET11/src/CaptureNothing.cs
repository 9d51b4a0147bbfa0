using System;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// Placeholder for a window that another element already captures: neither it nor its
	/// window children are written.
	/// </summary>
	[ComVisible(false)]
	public class CaptureNothing : CaptureElement
	{
		public CaptureNothing(string controlId)
			: base(controlId, "GenericControl")
		{
		}

		public override bool WriteSelf()
		{
			return false;
		}

		public override bool WriteWinAPIChildren()
		{
			return false;
		}
	}
}
