/*
 * Captures a WPF ComboBox as named properties and child elements, and runs the Select, Text and
 * Index control commands against it. CollectInformation reads the drop-down button, the editable
 * text box and, when the list is open, the popup window. If that window is already captured,
 * SetListBoxDropdown adopts its children. Otherwise hasUncapturedPopup is set, and
 * DoPostCollectFiltering holds back its restructuring until SetPopup supplies the popup.
 * PerformControlCommands walks the command list in order: Text and Index entries load items into
 * processedItems and remember their value, and the first Select entry uses that value to pick an
 * item. Item containers generated only for a lookup are removed again after each search.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using Capture.DNET11;
using Point = System.Drawing.Point;

namespace Capture.WPF3
{
    /// <summary>
    /// SetPopup is the public entry by which a popup captured later is attached to this combo and
    /// its deferred filtering is run.
    /// </summary>
    public class WPFComboBox : WPFSelector, IPopupOwner
    {
        /// <summary>
        /// Set when the drop-down is open and its window was found, but no captured WPFPopup exists
        /// for that window yet. While it is true, DoPostCollectFiltering returns Success without
        /// filtering; SetPopup clears it.
        /// </summary>
        private bool hasUncapturedPopup;
        /// <summary>
        /// Reported as the Top Visible Item Index property; it starts at -1 and this class never
        /// assigns it.
        /// </summary>
        private int topIndex = -1;

        public WPFComboBox(WPFElementInfo elementInfo)
            : base(elementInfo, "ComboBox")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // Combo-specific properties are added only when the base capture succeeds; otherwise
            // the base result is returned unchanged.
            int rv = base.CollectInformation(captureConfigHandle);

            if (rv == (int)CaptureReturnTypes.Success)
            {
                ComboBox comboBox = elementInfo.FrameworkElement as ComboBox;
                AddProperty("ComboBox Focused", false, comboBox.IsFocused);

                bool hasDropDownButton = false;
                Rectangle drop_downButtonRect = Rectangle.Empty;
                // The button is first looked up by the name "Chrome". If that fails, the fallback
                // takes the first ToggleButton in the visual tree and descends two levels through
                // first children.
                FrameworkElement drop_downButton = RecursivelyFindChildByName(comboBox, "Chrome") as FrameworkElement;
                if (drop_downButton == null)
                {
                    FrameworkElement toggleButton = FindFirstInVisualTree<ToggleButton>(comboBox);
                    if (toggleButton != null && VisualTreeHelper.GetChildrenCount(toggleButton) > 0)
                    {
                        // Each level must have at least one visual child, or drop_downButton stays
                        // null and the button is reported as not visible.
                        FrameworkElement borderContainer = VisualTreeHelper.GetChild(toggleButton, 0) as FrameworkElement;
                        if (borderContainer != null && VisualTreeHelper.GetChildrenCount(borderContainer) > 0)
                        {
                            drop_downButton = VisualTreeHelper.GetChild(borderContainer, 0) as FrameworkElement;
                        }
                    }
                }

                Point[] drop_downButtonPolygon = new Point[0];
                if (drop_downButton != null)
                {
                    hasDropDownButton = true;
                    // An editable combo has a separate button, so its own bounds are measured
                    // against the window. A non-editable combo acts as a button as a whole, so the
                    // combo's own rectangle and polygon are reused.
                    if (comboBox.IsEditable)
                    {
                        drop_downButtonRect = GetScreenRelativeRectangleAndPolygon(drop_downButton, elementInfo.WindowFrameworkElement, ref drop_downButtonPolygon);
                    }
                    else
                    {
                        drop_downButtonRect = ScreenRelativeRectangle;
                        drop_downButtonPolygon = ScreenRelativePolygon;
                    }
                }

                // With no button found, these default to false, an empty rectangle and a polygon
                // of zero points.
                AddProperty("Button Visible", false, hasDropDownButton);
                AddProperty("Button Rectangle", false, drop_downButtonRect);
                AddProperty("Button Polygon", true, drop_downButtonPolygon);

                AddProperty("Editable", false, comboBox.IsEditable);
                // Defaults to whether keyboard focus is anywhere inside the combo; an editable
                // combo with a found text box replaces it with the text box's own focus.
                bool editBoxFocused = comboBox.IsKeyboardFocusWithin;
                bool editAcceptsReturn = false;

                Rectangle editBoxRectangle = Rectangle.Empty;
                // Both positions stay -1 when the combo is not editable or the template has no
                // text box part.
                int selectionBeginPos = -1;
                int selectionEndPos = -1;
                Point[] editBoxPolygon = new Point[0];
                if (comboBox.IsEditable)
                {
                    // Looked up by template part name, so a custom template without
                    // PART_EditableTextBox leaves every edit-box value at its default.
                    TextBox textBox = comboBox.Template.FindName("PART_EditableTextBox", comboBox) as TextBox;
                    if (textBox != null)
                    {
                        editBoxFocused = textBox.IsFocused;
                        editBoxRectangle = GetScreenRelativeRectangleAndPolygon(textBox, elementInfo.WindowFrameworkElement, ref editBoxPolygon);
                        selectionBeginPos = textBox.SelectionStart;
                        // The end is exclusive of the selection length: start 2 with length 3
                        // gives an end position of 5.
                        selectionEndPos = textBox.SelectionStart + textBox.SelectionLength;
                        editAcceptsReturn = textBox.AcceptsReturn;
                    }
                }

                AddProperty("EditBox Focused", false, editBoxFocused);
                AddProperty("EditBox Rectangle", false, editBoxRectangle);
                AddProperty("Selection Begin Position", false, selectionBeginPos);
                AddProperty("Selection End Position", false, selectionEndPos);
                AddProperty("Multiple Lines", false, editAcceptsReturn);

                AddProperty("EditBox Polygon", true, editBoxPolygon);

                AddProperty("Read Only", false, comboBox.IsReadOnly);
                // A combo never reports a password field.
                AddProperty("Password", false, false);
                AddProperty("Text", false, comboBox.Text);

                AddProperty("Number of Items", false, comboBox.Items.Count);
                AddProperty("Selected Index", false, comboBox.SelectedIndex);

                bool listBoxFocused = false;

                // The list box properties are written as not visible and empty up front, so they
                // exist even when the drop-down is closed. SetListBoxDropdown writes them again
                // under the same names when a popup is adopted.
                AddProperty("ListBox Visible", false, false);
                AddProperty("ListBox Rectangle", false, Rectangle.Empty);
                AddProperty("ListBox Client Rectangle", false, Rectangle.Empty);

                if (comboBox.IsDropDownOpen)
                {
                    // The named template part is preferred; the first Popup anywhere in the
                    // combo's visual tree is the fallback.
                    Popup popup = comboBox.Template.FindName("PART_Popup", comboBox) as Popup;
                    if (popup == null)
                    {
                        popup = FindFirstInVisualTree<Popup>(comboBox);
                    }
                    if (popup != null)
                    {
                        // The list counts as focused when the mouse is over the popup or keyboard
                        // focus is inside it.
                        listBoxFocused = popup.IsMouseOver || popup.IsKeyboardFocusWithin;

                        // The popup's window is found through the item containers and is
                        // IntPtr.Zero when none is visible, which skips the popup handling.
                        IntPtr popupWindowHandle = GetVisibleListboxWindowHandle(comboBox);
                        if (popupWindowHandle != IntPtr.Zero)
                        {
                            // Asks the shared capture registry for the element already captured
                            // for that window. A result that is not a WPFPopup is treated as not
                            // yet captured.
                            WPFPopup popupElement = Capture.DNET11.CapturedInfo.Instance.GetCaptureElementFromHWND(popupWindowHandle) as WPFPopup;
                            if (popupElement != null)
                            {
                                rv = SetListBoxDropdown(popupElement);
                            }
                            else
                            {
                                // The popup window exists but has no capture yet, so restructuring
                                // waits until SetPopup is called with it.
                                hasUncapturedPopup = true;
                            }
                        }
                    }
                }

                // ListBox Focused and Top Visible Item Index are added only when rv is 0, so a
                // nonzero result from SetListBoxDropdown leaves both out.
                if(rv == 0)
                {
                    AddProperty("ListBox Focused", false, listBoxFocused);
                    AddProperty("Top Visible Item Index", false, topIndex);
                }
            }

            return rv;
        }

        /// <summary>
        /// Registers Select, Text and Index as supported, then processes the configured commands in
        /// order. prevValue carries the value of the most recent Text or Index entry to the next
        /// Select; NoOp clears it. For example, Index "3" followed by Select selects item 3, and
        /// Text "Apple" followed by Select selects by text.
        /// </summary>
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int rv = base.PerformControlCommands(captureConfigHandle);
            if (rv == (int)CaptureReturnTypes.Success)
            {
                object prevValue = null;
                ComboBox comboBox = elementInfo.FrameworkElement as ComboBox;

                AddSupportedControlCommand("Select");
                AddSupportedControlCommand("Text");
                AddSupportedControlCommand("Index");

                ArrayList cmdInfos = CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);
                if (cmdInfos.Count > 0)
                {
                    foreach (ControlCommandInfo commandInfo in cmdInfos)
                    {
                        if (commandInfo.Name == "Select")
                        {
                            // An int value selects by index and a string value selects by text.
                            // Anything else, including null when no Text or Index entry came first
                            // or a NoOp cleared it, yields NoValidChoice.
                            if (prevValue is int)
                            {
                                rv = SelectComboBoxItemByIndex(captureConfigHandle, commandInfo, (int)prevValue);
                            }
                            else if (prevValue is string)
                            {
                                rv = SelectComboBoxItemByText(captureConfigHandle, commandInfo, prevValue.ToString());
                            }
                            else
                            {
                                rv = (int)CommandReturnTypes.NoValidChoice;
                            }

                            // Processing stops at the first Select entry, so any entries after it
                            // are ignored.
                            break;
                        }
                        else if (commandInfo.Name == "Text")
                        {
                            // The result of each Text or Index entry overwrites rv from the
                            // previous entry.
                            rv = AddTextRequestedItem(captureConfigHandle, commandInfo.Value.ToString());
                            // The raw value is kept. A later Select matches by text only if it is
                            // a string, and gives NoValidChoice for any other non-int type.
                            prevValue = commandInfo.Value;
                        }
                        else if (commandInfo.Name == "Index")
                        {
                            int index = -1;

                            if (commandInfo.Value is int)
                            {
                                index = (int)commandInfo.Value;
                            }
                            else
                            {
                                // A non-int value is parsed from its string form.
                                Int32.TryParse(commandInfo.Value.ToString(), out index);
                            }

                            // An out-of-range index loads no item, but prevValue is still set
                            // below, so a later Select gets NoValidChoice from the range check in
                            // SelectComboBoxItemByIndex.
                            if (index >= 0 && index < comboBox.Items.Count)
                            {
                                rv = AddIndexedRequestedItem(index);
                            }

                            // A parseable value becomes an int and a later Select works by index.
                            // An unparseable one keeps its raw value, so Index "abc" makes a
                            // following Select search by the text "abc".
                            prevValue = Int32.TryParse(commandInfo.Value.ToString(), out index) ? (object)index : commandInfo.Value;
                        }
                        else if (commandInfo.Name == "NoOp")
                        {
                            prevValue = null;
                        }
                    }
                }
            }

            return rv;
        }

        /// <summary>
        /// While a popup is still uncaptured, this returns Success without calling the base
        /// filtering or restructuring anything.
        /// </summary>
        protected override int DoPostCollectFiltering()
        {
            int rv = (int)CommandReturnTypes.Success;

            if (!hasUncapturedPopup)
            {
                rv = base.DoPostCollectFiltering();
                if (rv == (int)CommandReturnTypes.Success)
                {
                    //PART_Popup - should consume all container stuff
                    RemoveAllDescendantsByName(new[] { "PART_Popup" }, false, 1);

                    // The four adoption passes pick children by name, by captured wrapper type, by
                    // Label archetype and by captured .NET class name. The last pass matches only
                    // children whose class name is exactly FrameworkElement's full name.
                    AdoptGrandChildrenOfAllChildrenByName("PART_EditableTextBox");
                    AdoptGrandChildrenOfAllChildrenByType(typeof(WPFToggleButton));
                    AdoptGrandChildrenOfAllChildrenByArchetype("Label");
                    AdoptGrandChildrenOfAllChildrenByCapturedProperty("Dot NET Class Name", new[] { typeof(FrameworkElement).FullName });
                }
            }

            return rv;
        }

        protected override string GetItemArchetype()
        {
            return "ListBoxItem";
        }

        protected override Type[] GetItemTypes()
        {
            // Items of this combo are captured as WPFComboBoxItem, with the ListBoxItem archetype
            // given above.
            return new[] { typeof(WPFComboBoxItem) };
        }

        /// <summary>
        /// Attaches a popup captured after this combo. On success it clears the deferral flag and
        /// runs the filtering that was skipped, returning the filtering result.
        /// </summary>
        public int SetPopup(WPFPopup popup)
        {
            int rv = SetListBoxDropdown(popup);

            if(rv == 0)
            {
                hasUncapturedPopup = false;
                rv = DoPostCollectFiltering();
            }

            return rv;
        }

        /// <summary>
        /// Captures items one by one from index 0 until one matches the text, a capture fails, or
        /// the list ends; items already in processedItems are reused. Finding no match still
        /// returns Success. For example, a match at index 2 captures items 0, 1 and 2.
        /// </summary>
        private int AddTextRequestedItem(IntPtr captureConfigHandle, string textToSearch)
        {
            int rv = 0;

            ComboBox comboBox = ElementInfo.FrameworkElement as ComboBox;
            bool found = false;

            for (int i = 0; (i < comboBox.Items.Count) && !found && rv == (int)CommandReturnTypes.Success; i++)
            {
                rv = AddIndexedRequestedItem(i);
                // processedItems can lack index i when the capture succeeded but produced no
                // container.
                if (rv == (int)CommandReturnTypes.Success && processedItems.ContainsKey(i))
                {
                    WPFListBoxItem item = processedItems[i] as WPFListBoxItem;
                    if (WPFListBox.MatchListBoxItemText(item, textToSearch))
                    {
                        found = true;
                    }
                }
            }
            return rv;
        }

        /// <summary>
        /// Returns 0 without work when the index is already in processedItems. Containers generated
        /// for the capture are listed in alreadyGeneratedIndexes and removed afterwards, even if
        /// the capture failed.
        /// </summary>
        private int AddIndexedRequestedItem(int index)
        {
            int rv = 0;

            if (!processedItems.ContainsKey(index))
            {
                ComboBox comboBox = ElementInfo.FrameworkElement as ComboBox;

                List<int> alreadyGeneratedIndexes = new List<int>();

                WPFElement itemCntr = null;
                rv = CaptureItemByIndex(index, null, alreadyGeneratedIndexes, ref itemCntr);
                if(rv == (int)CommandReturnTypes.Success && itemCntr != null)
                {
                    // Only successful captures that produced a container are cached, so a later
                    // request retries the others.
                    processedItems.Add(index, itemCntr);
                }

                WPFItemsControl.RemoveNonVirtualizedGeneratedItemContainers(alreadyGeneratedIndexes, comboBox);
            }

            return rv;
        }

        /// <summary>
        /// Opens the drop-down and recollects, so the popup's items become child controls. The
        /// captured children are searched first, then the remaining items are captured by index.
        /// With no match, index -1 is passed on, which yields NoValidChoice.
        /// </summary>
        private int SelectComboBoxItemByText(IntPtr captureConfigHandle, ControlCommandInfo commandInfo, string textToMatch)
        {
            OpenDropDown();

            // A failing recollect skips the selection entirely and returns that failure.
            int rv = CollectInformation(captureConfigHandle);
            if (rv == (int)CommandReturnTypes.Success)
            {
                int indexToSelect = -1;

                // The first matching item in child order wins.
                foreach (CaptureElement elem in childControls)
                {
                    if (elem is WPFListBoxItem && WPFListBox.MatchListBoxItemText(elem as WPFListBoxItem, textToMatch))
                    {
                        indexToSelect = (elem as WPFListBoxItem).Index;
                        break;
                    }
                }

                if (indexToSelect == -1)
                {
                    ComboBox comboBox = elementInfo.FrameworkElement as ComboBox;

                    List<int> alreadyGeneratedIndexes = new List<int>();

                    // The loop ends at the first failed capture or the first match. After a
                    // failure, indexToSelect is still -1, so the failure code is replaced by the
                    // NoValidChoice result below.
                    for (int i = 0; i < comboBox.Items.Count; i++)
                    {
                        if (!processedItems.ContainsKey(i))
                        {
                            WPFElement itemCntr = null;
                            rv = CaptureItemByIndex(i, null, alreadyGeneratedIndexes, ref itemCntr);
                            if (rv != (int)CommandReturnTypes.Success)
                            {
                                break;
                            }

                            if (itemCntr != null)
                            {
                                processedItems.Add(i, itemCntr);
                                if (WPFListBox.MatchListBoxItemText(itemCntr as WPFListBoxItem, textToMatch))
                                {
                                    indexToSelect = (itemCntr as WPFListBoxItem).Index;
                                    break;
                                }
                            }
                        }
                    }

                    // Containers generated during the search are removed whether or not a match
                    // was found.
                    WPFItemsControl.RemoveNonVirtualizedGeneratedItemContainers(alreadyGeneratedIndexes, comboBox);
                }

                rv = SelectComboBoxItemByIndex(captureConfigHandle, commandInfo, indexToSelect);
            }

            return rv;
        }

        /// <summary>
        /// Any exception from opening the drop-down is swallowed, so selection goes on with
        /// whatever items are already available.
        /// </summary>
        private void OpenDropDown()
        {
            ComboBox comboBox = ElementInfo.FrameworkElement as ComboBox;
            try
            {
                comboBox.IsDropDownOpen = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An index in range sets SelectedIndex, updates the command entry and returns Finished.
        /// Any index out of range, including -1, returns NoValidChoice, and an exception returns
        /// NotSettable. With 5 items, index 4 is accepted and index 5 is rejected.
        /// </summary>
        private int SelectComboBoxItemByIndex(IntPtr captureConfigHandle, ControlCommandInfo commandInfo, int indexToSelect)
        {
            int rv = (int)CommandReturnTypes.Success;
            try
            {
                ComboBox comboBox = ElementInfo.FrameworkElement as ComboBox;
                if (indexToSelect >= 0 && indexToSelect < comboBox.Items.Count)
                {
                    comboBox.SelectedIndex = indexToSelect;
                    CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo, "NoOp", "Select", "STRING");

                    rv = (int)CommandReturnTypes.Finished;
                }
                else
                {
                    rv = (int)CommandReturnTypes.NoValidChoice;
                }
            }
            catch (Exception)
            {
                rv = (int)CommandReturnTypes.NotSettable;
            }

            return rv;
        }

        /// <summary>
        /// Reads the popup only when its Visible property is true. The popup's screen rectangle is
        /// the starting value for both list rectangles, then the popup's children are pruned and
        /// adopted by this combo. Always returns Success, and writes the three list box properties
        /// even for a null or hidden popup.
        /// </summary>
        private int SetListBoxDropdown(WPFPopup popupElement)
        {
            int rv = (int)CaptureReturnTypes.Success;

            Rectangle listBoxRect = Rectangle.Empty;
            Rectangle listBoxClientRect = Rectangle.Empty;
            bool isVisible = false;

            if (popupElement != null)
            {
                CapturedProperty prop = popupElement.GetProperty("Visible");
                if (prop != null && (bool)prop.PropertyValue)
                {
                    isVisible = true;

                    prop = popupElement.GetProperty("Screen Relative Rectangle");
                    if (prop != null && prop.PropertyValueType == CapturedProperty.ValueType.Rectangle)
                    {
                        listBoxRect = (Rectangle)prop.PropertyValue;
                        // The client rectangle equals the whole popup until a scroll viewer
                        // supplies its own.
                        listBoxClientRect = listBoxRect;
                    }

                    popupElement.RemoveUnNecessaryNonComboboxChildren();

                    AdoptChildren(popupElement);

                    // childControls now includes the adopted popup children; only the first
                    // WPFScrollViewer among them gives the list bounds.
                    foreach (CaptureElement elem in childControls)
                    {
                        if (elem is WPFScrollViewer)
                        {
                            prop = elem.GetProperty("Screen Relative Rectangle");
                            if (prop != null && prop.PropertyValueType == CapturedProperty.ValueType.Rectangle)
                            {
                                listBoxRect = (Rectangle)prop.PropertyValue;
                            }

                            prop = elem.GetProperty("Screen Relative Client Rectangle");
                            if (prop != null && prop.PropertyValueType == CapturedProperty.ValueType.Rectangle)
                            {
                                listBoxClientRect = (Rectangle)prop.PropertyValue;
                            }
                            break;
                        }
                    }
                }
            }

            AddProperty("ListBox Visible", false, isVisible);
            AddProperty("ListBox Rectangle", false, listBoxRect);
            AddProperty("ListBox Client Rectangle", false, listBoxClientRect);

            return rv;
        }

        /// <summary>
        /// The HwndSource that hosts an item container is the popup's window. Items that are
        /// FrameworkElements serve as their own containers, and other items go through the
        /// container generator.
        /// </summary>
        private static IntPtr GetVisibleListboxWindowHandle(ComboBox comboBox)
        {
            IntPtr rv = IntPtr.Zero;

            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                object itemObj = comboBox.Items[i];

                FrameworkElement container = null;
                if (itemObj is FrameworkElement)
                {
                    container = itemObj as FrameworkElement;
                }
                else if(comboBox.ItemContainerGenerator != null)
                {
                    container = comboBox.ItemContainerGenerator.ContainerFromItem(itemObj) as FrameworkElement;
                }

                if (container != null)
                {
                    HwndSource listBoxWindow = PresentationSource.FromDependencyObject(container) as HwndSource;
                    if (listBoxWindow != null && listBoxWindow.Handle != IntPtr.Zero)
                    {
                        WindowHandleInfo info = new WindowHandleInfo(listBoxWindow.Handle);
                        if (info.IsVisible)
                        {
                            rv = listBoxWindow.Handle;
                        }
                    }
                    // Only the first item that has a container is examined, so when its window is
                    // hidden the result stays IntPtr.Zero without trying other items.
                    break;
                }
            }

            return rv;
        }
    }
}
