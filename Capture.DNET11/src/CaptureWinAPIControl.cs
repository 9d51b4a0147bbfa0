using System;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// An element captured from a native window handle that has no .NET control behind it. Its id
	/// is the window handle.
	/// </summary>
	[ComVisible(false)]
	public class CaptureWinAPIControl : CaptureElement
	{
		private const uint WS_HSCROLL = 0x00100000;
		private const uint WS_VSCROLL = 0x00200000;

		protected WindowHandleInfo windowHandleInfo;

		public CaptureWinAPIControl(WindowHandleInfo windowHandleInfo, string archetype)
			: base(windowHandleInfo.WindowHandle.ToString(), archetype)
		{
			this.windowHandleInfo = windowHandleInfo;
		}

		/// <summary>
		/// Adds the window's base properties and its class name.
		/// </summary>
		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			int ccResult = base.CollectInformation(captureConfigHandle);

			if (ccResult == 0)
			{
				uint style = this.windowHandleInfo.Style;

				AddBaseProperties(this.windowHandleInfo.Enabled,
					this.windowHandleInfo.IsVisible,
					this.windowHandleInfo.HasFocus,
					false,
					this.windowHandleInfo.ScreenRelativeCoordinates,
					this.windowHandleInfo.ScreenRelativeClientCoordinates,
					(style & WS_VSCROLL) == WS_VSCROLL,
					(style & WS_HSCROLL) == WS_HSCROLL);

				AddProperty("Window Class", false, this.windowHandleInfo.WindowClassName);
			}

			return ccResult;
		}
	}
}
