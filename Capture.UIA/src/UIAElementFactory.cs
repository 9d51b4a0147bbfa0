/*
 * Maps a captured element's UIA control type to the capturer class that handles it. Any type not
 * listed falls back to a generic-control capturer. Most types map one-to-one, but buttons, combo
 * boxes, lists and panes are refined further by class name, localized control type, an available
 * toggle pattern or the combo box dropdown flag. Branches are tested in order and the first match
 * wins. The snapshot walk treats a null result as an element to bypass, so its children are
 * attached to the nearest created ancestor.
 */
using System;
using System.Collections.Generic;
using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

namespace Capture.UIA
{
    // Factory that instantiates a UIA control capturer.
    internal class UIAElementFactory
    {
        // Constructor
        public UIAElementFactory()
        {
        }

        // Create the UIA capturer for this control type.
        public UIAElement CreateUIAElement(UIAElementInfo elementInfo)
        {
            // This stays null only when an InvalidCastException escapes the branch chain, because
            // every branch assigns a capturer.
            UIAElement uiaElement = null;

            try
            {
                // Every comparison below uses this converted value. If the conversion or any
                // capturer constructor throws InvalidCastException, the catch turns it into a null
                // result; other exceptions are not caught here.
                ControlType ct = (ControlType)elementInfo.ControlType;
                if (ct == ControlType.Slider)
                {
                    uiaElement = new UIASlider(elementInfo);
                }
                else if (ct == ControlType.Button)
                {
                    // The class name is checked before the toggle pattern, so an element of class
                    // RepeatButton becomes a repeat button even if it also supports toggling. The
                    // comparison is exact and case-sensitive.
                    if (elementInfo.UIAClassName == @"RepeatButton")
                    {
                        uiaElement = new UIARepeatButton(elementInfo);
                    }
                    else
                    {
                        // A button whose automation element yields a toggle pattern is captured as
                        // a toggle button; when the lookup returns null it becomes a plain button.
                        bool isToggleButton = UIAElement.GetTogglePattern(elementInfo.AutomationElement,
                                                                          true) != null;
                        if (isToggleButton)
                        {
                            uiaElement = new UIAToggleButton(elementInfo);
                        }
                        else
                        {
                            uiaElement = new UIAButton(elementInfo);
                        }
                    }
                }
                else if (ct == ControlType.CheckBox)
                {
                    uiaElement = new UIACheckBox(elementInfo);
                }
                else if (ct == ControlType.RadioButton)
                {
                    uiaElement = new UIARadioButton(elementInfo);
                }
                else if (ct == ControlType.Hyperlink)
                {
                    uiaElement = new UIAHyperlink(elementInfo);
                }
                else if (ct == ControlType.ProgressBar)
                {
                    uiaElement = new UIAProgressBar(elementInfo);
                }
                else if (ct == ControlType.Thumb)
                {
                    uiaElement = new UIAThumb(elementInfo);
                }
                else if (ct == ControlType.ScrollBar)
                {
                    uiaElement = new UIAScrollBar(elementInfo);
                }
                else if (ct == ControlType.ComboBox)
                {
                    string localizedControlType = elementInfo.LocalizedControlType;
                    // Either signal makes a date picker: an exact DatePicker class name, or a
                    // localized type equal to "date picker" ignoring case, so "Date Picker" also
                    // matches. Every other combo box uses the combo box capturer.
                    if ((elementInfo.UIAClassName == @"DatePicker") || (string.Compare(localizedControlType, "date picker", true) == 0))
                    {
                        uiaElement = new UIADatePicker(elementInfo);
                    }
                    else
                    {
                        uiaElement = new UIAComboBox(elementInfo);
                    }
                }
                else if (ct == ControlType.List)
                {
                    // A list flagged as a combo box dropdown window is captured as a window rather
                    // than as a list.
                    if (elementInfo.IsComboboxDropdownWindow)
                    {
                        uiaElement = new UIAWindow(elementInfo);
                    }
                    else
                    {
                        uiaElement = new UIAList(elementInfo);
                    }
                }
                else if (ct == ControlType.ListItem)
                {
                    uiaElement = new UIAListItem(elementInfo);
                }
                else if (ct == ControlType.Tab)
                {
                    uiaElement = new UIATab(elementInfo);
                }
                else if (ct == ControlType.TabItem)
                {
                    uiaElement = new UIATabItem(elementInfo);
                }
                else if (ct == ControlType.Edit)
                {
                    uiaElement = new UIAEdit(elementInfo);
                }
                else if (ct == ControlType.Tree)
                {
                    uiaElement = new UIATree(elementInfo);
                }
                else if (ct == ControlType.TreeItem)
                {
                    uiaElement = new UIATreeItem(elementInfo);
                }
                else if (ct == ControlType.Text)
                {
                    uiaElement = new UIAText(elementInfo);
                }
                else if (ct == ControlType.Calendar)
                {
                    uiaElement = new UIACalendar(elementInfo);
                }
                else if (ct == ControlType.Spinner)
                {
                    uiaElement = new UIASpinner(elementInfo);
                }
                else if (ct == ControlType.Image)
                {
                    uiaElement = new UIAImage(elementInfo);
                }
                else if (ct == ControlType.DataGrid)
                {
                    uiaElement = new UIADataGrid(elementInfo);
                }
                else if (ct == ControlType.Header)
                {
                    uiaElement = new UIAHeader(elementInfo);
                }
                else if (ct == ControlType.HeaderItem)
                {
                    uiaElement = new UIAHeaderItem(elementInfo);
                }
                else if (ct == ControlType.DataItem)
                {
                    uiaElement = new UIADataItem(elementInfo);
                }
                else if (ct == ControlType.Pane)
                {
                    // Pane class names are tested in this order: ScrollViewer first, then the
                    // three host window classes, then a localized type of exactly "dialog". Unlike
                    // the date picker check, the "dialog" match is case-sensitive. Anything else
                    // becomes a plain pane.
                    if (elementInfo.UIAClassName == @"ScrollViewer")
                    {
                        uiaElement = new UIAScrollViewer(elementInfo);
                    }
                    else if (elementInfo.UIAClassName == @"Windows.UI.Core.CoreWindow" || elementInfo.UIAClassName == @"Web Platform Embedding" || elementInfo.UIAClassName == @"Internet Explorer_Server")
                    {
                        // Pane is only supported window class if HWND is invalid, test scripts could not script such a
                        // control if it was not captured as a window.
                        uiaElement = new UIAWindow(elementInfo);
                    }
                    else if (elementInfo.LocalizedControlType == @"dialog")
                    {
                        // Pane is only supported window class if HWND is invalid, test scripts could not script such a
                        // control if it was not captured as a window.
                        uiaElement = new UIAWindow(elementInfo);
                    }
                    else
                    {
                        uiaElement = new UIAPane(elementInfo);
                    }
                }
                else if (ct == ControlType.Window)
                {
                    uiaElement = new UIAWindow(elementInfo);
                }
                else if (ct == ControlType.ToolTip)
                {
                    uiaElement = new UIAToolTip(elementInfo);
                }
                else if (ct == ControlType.Group)
                {
                    uiaElement = new UIAGroup(elementInfo);
                }
                else if (ct == ControlType.Custom)
                {
                    uiaElement = new UIACustom(elementInfo);
                }
                else if ((ct == ControlType.MenuBar) || (ct == ControlType.Menu))
                {
                    // Menu bars and menus share one capturer, which checks the control type again
                    // to give menu bars their own subtype and MDI properties.
                    uiaElement = new UIAMenu(elementInfo);
                }
                else if (ct == ControlType.MenuItem)
                {
                    uiaElement = new UIAMenuItem(elementInfo);
                }
                else
                {
                    // Every control type not matched above, for example a status bar or a toolbar,
                    // is captured with the GenericControl archetype.
                    uiaElement = new UIAElement(elementInfo, @"GenericControl");
                }
            }
            catch (InvalidCastException)
            {
                // The walk then bypasses this element instead of aborting the snapshot.
                uiaElement = null;
            }

            return uiaElement;
        }
    }
}
