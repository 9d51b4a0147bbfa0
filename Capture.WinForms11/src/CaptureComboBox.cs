/*
 * Captures the state of a Windows Forms ComboBox as named properties plus one list-item child per
 * entry. CollectInformation first lets the base class collect. It then reads managed state (style,
 * text, items, selection) and native state through NativeUtils: the top visible index, the combo
 * info structure with its list, edit and button parts, and the edit selection. Item rectangles are
 * laid out from the list's client area and per-item heights, and those same heights decide whether
 * a vertical scroll bar is reported. Combo box data is gathered only when the base call returns 0,
 * and that code is returned unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime;
using System.Runtime.InteropServices;
using Capture;
using Capture.DNET11;

namespace Capture.WinForms11 
{
  /// <summary>
  /// Wraps a control that CollectInformation casts to ComboBox; any other control type makes that
  /// cast throw InvalidCastException.
  /// </summary>
  [ComVisible(false)]
  public class CaptureComboBox : CaptureControl
  {
    /// <summary>
    /// Win32 combo box style bits, tested against the native window style read in
    /// CollectInformation; the first three are the combo type values, not independent flags.
    /// </summary>
    private const uint CBS_SIMPLE = 1;
    private const uint CBS_DROPDOWN = 2;
    private const uint CBS_DROPDOWNLIST = 3;
    private const uint CBS_OWNERDRAWFIXED = 16;
    private const uint CBS_OWNERDRAWVARIABLE = 32;
    private const uint CBS_AUTOHSCROLL = 64;
    private const uint CBS_OEMCONVERT = 128;
    private const uint CBS_SORT = 256;
    private const uint CBS_HASSTRINGS = 512;
    private const uint CBS_NOINTEGRALHEIGHT = 1024;
    private const uint CBS_DISABLENOSCROLL = 2048;
    private const uint CBS_UPPERCASE = 8192;
    private const uint CBS_LOWERCASE = 16384;

    /// <summary>
    /// Registers the wrapped control with the base under the type name "ComboBox".
    /// </summary>
    public CaptureComboBox(Control combobox) : base(combobox, "ComboBox")
    {      
    }

    public override int CollectInformation(IntPtr captureConfigHandle)
    {
      int toRet = base.CollectInformation (captureConfigHandle);
      // Combo box properties are collected only when the base collection returned 0; any other
      // code is passed back with none of them added.
      if(toRet == 0)
      {
        ComboBox comboBox = (ComboBox) control;
        WindowHandleInfo comboBoxInfo = new WindowHandleInfo(comboBox.Handle);
        uint comboStyle = comboBoxInfo.Style;

        // Only the DropDownList style lacks a text edit part, so Simple and DropDown count as
        // editable.
        bool comboEditable = (comboBox.DropDownStyle != ComboBoxStyle.DropDownList);
        bool comboListVisible = false;
        Rectangle comboListRect = Rectangle.Empty;
        Rectangle comboListClientRect = Rectangle.Empty;
        Rectangle comboEditBoxRect = Rectangle.Empty;
        Rectangle comboButtonRect = Rectangle.Empty;
        // Initial value from the style alone; refined below once the native button rectangle is
        // known.
        bool comboButtonVisible = (comboBox.DropDownStyle != ComboBoxStyle.Simple);
        string comboText = comboBox.Text;
        int numItems = comboBox.Items.Count;
        int selIndex = comboBox.SelectedIndex;
        // Index of the first item shown at the top of the list; used to offset item rectangles
        // when the list is scrolled.
        int topIndex = NativeUtils.ComboBoxGetTopIndex(comboBox.Handle);
        // Multiple lines, read-only and password are reported as false for every combo box.
        bool multipleLines = false;
        bool readonlyFlag = false;
        bool passwordFlag = false;
        int selbeg = 0;
        int selend = 0;
        bool comboBoxHasFocus = comboBox.Focused;
        bool comboListBoxHasFocus = false;
        bool comboEditBoxHasFocus = false;

        // Update the state info using the internal combobox structure.
        NativeUtils.TagCOMBOBOXINFO comboBoxData = new NativeUtils.TagCOMBOBOXINFO ();
        // When the native info query fails, the list, edit and button rectangles stay Empty, the
        // list counts as hidden, and focus falls back to comboBox.Focused.
        if(NativeUtils.ComboBoxGetInfo (comboBox.Handle, ref comboBoxData))
        {
          WindowHandleInfo comboBoxListInfo = new WindowHandleInfo(comboBoxData.hwndList);       
          comboListVisible = comboBoxListInfo.IsVisible;
          comboListRect = comboBoxListInfo.ScreenRelativeCoordinates;
          comboListClientRect = comboBoxListInfo.ScreenRelativeClientCoordinates;
        
          // rcItem and rcButton go through the combo box's RectangleToScreen, so they are treated
          // as client coordinates of the combo box, while the list rectangles come straight from
          // the list window already in screen coordinates.
          comboEditBoxRect = comboBox.RectangleToScreen(
            Rectangle.FromLTRB (comboBoxData.rcItem.left, comboBoxData.rcItem.top,
              comboBoxData.rcItem.right, comboBoxData.rcItem.bottom));
          comboButtonRect = comboBox.RectangleToScreen(
            Rectangle.FromLTRB (comboBoxData.rcButton.left, comboBoxData.rcButton.top, 
              comboBoxData.rcButton.right, comboBoxData.rcButton.bottom));
          // A DropDown or DropDownList whose button rectangle has zero width or height reports no
          // button.
          comboButtonVisible = (comboBox.DropDownStyle != ComboBoxStyle.Simple) &&
              comboButtonRect.Width > 0 && comboButtonRect.Height > 0;

          WindowHandleInfo comboBoxComboInfo = new WindowHandleInfo(comboBoxData.hwndCombo);
          WindowHandleInfo comboBoxItemInfo =new WindowHandleInfo(comboBoxData.hwndItem);
          // Focus may sit on the combo window, its edit child or its list, so each native part is
          // checked separately.
          comboBoxHasFocus = comboBox.Focused||comboBoxInfo.HasFocus||comboBoxComboInfo.HasFocus;
          comboEditBoxHasFocus = comboBoxItemInfo.HasFocus;
          comboListBoxHasFocus = comboBoxListInfo.HasFocus;
        }

        // Get the edit selection if it's supported, i.e. the style != DropDownList
        if (comboEditable)
        {
          System.Drawing.Point edSel = NativeUtils.ComboBoxGetEditSelection (comboBox.Handle);
          selbeg = edSel.X;
          selend = edSel.Y;
        }

        // Calculate focused flag.
        bool focusFlag = comboBoxHasFocus || comboListBoxHasFocus || comboEditBoxHasFocus;

        // Calculate height of invisible items
        int invisibleItemsHeight = 0;
        // Sums the heights of the items scrolled above the list top; topIndex 2 with 15-pixel
        // items gives 30.
        for (int i = 0; i < topIndex; ++i)
        {
          invisibleItemsHeight += comboBox.GetItemHeight(i);
        }

        // Add combobox items
        int topOfItem = comboListClientRect.Top - invisibleItemsHeight;
        int totalItemsHeight = 0;

        // Get the item heights directly from the ComboBox.
        for (int childIndex = 0; childIndex < comboBox.Items.Count; childIndex++ )
        {
          int itemHeight = comboBox.GetItemHeight(childIndex);
          // Each item spans the list's client width and its own height, stacked from topOfItem.
          // With a client top of 200 and 30 hidden pixels, item 0 gets top 170 and item 2 starts
          // at 200, so scrolled-off items get rectangles above the list.
          Rectangle rect = Rectangle.FromLTRB(comboListClientRect.Left, topOfItem,
            comboListClientRect.Right, topOfItem + itemHeight);
          string itemString = comboBox.GetItemText(comboBox.Items[childIndex]);
          // Each item becomes a list-box item child with its index, selected when it equals
          // SelectedIndex, and visible only while the drop-down list is shown.
          CaptureListBoxItem childItem = new CaptureListBoxItem (ControlID, itemString, 
            childIndex, rect, childIndex == selIndex, true, comboListVisible);
          this.AddChildControl(childItem);
          
          topOfItem += itemHeight;
          totalItemsHeight += itemHeight;
        }

        // Add VScrollBar properties.
        bool comboListVScrollBarVisible = comboListVisible &&
          totalItemsHeight > comboListClientRect.Height && comboListClientRect.Width < comboListRect.Width;

        // A scroll bar is assumed when the list is shown, its items are taller than the client
        // area, and the client area is narrower than the list window; the strip between the
        // client's right edge and the window's right edge is taken as the bar.
        if(comboListVScrollBarVisible)
        {
          Rectangle vertSBRect = Rectangle.FromLTRB(comboListClientRect.Right, comboListRect.Top,
            comboListRect.Right, comboListRect.Bottom);
          // Strips under 3 pixels in either dimension are not reported as a scroll bar.
          if (vertSBRect.Width >= 3 && vertSBRect.Height >= 3 )
          {
            // Range runs from 0 to the total item height, the page is the client height and the
            // position is the hidden height. Example: 10 items of 15 pixels in a 90-pixel client
            // area scrolled by 2 items give range 150, page 90, position 30.
            this.VerticalScrollBar.SetPropertiesFromState (comboListVScrollBarVisible,
              comboListVScrollBarVisible, vertSBRect, 0, totalItemsHeight, comboListClientRect.Height,
              invisibleItemsHeight, comboListClientRect.Height);
          }
        }
        
        // Called whether or not a vertical scroll bar was set above.
        AddUpdateScrollBarProperties();

        // Add generic properties
        AddProperty("Focused", false, focusFlag);
        // Each style flag is tested with a mask over the whole constant, except the type (Simple,
        // DropDown, DropDownList), which is an enumerated value in the low two bits and is
        // compared as a whole.
        AddProperty("Style Auto HScroll", true, ((comboStyle & CBS_AUTOHSCROLL) == CBS_AUTOHSCROLL));
        AddProperty("Style Disable No Scroll", true, ((comboStyle & CBS_DISABLENOSCROLL) == CBS_DISABLENOSCROLL));
        AddProperty("Style DropDown", true, ((comboStyle & CBS_DROPDOWNLIST) == CBS_DROPDOWN));
        AddProperty("Style DropDownList", true, ((comboStyle & CBS_DROPDOWNLIST) == CBS_DROPDOWNLIST));
        AddProperty("Style Has Strings", true, ((comboStyle & CBS_HASSTRINGS) == CBS_HASSTRINGS));
        AddProperty("Style Lowercase", true, ((comboStyle & CBS_LOWERCASE) == CBS_LOWERCASE));
        AddProperty("Style No Integral Height", true, ((comboStyle & CBS_NOINTEGRALHEIGHT) == CBS_NOINTEGRALHEIGHT));
        AddProperty("Style Oem Convert", true, ((comboStyle & CBS_OEMCONVERT) == CBS_OEMCONVERT));
        AddProperty("Style Owner Draw Fixed", true, ((comboStyle & CBS_OWNERDRAWFIXED) == CBS_OWNERDRAWFIXED));
        AddProperty("Style Owner Draw Variable", true, ((comboStyle & CBS_OWNERDRAWVARIABLE) == CBS_OWNERDRAWVARIABLE));
        AddProperty("Style Simple", true, ((comboStyle & CBS_DROPDOWNLIST) == CBS_SIMPLE));
        AddProperty("Style Sort", true, ((comboStyle & CBS_SORT) == CBS_SORT));
        AddProperty("Style Uppercase", true, ((comboStyle & CBS_UPPERCASE) == CBS_UPPERCASE));
        AddProperty ("EditBox Rectangle", false, comboEditBoxRect);
        AddProperty ("Button Rectangle", false, comboButtonRect);
        AddProperty ("ListBox Rectangle", false, comboListRect);
        AddProperty ("ListBox Client Rectangle", false, comboListClientRect);
        AddProperty ("Button Visible", false, comboButtonVisible);
        AddProperty ("ListBox Visible", false, comboListVisible);
        AddProperty ("Editable", false, comboEditable);
        AddProperty ("Number of Items", false, numItems);
        AddProperty ("Selected Index", false, selIndex);
        AddProperty ("Top Visible Item Index", false, topIndex);
        AddProperty ("ComboBox Focused", false, comboBoxHasFocus);
        AddProperty ("EditBox Focused", false, comboEditBoxHasFocus);
        AddProperty ("ListBox Focused", false, comboListBoxHasFocus);
        AddProperty ("Multiple Lines", false, multipleLines);
        AddProperty ("Read Only", false, readonlyFlag);
        AddProperty ("Password", false, passwordFlag);
        // Both selection positions stay 0 for DropDownList, which has no edit part.
        AddProperty ("Selection Begin Position", false, selbeg);
        AddProperty ("Selection End Position", false, selend);
        AddProperty ("Text", false, comboText);
      }
      return toRet;
    }

    /// <summary>
    /// Always returns false for a combo box.
    /// </summary>
    public override bool WriteWinAPIChildren()
    {
      return false;
    }

  }
}
