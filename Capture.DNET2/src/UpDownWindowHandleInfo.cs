using System;
using System.Drawing;

namespace Capture.DNET2
{
	/// <summary>
	/// Window information for an up-down control: its button rectangles, range, value and radix.
	/// </summary>	
	[System.Runtime.InteropServices.ComVisible(false)] //not com-visible
	public class UpDownWindowHandleInfo : WindowHandleInfo
	{
		/// <summary>
		/// Window class name of the common up-down control; callers compare a window's class
		/// against it to pick this info type.
		/// </summary>
		public const string UPDOWNWINDOWCLASSNAME = "msctls_updown32";

		/// <summary>
		/// Style bit for a horizontal up-down control; when clear, the buttons are stacked
		/// vertically.
		/// </summary>
		const uint UDS_HORZ = 0x0040;

		public readonly int Value;

		public readonly int MinValue;

		public readonly int MaxValue;

		public readonly Rectangle ForwardButtonRectangle = Rectangle.Empty;

		public readonly Rectangle BackButtonRectangle = Rectangle.Empty;

		public readonly int Radix = 10;

		/// <summary>
		/// Class constructor
		/// </summary>
		public UpDownWindowHandleInfo(IntPtr windowHandle)
			: base(windowHandle)
		{
			// For a zero handle or a hidden window, both button rectangles stay empty, the values
			// stay zero and the radix stays 10.
			if (windowHandle != IntPtr.Zero && IsVisible)
			{
				// get the rect of the buttons, depending on orientation
				if (IsHorizontal)
				{
					// Horizontal: the back button takes the left half, rounded down by integer
					// division, so a 21-pixel width gives 10 and 11.
					this.BackButtonRectangle = Rectangle.FromLTRB(ScreenRelativeCoordinates.Left,
																ScreenRelativeCoordinates.Top,
																ScreenRelativeCoordinates.Left + (ScreenRelativeCoordinates.Right - ScreenRelativeCoordinates.Left) / 2,
																ScreenRelativeCoordinates.Bottom);

					// Starts at the back button's right edge so the two halves share a border and
					// leave no gap.
					this.ForwardButtonRectangle = Rectangle.FromLTRB(this.BackButtonRectangle.Right,
																ScreenRelativeCoordinates.Top,
																ScreenRelativeCoordinates.Right,
																ScreenRelativeCoordinates.Bottom);
				}
				else
				{
					// Vertical: the forward button is the top half, e.g. a 20-pixel height gives
					// rows 0 to 10.
					this.ForwardButtonRectangle = Rectangle.FromLTRB(ScreenRelativeCoordinates.Left,
																ScreenRelativeCoordinates.Top,
																ScreenRelativeCoordinates.Right,
																ScreenRelativeCoordinates.Top + (ScreenRelativeCoordinates.Bottom - ScreenRelativeCoordinates.Top) / 2);

					// Starts at the forward button's bottom so the lower half covers the rest,
					// including any odd pixel.
					this.BackButtonRectangle = Rectangle.FromLTRB(ScreenRelativeCoordinates.Left,
																this.ForwardButtonRectangle.Bottom,
																ScreenRelativeCoordinates.Right,
																ScreenRelativeCoordinates.Bottom);

				}

				
				// value attributes
				// get the radix
				int radix = NativeUtils.UpDownCtrlGetBase(windowHandle);

				// min and max values
				Point range = NativeUtils.UpDownCtrlGetRange32(windowHandle);

				// value of the up-down control, in the control's radix
				int currentValue = NativeUtils.UpDownCtrlGetPos32(windowHandle);

				// The range's X holds the minimum and Y the maximum.
				this.MinValue = range.X;
				this.MaxValue = range.Y;
				this.Value = currentValue;
				this.Radix = radix;

			}
		}

		/// <summary>
		/// True when the control's style has the horizontal bit set.
		/// </summary>
		public bool IsHorizontal
		{
			get
			{
				// Masks the style so other style bits do not affect the result.
				return (this.Style & UDS_HORZ) == UDS_HORZ;
			}
		}
	} // end of UpDownWindowHandleInfo class
} // end of namespace
