/*
 * Captures a UI Automation list as a ListBox element. It records whether multiple selection is
 * allowed, numbers the list item children, and carries out the Select, Text, Index and
 * ScrollIntoView control commands. PerformControlCommands only stores Text and Index values in two
 * sets and sets a flag on Select. DoPostCollectFiltering later, after adopting grandchildren and
 * numbering the items, looks up the Select command again and selects the matching items.
 * ScrollIntoView runs at once against the element's cached children, and each overridden step
 * passes a non-SUCCESS result from its base call back unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
namespace Capture.UIA
{
    /// <summary>
    /// The fields below carry requests from PerformControlCommands over to DoPostCollectFiltering.
    /// A selection therefore happens only when both run on the same instance, in that order.
    /// </summary>
    internal class UIAList : UIAElement
    {
        /// <summary>
        /// Set by a Select command and never cleared in this class, so any later
        /// DoPostCollectFiltering on this instance looks for a Select command again.
        /// </summary>
        bool doPerformSelectAfterPostFilterStep = false;

        /// <summary>
        /// Requested indices and texts, where duplicates collapse. PerformSelectControlCommand
        /// removes entries as items match, so a successful selection leaves both sets empty.
        /// </summary>
        private HashSet<int> indicesToSelect = new HashSet<int>();
        private HashSet<string> textItemsToSelect = new HashSet<string>();

        /// <summary>
        /// Sets the archetype to ListBox; DoPostCollectFiltering switches it to GenericControl when
        /// no list items remain.
        /// </summary>
        public UIAList(UIAElementInfo elementInfo) : base(elementInfo, "ListBox") { }
        
        /// <inheritdoc/>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int errorCode = base.CollectInformation(captureConfigHandle);
            // SUCCESS from the base call means "not finished yet, keep going"; any other
            // value is a final result and is passed back untouched.
            if (SUCCESS == errorCode)
            {
                bool multipleSelections = false;
                // When there is no selection pattern, the list is recorded as single-selection.
                global::Interop.UIAutomationClient.IUIAutomationSelectionPattern selectionPattern = GetSelectionPattern(true);
                if (selectionPattern != null)
                {
                    multipleSelections = selectionPattern.CachedCanSelectMultiple != 0;
                }

                // Scroll bars are captured at this point, during collection;
                // DoPostCollectFiltering later reads VerticalScrollBar when it trims item widths.
                CaptureScrollBarsByScrollPatternAndUpdate();

                AddProperty("Multiple Selections", false, multipleSelections);
            }
            return errorCode;
        }

        /// <inheritdoc/>
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int errorCode = base.PerformControlCommands(captureConfigHandle);
            if (SUCCESS == errorCode)
            {
                // Registers the four commands this class handles before reading which commands are
                // configured for this control.
                AddSupportedControlCommand("Select");
                AddSupportedControlCommand("Text");
                AddSupportedControlCommand("Index");
                AddSupportedControlCommand("ScrollIntoView");

                // Commands are handled in the order the configuration returns them; the loop stops
                // at the first command that gives a result other than SUCCESS.
                ArrayList supportedCommandInfo = DNET11.CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                foreach (DNET11.ControlCommandInfo commandInfo in supportedCommandInfo)
                {
                    // Text and Index only queue values, and nothing is selected here. Several
                    // commands of either kind add up to one selection of several items.
                    if ("Text" == commandInfo.Name)
                    {
                        string textToSelect = commandInfo.Value.ToString();
                        textItemsToSelect.Add(textToSelect);
                    }
                    else if ("Index" == commandInfo.Name)
                    {
                        // The value must be a boxed int; any other type makes this cast throw out
                        // of PerformControlCommands.
                        int indexToSelect = (int)commandInfo.Value;
                        indicesToSelect.Add(indexToSelect);
                    }
                    else if ("Select" == commandInfo.Name)
                    {
                        // Selection is put off until DoPostCollectFiltering, where items have
                        // their final indices. As a result, Text or Index commands that come after
                        // Select in this loop still count, provided the loop reaches them.
                        doPerformSelectAfterPostFilterStep = true;
                    }
                    else if ("ScrollIntoView" == commandInfo.Name)
                    {
                        int? indexToScrollIntoView = null;
                        string textToScrollIntoView = null;

                        // An int value picks a list item by position, and any other value is
                        // matched by its string form against item names.
                        if (commandInfo.Value is int)
                        {
                            indexToScrollIntoView = (int)commandInfo.Value;
                        }
                        else
                        {
                            textToScrollIntoView = commandInfo.Value.ToString();
                        }

                        if ("ScrollIntoView" == commandInfo.Name)
                        {
                            // A missing item maps to the ScrollIntoView argument error and a
                            // failed UI Automation call maps to the unknown error; any non-SUCCESS
                            // result ends the loop below.
                            errorCode = PerformScrollIntoView(indexToScrollIntoView, textToScrollIntoView, DNET11.ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_ARGS, DNET11.ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN);

                            // Success is reported as SUCCESS; the command is then marked
                            // NoOp so it does not run a second time, and SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS ends the
                            // loop.
                            if (SUCCESS == errorCode)
                            {
                                DNET11.CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo, DNET11.SupportedControlCommandNames.NoOp, "ScrollIntoView", "Text");
                                errorCode = SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
                            }
                        }
                    }

                    if (SUCCESS != errorCode)
                    {
                        break;
                    }
                }
            }
            return errorCode;
        }

        /// <inheritdoc/>
        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int errorCode = base.DoPostCollectFiltering(captureConfigHandle);
            if (SUCCESS == errorCode)
            {
                // Runs before the numbering loop, so items are numbered from the child list this
                // call leaves behind.
                AdoptGrandChildrenOfAllChildrenByArchetype(new List<string>() { "GenericControl" });

                int index = 0;
                // Only UIAListItem children are numbered, in childControls order and starting at
                // 0; other child types are skipped and do not use up a number. For children [item,
                // scroll bar, item] the two items get 0 and 1.
                foreach (DNET11.CaptureElement listItemChildElement in childControls)
                {
                    UIAListItem listItem = listItemChildElement as UIAListItem;
                    if (null != listItem)
                    {
                        // A focused item passes its Focused property up to the list: the list
                        // gains Focused = true and the item's copy is removed.
                        if (listItem.IsFocused)
                        {
                            AddProperty("Focused", constituent: false, value: true);
                            listItem.RemoveProperty("Focused");
                        }

                        listItem.Index = index;
                        ++index;

                        // When the vertical scroll bar is visible, each item's width is reduced by
                        // the bar's width so that the item stops where the bar begins. A width of
                        // 200 with a 17-pixel bar gives 183, and left, top and height stay the
                        // same.
                        int width = listItem.ScreenRelativeRectangle.Width;
                        if (VerticalScrollBar.ScrollBarVisible)
                        {
                            width -= VerticalScrollBar.ScrollBarRectangle.Width;
                        }
                        Rectangle itemScreenRelativeRectangle = new Rectangle(listItem.ScreenRelativeRectangle.Left, listItem.ScreenRelativeRectangle.Top,
                            width, listItem.ScreenRelativeRectangle.Height);
                        // The trimmed rectangle goes into the item's field and into both its
                        // screen and client rectangle properties, so those two properties are
                        // equal here.
                        listItem.ScreenRelativeRectangle = itemScreenRelativeRectangle;
                        listItem.AddProperty("Screen Relative Rectangle", constituent: false, value: itemScreenRelativeRectangle);
                        listItem.AddProperty("Screen Relative Client Rectangle", constituent: false, value: itemScreenRelativeRectangle);
                    }
                }

                // The count of UIAListItem children after filtering, which is the next unused
                // index.
                int numberOfItems = index;
                AddProperty("Number of Items", false, numberOfItems);

                // A list with no items is reported as a GenericControl rather than a ListBox.
                if (0 == numberOfItems)
                {
                    this.SetArchetype("GenericControl");
                }

                if (doPerformSelectAfterPostFilterStep)
                {
                    // Only the flag was kept, so the command list is fetched again, and the first
                    // Select command in configuration order is the one performed.
                    ArrayList supportedCommandInfo = DNET11.CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                    DNET11.ControlCommandInfo commandInfo = null;

                    foreach (DNET11.ControlCommandInfo thisExecutableCommand in supportedCommandInfo)
                    {
                        if ("Select" == thisExecutableCommand.Name)
                        {
                            commandInfo = thisExecutableCommand;
                            break;
                        }
                    }

                    // If the flag is set but no Select command is found now, nothing is selected
                    // and the base result stands.
                    if (null != commandInfo)
                    {
                        errorCode = PerformSelectControlCommand(captureConfigHandle, commandInfo, indicesToSelect, textItemsToSelect);
                    }
                }
            }
            return errorCode;
        }

        /// <summary>
        /// Clears the current selection, finds the requested items by text or index, then selects
        /// them. Returns SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS, -325 when a requested item is missing, or -326 when there
        /// is no selection pattern or a UI Automation call fails. The sets passed in are emptied as
        /// items match.
        /// </summary>
        private int PerformSelectControlCommand(IntPtr captureConfigHandle, DNET11.ControlCommandInfo commandInfo, HashSet<int> indicesToSelect, HashSet<string> textsToSelect)
        {
            // 0 means nothing has failed yet. Only the success branch checks it before reporting
            // SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS.
            int returnValue = 0;
            try
            {
                // Reads live Current* values rather than cached ones, so the clearing step sees
                // the selection as it is now, not as it was at the time of the cache request.
                var selectionPattern = this.GetSelectionPattern(false);
                if (null != selectionPattern)
                {
                    // The clearing runs only for lists that allow multiple selection. In a
                    // single-selection list, the later Select() call replaces the current choice
                    // on its own.
                    if (selectionPattern.CurrentCanSelectMultiple != 0)
                    {
                        // if we can select multiple items... let's keep hold of the index 0 selected item if currently selected
                        var isSelectionRequired = (selectionPattern.CurrentIsSelectionRequired != 0);
                        var currentSelections = selectionPattern.GetCurrentSelection();
                        if (null != currentSelections)
                        {
                            for (int i = 0; i < currentSelections.Length; ++i)
                            {
                                // For a required selection that currently holds A then B, only B
                                // is removed.
                                if (isSelectionRequired && (0 == i))
                                {
                                    // do not perform removal from selection if selection required and index 0
                                }
                                else
                                {
                                    // A failure on one item is ignored so that the remaining items
                                    // are still cleared.
                                    try
                                    {
                                        var currentSelectedElement = currentSelections.GetElement(i);
                                        var selectionItemPattern = UIAElement.GetSelectionItemPattern(
                                            currentSelectedElement, false);
                                        if (null != selectionItemPattern)
                                        {
                                            selectionItemPattern.RemoveFromSelection();
                                        }
                                    }
                                    catch (System.InvalidOperationException)
                                    {
                                    }
                                    catch (System.Runtime.InteropServices.COMException)
                                    {
                                    }
                                }
                            }
                        }
                    }
                    List<global::Interop.UIAutomationClient.IUIAutomationElement> itemsToSelect = new List<global::Interop.UIAutomationClient.IUIAutomationElement>();
                    // With no Text or Index requested, the search is skipped and itemsToSelect
                    // stays empty. The command then ends as a success with nothing newly selected;
                    // in a multi-select list, only the item kept by the clearing step remains
                    // selected.
                    if (textsToSelect.Count > 0 || indicesToSelect.Count > 0)
                    {
                        // gather elements to select
                        // performs linear search against all strings and indices
                        foreach (DNET11.CaptureElement childControl in this.childControls)
                        {
                            UIAListItem listItem = childControl as UIAListItem;
                            if(null != listItem)
                            {
                                // An item without a Text property is matched as an empty string,
                                // and an item without a parseable Index gets -1.
                                string thisListItemText = string.Empty;
                                DNET11.CapturedProperty textProperty = listItem.GetProperty("Text");
                                if (null != textProperty)
                                {
                                    thisListItemText = textProperty.PropertyValue.ToString();
                                }

                                int thisListItemIndex = -1;
                                DNET11.CapturedProperty indexProperty = childControl.GetProperty("Index");
                                if (null != indexProperty)
                                {
                                    int.TryParse(indexProperty.PropertyValue.ToString(), out thisListItemIndex);
                                }

                                // One item can satisfy a text request and an index request at
                                // once, because a match removes the item's own text and index from
                                // both sets. For example, Text B and Index 1 that both point at
                                // the same item are used up by that one item. The Contains check
                                // keeps an item from being queued twice.
                                if (textsToSelect.Contains(thisListItemText) || indicesToSelect.Contains(thisListItemIndex))
                                {
                                    if (!itemsToSelect.Contains(listItem.ElementInfo.AutomationElement))
                                    {
                                        itemsToSelect.Add(listItem.ElementInfo.AutomationElement);
                                    }
                                    textsToSelect.Remove(thisListItemText);
                                    indicesToSelect.Remove(thisListItemIndex);
                                }

                                // Scanning stops as soon as every request is met.
                                if (0 == textsToSelect.Count && 0 == indicesToSelect.Count)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Every request must find an item. If even one text or index is unmatched,
                    // nothing is selected and the argument error is returned, although the
                    // multi-select clearing above has already been done.
                    if (0 == indicesToSelect.Count && 0 == textsToSelect.Count)
                    {
                        // Items are handled in child order, not in request order. The first item
                        // gets Select(), which replaces the selection, and each later item gets
                        // AddToSelection().
                        bool select = true;

                        // scroll selected items into view and select...abide the likelyhood selection pattern will throw an exception if
                        // doing a deselect on an unselected item for radio button and dropdown lists
                        foreach (var item in itemsToSelect)
                        {
                            // Each item is scrolled into view before it is selected; an item
                            // without a scroll item pattern is selected where it is.
                            var scrollItemPattern = UIAElement.GetScrollItemPattern(item, false);
                            if (null != scrollItemPattern)
                            {
                                scrollItemPattern.ScrollIntoView();
                            }

                            // note: need to wait for selected items to render highlight/hover state...epsecially with dynamic highlight element listening for
                            // highlight changes
                            System.Threading.Thread.Sleep(millisecondsTimeout: 50);

                            // An item without a selection item pattern is skipped and does not use
                            // up the Select() call.
                            var selectionItemPattern = UIAElement.GetSelectionItemPattern(item, false);
                            if (null != selectionItemPattern)
                            {
                                if (select)
                                {
                                    selectionItemPattern.Select();
                                    select = false;
                                }
                                else
                                {
                                    selectionItemPattern.AddToSelection();
                                }
                            }
                        }

                        if (returnValue == 0)
                        {
                            // The Select command becomes a NoOp in the configuration so that it is
                            // not performed again.
                            DNET11.CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo, DNET11.SupportedControlCommandNames.NoOp, "Select", "STRING");
                            returnValue = SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
                        }
                    }
                    else
                    {
                        // could not find all the text items or index items to select!
                        returnValue = DNET11.ErrorCodes.ERROR_CCMD_SELECT_ARGS;
                    }
                }
                else
                {
                    returnValue = DNET11.ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN; // cannot get selection item pattern
                }

            }
            catch (System.InvalidOperationException)
            {
                // A failure at any point, including part-way through selecting, maps to the
                // unknown error, and any items already selected stay selected.
                returnValue = DNET11.ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN; // cannot get selection item pattern
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                returnValue = DNET11.ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN; // cannot get selection item pattern
            }

            return returnValue;
        }

        /// <summary>
        /// Searches the element's cached direct children, considering only those whose control type
        /// is list item. An index counts only those children, starting at 0, and a text must equal
        /// the cached name exactly. For children [ListItem A, Group, ListItem B], index 1 gives B.
        /// Both error codes are nullable, and a null code leaves 0 as the result for its case.
        /// </summary>
        private int PerformScrollIntoView(int? indexToScrollIntoView, string textToScrollIntoView, int? argsErrorCode, int? unknownErrorCode)
        {
            int returnValue = 0;
            bool uiaCallFailed = false;
            try
            {

                // find element to scroll into view
                int currentListItem = 0;
                global::Interop.UIAutomationClient.IUIAutomationElement elementToScrollIntoView = null;

                if(null != ElementInfo.AutomationElementChildren)
                {
                    for (int childIndex = 0; childIndex < ElementInfo.AutomationElementChildren.Length; ++childIndex)
                    {
                        global::Interop.UIAutomationClient.IUIAutomationElement child = ElementInfo.AutomationElementChildren.GetElement(childIndex);
                        if (null != child && child.CachedControlType == global::Interop.UIAutomationClient.UIA_ControlTypeIds.UIA_ListItemControlTypeId)
                        {
                            // The index test comes first. The caller sets only one of index or
                            // text, so at most one of the two tests can match.
                            if (indexToScrollIntoView.HasValue && indexToScrollIntoView.Value == currentListItem)
                            {
                                elementToScrollIntoView = child;
                                break;
                            }
                            else if (null != textToScrollIntoView && textToScrollIntoView == child.CachedName)
                            {
                                elementToScrollIntoView = child;
                                break;
                            }

                            ++currentListItem;
                        }
                    }
                }

                // With no match the result is the argument error; a match that has no scroll item
                // pattern gives the unknown error.
                if (null != elementToScrollIntoView)
                {
                    global::Interop.UIAutomationClient.IUIAutomationScrollItemPattern scrollItemPattern = UIAElement.GetScrollItemPattern(elementToScrollIntoView, false);
                    if (null != scrollItemPattern)
                    {
                        scrollItemPattern.ScrollIntoView();
                    }
                    else
                    {
                        if(unknownErrorCode.HasValue)
                        {
                            returnValue = unknownErrorCode.Value;
                        }
                    }
                }
                else
                {
                    if (argsErrorCode.HasValue)
                    {
                        returnValue = argsErrorCode.Value;
                    }
                }

            }
            catch (System.InvalidOperationException)
            {
                uiaCallFailed = true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                uiaCallFailed = true;
            }

            // The uiaCallFailed flag is only turned into the unknown error code; no second attempt is
            // made.
            if (uiaCallFailed && unknownErrorCode.HasValue)
            {
                returnValue = unknownErrorCode.Value;
            }

            return returnValue;
        }
    }
}
