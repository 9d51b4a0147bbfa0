/*
 * Three capture classes extend CaptureWinAPIControl for native window kinds: a header control, a
 * month-calendar drop-down and a tooltip. Each override first runs the base CollectInformation and
 * adds its own data only when that returns 0, passing the base result through unchanged. The
 * header adds one CaptureListViewHeaderItem child per item, then the item count and style flags.
 * The other two record their window text and a Transient flag.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace Capture.DNET2
{
  [ComVisible(false)]
  public class CaptureWinAPIHeader : CaptureWinAPIControl
  {

    /// <summary>
    /// Native window class name for header controls, exposed as a public constant.
    /// </summary>
    public const string HEADERWINDOWCLASSNAME = "SysHeader32";

    #region Constant values from http://msdn.microsoft.com/en-us/library/bb775246(v=vs.85).aspx
    /// <summary>
    /// Style bits tested against WindowHandleInfo.Style in CollectInformation; each flag property
    /// reads true only when all of that constant's bits are present in the style.
    /// </summary>
    private const uint HDS_HORZ = 0x0000;
    private const uint HDS_BUTTONS = 0x0002;
    private const uint HDS_HOTTRACK = 0x0004;
    private const uint HDS_HIDDEN = 0x0008;
    private const uint HDS_DRAGDROP = 0x0040;
    private const uint HDS_FULLDRAG = 0x0080;
    private const uint HDS_FILTERBAR = 0x0100;
    private const uint HDS_FLAT = 0x0200;
    private const uint HDS_CHECKBOXES = 0x0400;
    private const uint HDS_NOSIZING = 0x0800;
    private const uint HDS_OVERFLOW = 0x1000;
    #endregion

    public CaptureWinAPIHeader(WindowHandleInfo windowHandleInfo)
      : base(windowHandleInfo, "GenericControl")
    {
    }

    /// <summary>
    /// Items are queried by zero-based index up to the count reported for the window handle; a
    /// count of zero or less adds no children but still records the count and style properties.
    /// </summary>
    public override int CollectInformation(IntPtr captureConfigHandle)
    {
      int ret = base.CollectInformation(captureConfigHandle);
      if(0 == ret)
      {
        uint style = windowHandleInfo.Style;
        int numberOfItems = NativeUtils.HeaderGetItemCount(windowHandleInfo.WindowHandle);
        for(int iItem = 0; iItem < numberOfItems; iItem++)
        {
          // Get rectangle
          System.Drawing.Rectangle itemRectangle = Rectangle.Empty;
          NativeUtils.HeaderGetItemRectangle(windowHandleInfo.WindowHandle, iItem, out itemRectangle);
          // Shifts the item rectangle by the on-screen origin of the header's client area; an item
          // at (10,0) in a header whose client area starts at (200,150) becomes (210,150).
          itemRectangle.Offset(windowHandleInfo.ScreenRelativeClientCoordinates.Left, windowHandleInfo.ScreenRelativeClientCoordinates.Top);

          // Get text
          string text = NativeUtils.HeaderGetItemText(windowHandleInfo.WindowHandle, iItem);
          // Each child carries this header's ControlID, the header's visibility and its own index,
          // tying it to its parent and position.
          CaptureListViewHeaderItem headerItem = new CaptureListViewHeaderItem(ControlID, itemRectangle, windowHandleInfo.IsVisible, text, iItem);
          this.AddChildControl(headerItem);
        }

        this.AddProperty("Number of Items", true, numberOfItems);
        this.AddProperty("StyleButtons", true, (style & HDS_BUTTONS) == HDS_BUTTONS);
        this.AddProperty("StyleDragDrop", true, (style & HDS_DRAGDROP) == HDS_DRAGDROP);
        this.AddProperty("StyleFilterBar", true, (style & HDS_FILTERBAR) == HDS_FILTERBAR);
        this.AddProperty("StyleFlat", true, (style & HDS_FLAT) == HDS_FLAT);
        this.AddProperty("StyleFullDrag", true, (style & HDS_FULLDRAG) == HDS_FULLDRAG);
        this.AddProperty("StyleHidden", true, (style & HDS_HIDDEN) == HDS_HIDDEN);
        this.AddProperty("StyleHorz", true, (style & HDS_HORZ) == HDS_HORZ);
        this.AddProperty("StyleHotTrack", true, (style & HDS_HOTTRACK) == HDS_HOTTRACK);
      }
      return ret;
    }
  }

  [ComVisible(false)]
  public class CaptureWinAPIMonthCalendarDropDown : CaptureWinAPIControl
  {
    public CaptureWinAPIMonthCalendarDropDown(WindowHandleInfo windowHandleInfo) : base(windowHandleInfo, "Window")
    {
    }

    public override int CollectInformation(IntPtr captureConfigHandle)
    {
      int ret = base.CollectInformation(captureConfigHandle);
      if(0 == ret)
      {
        string text = NativeUtils.WindowHandleGetText(windowHandleInfo.WindowHandle);
        // Transient is recorded as true whenever collection succeeds, and Text holds the window's
        // current text.
        this.AddProperty("Transient", false, true);
        this.AddProperty("Text", false, text);
      }
      return ret;
    }
  }

  [ComVisible(false)]
  public class CaptureWinAPIToolTip : CaptureWinAPIControl
  {
    public CaptureWinAPIToolTip(WindowHandleInfo windowHandleInfo)
      : base(windowHandleInfo, "Window")
    {
    }

    public override int CollectInformation(IntPtr captureConfigHandle)
    {
      int ret = base.CollectInformation(captureConfigHandle);
      if(0 == ret)
      {
        string text = NativeUtils.WindowHandleGetText(windowHandleInfo.WindowHandle);
        // Same data as the month-calendar drop-down: a Transient flag set to true plus the window
        // text.
        this.AddProperty("Transient", false, true);
        this.AddProperty("Text", false, text);
      }
      return ret;
    }
  }
}
