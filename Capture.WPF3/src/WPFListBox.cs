/*
 * Applies capture control commands to a WPF ListBox. PerformControlCommands walks the configured
 * commands in order. It collects Text and Index entries as arguments until a Select or
 * ScrollIntoView entry acts on them, then hands that entry to UpdateControlCommand with NoOp and
 * reports CONTROL_COMMAND_PUBLISHED. Selection by text resolves each text to an item index through
 * AddTextRequestedItem, which captures items one index at a time with AddIndexedRequestedItem and
 * caches them in processedItems, then reuses SelectItemsByIndex. Exceptions raised by WPF while
 * selecting or scrolling inside the guarded blocks are turned into error codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Capture.DNET11;

namespace Capture.WPF3 
{
    /// <summary>
    /// WPF Capture MS ListBox control.
    /// </summary>
    public class WPFListBox : WPFSelector
    {
        /// <summary>
        /// Returned for unusable Select arguments: no arguments, an index outside the item range,
        /// more than one index in single mode, or text that matches no item.
        /// </summary>
        private const int INVALID_ITEM_SELECTION = ErrorCodes.ERROR_CCMD_SELECT_ARGS;
        /// <summary>
        /// Returned by ScrollItemInView for a value that is neither int nor string, or that does
        /// not resolve to an index inside the item range.
        /// </summary>
        private const int INVALID_SCROLL_ITEM = ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_ARGS;

        public WPFListBox(WPFElementInfo elementInfo) : base(elementInfo, "ListBox")
        {
        }

        public WPFListBox(WPFElementInfo elementInfo, string archeType) : base(elementInfo, archeType)
        {
        }

        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            // Base handling runs first; list-box commands are advertised and applied only when it
            // reports NO_ERROR, and otherwise its code is returned unchanged.
            int captureErrorCode = base.PerformControlCommands(captureConfigHandle);
            if(captureErrorCode == CaptureEvents.NO_ERROR)
            {
                // Text and Index only supply arguments; Select and ScrollIntoView are the two
                // entries that act and end the command loop.
                AddSupportedControlCommand("Select");
                AddSupportedControlCommand("Text");
                AddSupportedControlCommand("Index");
                AddSupportedControlCommand("ScrollIntoView");

                System.Windows.Controls.ListBox msLB = elementInfo.FrameworkElement as System.Windows.Controls.ListBox;

                ArrayList commands = CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);
                bool foundLBCommand = false;
                ControlCommandInfo lbCommand = null;
                List<int> indexesToSelect = new List<int>();
                List<string> textItemsToSelect = new List<string>();
                // Order matters: Text and Index entries count only if they come before the Select
                // that consumes them, because Select and ScrollIntoView both break out of the loop
                // and later entries are never read.
                foreach(ControlCommandInfo ci in commands)
                {
                    if(ci.Name == "Select")
                    {
                        foundLBCommand = true;
                        lbCommand = ci;
                        // The current selection is cleared when no arguments were collected or
                        // when the list allows multiple selection; in single mode with arguments
                        // it is left, as assigning SelectedItem replaces it. A Select with no
                        // preceding Text or Index therefore just clears the selection and still
                        // counts as published.
                        if(indexesToSelect.Count == 0 && textItemsToSelect.Count == 0 ||
                           msLB.SelectionMode != System.Windows.Controls.SelectionMode.Single)
                        {
                            captureErrorCode = ClearSelection();
                        }
                        if(captureErrorCode != CaptureEvents.NO_ERROR)
                        { 
                            break;
                        }
                        // Indexes are applied before texts; in multi-select mode both sets are
                        // added to the same selection, while in single mode the text match is
                        // assigned last and wins.
                        if(0 < indexesToSelect.Count)
                        {
                            captureErrorCode = SelectItemsByIndex(indexesToSelect);
                        }
                        // Stops here when index selection failed or there is no text to match,
                        // keeping the error code from the index step.
                        if(captureErrorCode != CaptureEvents.NO_ERROR || textItemsToSelect.Count <= 0)
                        {
                            break;
                        }
                        captureErrorCode = SelectItemsByText(textItemsToSelect);
                        break;
                    }
                    if(ci.Name == "Text")
                    {
                        textItemsToSelect.Add(ci.Value.ToString());
                    }
                    else if(ci.Name == "Index")
                    {
                        // Index values may arrive boxed as int or as another type whose text is
                        // parsed.
                        int indexToAdd = -1;
                        if(ci.Value is int)
                        {
                            indexToAdd = ((int)ci.Value);
                        }
                        else
                        {
                            int.TryParse(ci.Value.ToString(), out indexToAdd);
                        }
                        indexesToSelect.Add(indexToAdd);
                    }
                    else if(ci.Name == "ScrollIntoView")
                    {
                        // ScrollIntoView is applied at once with its own value and ignores any
                        // collected Text or Index entries.
                        foundLBCommand = true;
                        lbCommand = ci;
                        captureErrorCode = ScrollItemInView(ci.Value);
                        break;
                    }
                    else if(ci.Name == "NoOp")
                    {
                        // clear commands
                        indexesToSelect.Clear();
                        textItemsToSelect.Clear();
                    }
                }
                // Only a completed Select or ScrollIntoView is published; when the loop runs out
                // without either, the method returns NO_ERROR and nothing is updated.
                if(captureErrorCode == CaptureEvents.NO_ERROR)
                {
                    if(foundLBCommand && lbCommand != null)
                    {
                        CaptureConfiguration.UpdateControlCommand(captureConfigHandle, lbCommand, "NoOp", lbCommand.Name, "STRING");
                        captureErrorCode = CaptureErrorCodes.CONTROL_COMMAND_PUBLISHED;
                    }
                }
            }
            return captureErrorCode;
        }

        /// <summary>
        /// An int is used as the item index directly, while a string is looked up by item text, so
        /// the string "3" searches for an item whose text is 3 rather than for index 3.
        /// </summary>
        private int ScrollItemInView(Object itemToScrollIntoView)
        {
            int captureErrorCode = CaptureEvents.NO_ERROR;

            System.Windows.Controls.ListBox msLB = ElementInfo.FrameworkElement as System.Windows.Controls.ListBox;

            int itemIndex = -1;
            if(itemToScrollIntoView is int)
            {
                itemIndex = (int)itemToScrollIntoView;
            }
            else if(itemToScrollIntoView is string)
            {
                string textToSearch = itemToScrollIntoView.ToString();
                WPFListBoxItem listBoxMatch = null;
                // The text search captures items until the first case-insensitive match; no match
                // leaves listBoxMatch null and itemIndex at -1.
                captureErrorCode = AddTextRequestedItem(textToSearch, ref listBoxMatch);
                if(captureErrorCode == CaptureEvents.NO_ERROR && null != listBoxMatch)
                {
                    itemIndex = listBoxMatch.Index;
                }
            }
            else
            {
                captureErrorCode = INVALID_SCROLL_ITEM;
            }
            // Every failure lands in the else branch, so an error code from the text search is
            // replaced by INVALID_SCROLL_ITEM; only an exception from ScrollIntoView itself yields
            // INVALID_WPF_LB_SCROLL_INDEX.
            if(captureErrorCode == CaptureEvents.NO_ERROR && itemIndex >= 0 && itemIndex < msLB.Items.Count)
            {
                try
                {
                    msLB.ScrollIntoView(msLB.Items[itemIndex]);
                }
                catch (Exception)
                {
                    captureErrorCode = CaptureErrorCodes.INVALID_WPF_LB_SCROLL_INDEX;
                }
            }
            else
            {
                captureErrorCode = INVALID_SCROLL_ITEM;
            }
            return captureErrorCode;
        }

        /// <summary>
        /// Both Multiple and Extended selection modes count as multi-select; only Single does not.
        /// </summary>
        protected override bool IsMultiSelect()
        {
            System.Windows.Controls.ListBox msLB = ElementInfo.FrameworkElement as System.Windows.Controls.ListBox;
            return msLB.SelectionMode != System.Windows.Controls.SelectionMode.Single;
        }

        protected override IList GetSelectedItems()
        {
            System.Windows.Controls.ListBox msLB = ElementInfo.FrameworkElement as System.Windows.Controls.ListBox;
            return msLB.SelectedItems;
        }

        /// <summary>
        /// Clears SelectedItem in single mode and the SelectedItems list otherwise. Any
        /// exception is reported as INVALID_WPF_LB_SELECTION.
        /// </summary>
        private int ClearSelection()
        {
            int captureErrorCode = CaptureEvents.NO_ERROR;
            try
            {
                System.Windows.Controls.ListBox msLB = ElementInfo.FrameworkElement as System.Windows.Controls.ListBox;
                if(msLB.SelectionMode == System.Windows.Controls.SelectionMode.Single)
                {
                    msLB.SelectedItem = null;
                }
                else
                {
                    msLB.SelectedItems.Clear();
                }
            }
            catch (Exception)
            {
                captureErrorCode = CaptureErrorCodes.INVALID_WPF_LB_SELECTION;
            }
            return captureErrorCode;
        }

        /// <summary>
        /// An empty list fails with INVALID_ITEM_SELECTION. In single mode exactly one in-range
        /// index is accepted, so two valid indexes still fail and the selection is not changed.
        /// </summary>
        private int SelectItemsByIndex(List<int> indexesToSelect)
        {
            int captureErrorCode = CaptureEvents.NO_ERROR;
            if(0 < indexesToSelect.Count)
            {
                try
                {
                    System.Windows.Controls.ListBox msLB = elementInfo.FrameworkElement as System.Windows.Controls.ListBox;

                    if(msLB.SelectionMode == System.Windows.Controls.SelectionMode.Single)
                    {
                        if(indexesToSelect.Count == 1 && indexesToSelect[0] >= 0 && indexesToSelect[0] < msLB.Items.Count)
                        {
                            msLB.SelectedItem = msLB.Items[indexesToSelect[0]];
                            msLB.ScrollIntoView(msLB.Items[indexesToSelect[0]]);
                        }
                        else
                        {
                            captureErrorCode = INVALID_ITEM_SELECTION;
                        }
                    }
                    else
                    {
                        int itemInView = -1;
                        // Multi-select keeps going past bad indexes: with five items and indexes
                        // 1, 99, 3, items 1 and 3 are added, the view scrolls to item 3, and
                        // INVALID_ITEM_SELECTION is still returned.
                        foreach(int itemIndex in indexesToSelect)
                        {
                            if(itemIndex >= 0 && itemIndex < msLB.Items.Count)
                            {
                                itemInView = itemIndex;
                                msLB.SelectedItems.Add(msLB.Items[itemIndex]);
                            }
                            else
                            {
                                captureErrorCode = INVALID_ITEM_SELECTION;
                            }
                        }
                        if(itemInView != -1)
                        {
                            msLB.ScrollIntoView(msLB.Items[itemInView]);
                        }
                    }
                }
                catch (Exception)
                {
                    // An exception from WPF while selecting or scrolling overrides any earlier
                    // code from this method.
                    captureErrorCode = CaptureErrorCodes.INVALID_WPF_LB_SELECTION;
                }
            }
            else
            {
                captureErrorCode = INVALID_ITEM_SELECTION;
            }
            return captureErrorCode;
        }

        private int SelectItemsByText(List<string> textItemsToSelect)
        {
            int captureErrorCode = CaptureEvents.NO_ERROR;
            List<int> indexesToSelect = new List<int>();

            // Texts are resolved one by one and the loop stops at the first unmatched text, so
            // nothing is selected unless every text matches; an error code from the search is also
            // reported as INVALID_ITEM_SELECTION.
            for(int index = 0; index < textItemsToSelect.Count && captureErrorCode == CaptureEvents.NO_ERROR; ++index)
            {
                // Duplicate texts resolve to the same first matching item, since each search
                // starts again from index 0.
                string textToSearch = textItemsToSelect[index];
                WPFListBoxItem listBoxMatch = null;
                captureErrorCode = AddTextRequestedItem(textToSearch, ref listBoxMatch);
                if(captureErrorCode == CaptureEvents.NO_ERROR && null != listBoxMatch)
                {
                    indexesToSelect.Add(listBoxMatch.Index);
                }
                else
                {
                    captureErrorCode = INVALID_ITEM_SELECTION;
                }
            }
            if(captureErrorCode == CaptureEvents.NO_ERROR)
            {
                // Matched indexes go through the same validation and selection rules as Index
                // entries.
                captureErrorCode = SelectItemsByIndex(indexesToSelect);
            }
            return captureErrorCode;
        }

        /// <summary>
        /// Scans items from index 0 upward, capturing each through AddIndexedRequestedItem, and
        /// stops at the first item whose captured Text matches ignoring case. Finding nothing still
        /// returns NO_ERROR with matchedListBoxItem untouched, so callers test it for null; a
        /// capture error ends the scan and is returned.
        /// </summary>
        protected virtual int AddTextRequestedItem(string textToSearch, ref WPFListBoxItem matchedListBoxItem)
        {
            int captureErrorCode = CaptureEvents.NO_ERROR;

            System.Windows.Controls.ListBox msLB = ElementInfo.FrameworkElement as System.Windows.Controls.ListBox;

            bool foundItem = false;
            for(int i = 0; i < msLB.Items.Count && !foundItem && captureErrorCode == CaptureEvents.NO_ERROR; ++i)
            {
                captureErrorCode = AddIndexedRequestedItem(i);
                // Items whose capture produced no element are absent from processedItems and are
                // skipped.
                if(captureErrorCode == CaptureEvents.NO_ERROR && processedItems.ContainsKey(i))
                {
                    WPFListBoxItem lbItem = (processedItems[i] as WPFListBoxItem);
                    if(MatchListBoxItemText(lbItem, textToSearch))
                    {
                        matchedListBoxItem = lbItem;
                        foundItem = true;
                    }
                }
            }

            return captureErrorCode;
        }

        /// <summary>
        /// Captures the item at index only once: the result is cached in processedItems keyed by
        /// index, and later calls for the same index return NO_ERROR without touching the control.
        /// </summary>
        protected int AddIndexedRequestedItem(int index)
        {
            int captureErrorCode = CaptureEvents.NO_ERROR;

            if(!processedItems.ContainsKey(index))
            {
                System.Windows.Controls.ListBox msLB = ElementInfo.FrameworkElement as System.Windows.Controls.ListBox;
                // The first VirtualizingPanel in the list box's visual tree is passed to
                // CaptureItemByIndex, and RemoveVirtualizedGeneratedItemContainers is called on it
                // afterwards whether or not the capture succeeded.
                System.Windows.Controls.VirtualizingPanel virtPanel = WPFElement.FindFirstInVisualTree<System.Windows.Controls.VirtualizingPanel>(msLB);

                List<int> itemsInView = new List<int>();
                WPFElement lbElement = null;
                captureErrorCode = CaptureItemByIndex(index, virtPanel, itemsInView, ref lbElement);
                if(captureErrorCode == CaptureEvents.NO_ERROR && null != lbElement)
                {
                    // A failed capture or a null element is not cached, so a later call for this
                    // index tries again.
                    processedItems.Add(index, lbElement);
                }

                WPFItemsControl.RemoveVirtualizedGeneratedItemContainers(virtPanel);
            }

            return captureErrorCode;
        }

        /// <summary>
        /// Determine if the text matches the captured Text property of the list box item, ignoring case.
        /// </summary>
        /// <param name="wpfLBChild">List box item</param>
        /// <param name="textToMatch">expected text</param>
        /// <returns>true if found, false if no match</returns>
        public static bool MatchListBoxItemText(WPFListBoxItem wpfLBChild, string textToMatch)
        {
            bool result = false;
            if(null != wpfLBChild)
            {
                CapturedProperty textProperty = wpfLBChild.GetProperty("Text");
                if(null != textProperty && string.Compare(textProperty.PropertyValue.ToString(), textToMatch, ignoreCase: true) == 0)
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
