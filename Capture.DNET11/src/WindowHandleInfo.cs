/*
 * Wraps a native window handle and answers questions about that window by calling Win32 through
 * NativeUtils on every property read, so nothing is cached and two reads can differ if the window
 * changes meanwhile. Style bits feed IsPopup, CanResize, IsTabStop and IsTopmost. GetAncestor,
 * GetWindow and EnumChildWindows give related windows, each wrapped in a new WindowHandleInfo, or
 * null or IntPtr.Zero when there is none.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace Capture.DNET11
{
	/// <summary>
	/// Contains information about a native window handle for use with non-NET controls in preparation for capture.
	/// Each value is read from the window when it is asked for.
	/// </summary>
	[ComVisible(false)]
	public class WindowHandleInfo
	{
		#region Attributes
		/// <summary>
		/// Win32 window style bits tested against Style; WS_EX_TOPMOST is an extended style and is
		/// tested against ExtendedStyle.
		/// </summary>
		private const uint WS_POPUP = 0x80000000;
		private const uint WS_THICKFRAME = 0x00040000;
		private const uint WS_TABSTOP = 0x00010000;
		private const uint WS_EX_TOPMOST = 0x00000008;
		/// <summary>
		/// GWL_ values index GetWindowLong, GA_ values are GetAncestor flags, and GW_HWNDPREV is a
		/// GetWindow command.
		/// </summary>
		private const int GWL_STYLE = -16;
		private const int GWL_EXSTYLE = -20;
		private const uint GA_PARENT = 1;
		private const uint GA_ROOT = 2;
		private const uint GW_HWNDPREV = 3;
		private const string WPFWINDOWCLASSPREFIX = "HwndWrapper[";

		private IntPtr windowHandle;
		#endregion

		#region Constructors
		public WindowHandleInfo(IntPtr windowHandle)
		{
			this.windowHandle = windowHandle;
		}
		#endregion

		#region Properties
		public IntPtr WindowHandle
		{
			get { return this.windowHandle; }
		}

		public uint Style
		{
			get { return (uint)NativeUtils.GetWindowLong(this.windowHandle, GWL_STYLE); }
		}

		public uint ExtendedStyle
		{
			get { return (uint)NativeUtils.GetWindowLong(this.windowHandle, GWL_EXSTYLE); }
		}

		/// <summary>
		/// The window rectangle in screen coordinates.
		/// </summary>
		public Rectangle ScreenRelativeCoordinates
		{
			get
			{
				// GetWindowRect's result is not checked, so if it fails the zero-filled RECT is
				// converted as it is.
				NativeUtils.RECT rect = new NativeUtils.RECT();
				NativeUtils.GetWindowRect(this.windowHandle, ref rect);
				return rect.ToRectangle();
			}
		}

		/// <summary>
		/// The client rectangle in screen coordinates.
		/// </summary>
		public Rectangle ScreenRelativeClientCoordinates
		{
			get
			{
				// GetClientRect gives a rectangle whose top-left is 0,0, and ClientToScreen maps
				// that origin to the screen. For example, a 200x100 client area whose origin maps
				// to (350,120) becomes the rectangle (350,120,200,100).
				NativeUtils.RECT rect = new NativeUtils.RECT();
				NativeUtils.GetClientRect(this.windowHandle, ref rect);
				Point origin = new Point(0, 0);
				NativeUtils.ClientToScreen(this.windowHandle, ref origin);
				Rectangle clientRectangle = rect.ToRectangle();
				clientRectangle.Offset(origin);
				return clientRectangle;
			}
		}

		public bool IsVisible
		{
			get { return NativeUtils.IsWindowVisible(this.windowHandle); }
		}

		public bool Enabled
		{
			get { return NativeUtils.IsWindowEnabled(this.windowHandle); }
		}

		/// <summary>
		/// True when the window has the keyboard focus of its GUI thread.
		/// </summary>
		public bool HasFocus
		{
			get
			{
				NativeUtils.GUITHREADINFO info = new NativeUtils.GUITHREADINFO();
				// GetGUIThreadInfo needs cbSize set to the structure size. If the call fails, the
				// window counts as not focused.
				info.cbSize = Marshal.SizeOf(typeof(NativeUtils.GUITHREADINFO));
				bool hasFocus = false;
				if (NativeUtils.GetGUIThreadInfo(this.ThreadId, ref info))
				{
					hasFocus = (info.hwndFocus == this.windowHandle);
				}
				return hasFocus;
			}
		}

		public string WindowClassName
		{
			get
			{
				// The buffer holds 256 characters, and a longer class name is cut off at that
				// size.
				StringBuilder className = new StringBuilder(256);
				NativeUtils.GetClassName(this.windowHandle, className, className.Capacity);
				return className.ToString();
			}
		}

		/// <summary>
		/// WPF windows are HwndSource windows, whose class name starts with "HwndWrapper[".
		/// </summary>
		public bool IsWPFWindowHandle
		{
			// Ordinal comparison, so the prefix must match exactly in case.
			get { return this.WindowClassName.StartsWith(WPFWINDOWCLASSPREFIX, StringComparison.Ordinal); }
		}

		public uint ProcessId
		{
			get { return GetProcessId(); }
		}

		public uint ThreadId
		{
			get
			{
				uint processId = 0;
				// GetWindowThreadProcessId returns the thread id and writes the process id to the
				// out argument, which is dropped here. GetProcessId does the reverse.
				return NativeUtils.GetWindowThreadProcessId(this.windowHandle, out processId);
			}
		}

		public bool IsPopup
		{
			get { return (this.Style & WS_POPUP) == WS_POPUP; }
		}

		public bool IsTopmost
		{
			get { return (this.ExtendedStyle & WS_EX_TOPMOST) == WS_EX_TOPMOST; }
		}

		/// <summary>
		/// A top-level window's parent is the desktop window.
		/// </summary>
		public bool IsTopLevel
		{
			// A failed GetAncestor returns zero, which is not the desktop, so that window counts
			// as not top-level.
			get { return NativeUtils.GetAncestor(this.windowHandle, GA_PARENT) == NativeUtils.GetDesktopWindow(); }
		}

		public bool CanResize
		{
			get { return (this.Style & WS_THICKFRAME) == WS_THICKFRAME; }
		}

		public bool IsTabStop
		{
			get { return (this.Style & WS_TABSTOP) == WS_TABSTOP; }
		}

		public int BorderWidth
		{
			// GetWindowInfo's result is not checked, so on failure the zeroed structure gives a
			// border of 0.
			get { return (int)GetWindowInfo().cxWindowBorders; }
		}

		public int BorderHeight
		{
			get { return (int)GetWindowInfo().cyWindowBorders; }
		}

		public int WindowHandleId
		{
			get { return NativeUtils.GetDlgCtrlID(this.windowHandle); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Both are read by the same call.
		/// </summary>
		public uint GetProcessId()
		{
			uint processId = 0;
			NativeUtils.GetWindowThreadProcessId(this.windowHandle, out processId);
			return processId;
		}

		/// <summary>
		/// Returns null for a top-level window, whose parent is the desktop.
		/// </summary>
		public WindowHandleInfo GetParentWindowHandleInfo()
		{
			IntPtr parent = NativeUtils.GetAncestor(this.windowHandle, GA_PARENT);
			// A failed call (zero) and the desktop both give null, so a walk up the parents ends
			// at the top-level window.
			return (parent == IntPtr.Zero || parent == NativeUtils.GetDesktopWindow()) ? null : new WindowHandleInfo(parent);
		}

		public WindowHandleInfo GetTopLevelWindowHandleInfo()
		{
			IntPtr root = NativeUtils.GetAncestor(this.windowHandle, GA_ROOT);
			// GA_ROOT follows the parent chain, and for a top-level window it gives back that
			// window.
			return (root == IntPtr.Zero) ? null : new WindowHandleInfo(root);
		}

		public WindowHandleInfo GetPrevSibling()
		{
			// GW_HWNDPREV gives the window just above this one in Z order, which for a child
			// window is a sibling under the same parent.
			IntPtr previous = NativeUtils.GetWindow(this.windowHandle, GW_HWNDPREV);
			return (previous == IntPtr.Zero) ? null : new WindowHandleInfo(previous);
		}

		/// <summary>
		/// Finds the first descendant window of the given class, compared without regard to case.
		/// </summary>
		public static IntPtr FindFirstChildWithWindowClass(IntPtr parentWindowHandle, string windowClassName)
		{
			IntPtr found = IntPtr.Zero;
			// EnumChildWindows visits grandchildren as well as children. Returning false stops it,
			// so the first match in enumeration order wins, and IntPtr.Zero is returned when
			// nothing matches.
			NativeUtils.EnumChildWindows(parentWindowHandle, delegate(IntPtr childWindowHandle, IntPtr lParam)
			{
				// The ignoreCase overload compares using the current culture.
				if (String.Compare(new WindowHandleInfo(childWindowHandle).WindowClassName, windowClassName, true) == 0)
				{
					found = childWindowHandle;
					return false;
				}
				return true;
			}, IntPtr.Zero);
			return found;
		}

		private NativeUtils.WINDOWINFO GetWindowInfo()
		{
			NativeUtils.WINDOWINFO info = new NativeUtils.WINDOWINFO();
			// GetWindowInfo needs cbSize set to the structure size.
			info.cbSize = (uint)Marshal.SizeOf(typeof(NativeUtils.WINDOWINFO));
			NativeUtils.GetWindowInfo(this.windowHandle, ref info);
			return info;
		}
		#endregion
	}
}
