using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// Contains detailed information about a UpDown native window handle for use with non-NET controls in preparation for capture.
	/// This class is similar to NETControlHandle in that Capture operates on information such as this instead
	/// of operating directly on the windowhandle
	/// </summary>
	[ComVisible(false)]
	public class UpDownWindowHandleInfo: WindowHandleInfo
	{
		#region Attributes
		public const string UPDOWNWINDOWCLASSNAME = "msctls_updown32";
		private const UInt32 UDS_HORZ = 64; //Horizontal(minus button points left)
		public readonly Rectangle ForwardButtonRectangle = Rectangle.Empty;
		public readonly Rectangle BackButtonRectangle = Rectangle.Empty;
		public readonly int Radix = 10;
		public readonly int Value = 0;
		public readonly int MinValue = 0;
		public readonly int MaxValue = 0;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="UpDownWindowHandleInfo"/> class.
		/// </summary>
		/// <param name="windowHandle">The window handle.</param>
		public UpDownWindowHandleInfo(IntPtr windowHandle)
			: base(windowHandle)
		{
			// Rectangles stay empty and Radix, Value, MinValue and MaxValue keep their defaults
			// (10, 0, 0, 0) for a null handle or a hidden window.
			if (windowHandle != IntPtr.Zero && this.IsVisible)
			{
				if (this.IsHorizontal)
				{
					// With UDS_HORZ the back button is the left half. A 0..41 wide control gives
					// back 0..20 and forward 20..41, because integer division puts the odd pixel
					// in the forward half.
					BackButtonRectangle = Rectangle.FromLTRB(ScreenRelativeCoordinates.Left,
						ScreenRelativeCoordinates.Top,
					   ScreenRelativeCoordinates.Left + (ScreenRelativeCoordinates.Right - ScreenRelativeCoordinates.Left) / 2,
						ScreenRelativeCoordinates.Bottom);

					// Starts at BackButtonRectangle.Right so the two halves share an edge, which
					// means BackButtonRectangle must be assigned first.
					ForwardButtonRectangle = Rectangle.FromLTRB(BackButtonRectangle.Right,
						ScreenRelativeCoordinates.Top,
						ScreenRelativeCoordinates.Right,
						ScreenRelativeCoordinates.Bottom);
				}
				else
				{
					// Vertical layout puts forward on top. A height of 0..21 gives forward 0..10
					// and back 10..21.
					ForwardButtonRectangle = Rectangle.FromLTRB(ScreenRelativeCoordinates.Left,
						ScreenRelativeCoordinates.Top,
						ScreenRelativeCoordinates.Right,
						ScreenRelativeCoordinates.Top + (ScreenRelativeCoordinates.Bottom - ScreenRelativeCoordinates.Top) / 2);

					BackButtonRectangle = Rectangle.FromLTRB(ScreenRelativeCoordinates.Left,
						ForwardButtonRectangle.Bottom,
						 ScreenRelativeCoordinates.Right,
						ScreenRelativeCoordinates.Bottom);
				}

				Radix = NativeUtils.UpDownCtrlGetBase(windowHandle);
				// X holds the minimum and Y the maximum. The range is not reordered, so MinValue
				// can exceed MaxValue.
				Point MinAndMax = NativeUtils.UpDownCtrlGetRange32(windowHandle);
				MinValue = MinAndMax.X;
				MaxValue = MinAndMax.Y;
				Value = NativeUtils.UpDownCtrlGetPos32(windowHandle);
			}

		}
		#endregion

		#region Properties
		/// <summary>
		/// Tests only the UDS_HORZ bit of Style. Any other style bits are ignored.
		/// </summary>
		public bool IsHorizontal { get { return (this.Style & UDS_HORZ) == UDS_HORZ; } }
		#endregion
	}
}
