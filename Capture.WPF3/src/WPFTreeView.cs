using System;

using Capture.DNET11;
using Capture.WPF3;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Linq;

namespace Capture.WPF3
{
	/// <summary>
	/// Class definition for a WPF TreeView
	/// </summary>
	public class WPFTreeView : WPFItemsControl
    {
        #region Public Constants

        /// <summary>
        /// A constant for the separator that delimits the path of an item.
        /// </summary>
        public const string PATHSEPARATOR = "/";

        /// <summary>
        /// A constant for the escape sequence that denotes the following separator as text.
        /// </summary>
        public const string ESCAPEDPATHTEXTSEPARATOR = "\\/";

        /// <summary>
        /// A constant for the escape sequence that denotes the following escape sequence as text.
        /// </summary>
        public const string ESCAPEDESCAPESEPARATOR = "\\\\";

        /// <summary>
        /// A constant for the escape sequence that denotes the following character as text.
        /// </summary>
        public const string ESCAPESEPARATOR = "\\";

        #endregion

        /// <summary>
        /// Constructor for the WPF TreeView control wrapper class.
        /// </summary>
        /// <param name="elementInfo">an AutomationElementInfo object that wraps the AutomationElement
        /// for the following UI item</param>
        public WPFTreeView(WPFElementInfo elementInfo) : base(elementInfo, "Tree")
        {
        }

        /// <summary>
        /// Method to collect information on the following control
        /// </summary>
        /// <param name="captureConfigHandle">the capture configuration object</param>
        /// <returns>0 on success or a negative number on failure</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // The tree-level properties are added only when the base capture succeeded, so a
            // failed base capture reports no item count.
            int result = base.CollectInformation(captureConfigHandle);

            if (result == 0)
            {
                TreeView wpfTreeView = this.elementInfo.FrameworkElement as TreeView;
                int accessibleItemsCount = 0;

                // Counts root items plus the descendants of expanded items only, since collapsed
                // subtrees are not reachable through UI Automation.
                this.CountAccessibleTreeNodes(wpfTreeView.Items, ref accessibleItemsCount);

                AddProperty("Number of Accessible Items", false, accessibleItemsCount);
                AddProperty("Select Causes Expand", false, false);
                AddProperty("Row Select", false, false);
            }

            return result;
        }

        /// <summary>
        /// Method to perform any control specific commands.
        /// </summary>
        /// <param name="captureConfigHandle">the capture configuration object</param>
        /// <returns>0 on success or a negative number on failure</returns>
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int result = base.PerformControlCommands(captureConfigHandle);

            if (result == 0)
            {
                AddSupportedControlCommand("Expand");
                AddSupportedControlCommand("Collapse");
                AddSupportedControlCommand("Select");
                AddSupportedControlCommand("ScrollIntoView");

                // "Text" entries collect the paths that a following "Select" entry uses, so "Text"
                // must come before "Select" in the command list to have any effect.
                List<String> pathsToSelect = new List<string>();
                ArrayList commandInfoArrayList = CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                foreach (ControlCommandInfo commandInfo in commandInfoArrayList)
                {
                    // Only the first command that is not "Text" is run; each of the other branches
                    // ends the loop with break.
                    if (commandInfo.Name == "Text")
                    {
                        pathsToSelect.Add(commandInfo.Value.ToString());
                        continue;
                    }
                    else if (commandInfo.Name == "Select")
                    {
                        // This function will update the command info with a return value.
                        result = this.SelectTreeItemByPath(captureConfigHandle, commandInfo, pathsToSelect);
                        // Select succeeds only when exactly one "Text" path was gathered before
                        // it; zero or several paths give ERROR_CCMD_SELECT_ARGS.
                        break;
                    }
                    else if (commandInfo.Name == "Expand")
                    {
                        // This function will update the command info with a return value. It will also handle the NoOp
                        // for expand command.
                        String itemPathToExpand = commandInfo.Value.ToString();
                        // The expand path is split into unescaped parts here, whereas collapse and
                        // scroll pass the raw escaped path and match it against the stored "Item
                        // Path".
                        List<string> splittedItemPath = WPFTreeView.SplitItemPath(itemPathToExpand);
                        result = this.ExpandTreeItem(captureConfigHandle, commandInfo, splittedItemPath);
                        break;
                    }
                    else if (commandInfo.Name == "Collapse")
                    {
                        // This function will update the command info with a return value.
                        result = this.CollapseTreeItem(captureConfigHandle, commandInfo);
                        break;
                    }
                    else if (commandInfo.Name == "ScrollIntoView")
                    {
                        // ScrollTreeItemInView fills this only when the item is found, so it stays
                        // null on failure.
                        WPFTreeViewItem foundTreeViewItem = null;

                        result = this.ScrollTreeItemInView(captureConfigHandle, commandInfo, 
                            commandInfo.Value.ToString(), ref foundTreeViewItem);

                        // On failure the error code is returned as it stands and the command info
                        // is not updated to NoOp.
                        if (result != 0)
                            break;

                        // This is done in here and not in the scroll into view function because the function
                        // is called by select and collapse. We don't want to update for those cases.
                        CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo,
                            "NoOp", "ScrollIntoView", "STRING");

                        // CaptureConfiguration.UpdateControlCommand could override this. But if everything else
                        // in scroll into view was successful, we add this return value.
                        result = CommandStatus.NOOP_PROCESSED;

                        break;
                    }
                }
            }

            // Returns 0 when the base succeeded and no command matched, or NOOP_PROCESSED when a
            // command completed.
            return result;
        }

        /// <summary>
        /// Method to allow for filtering of information after all items have
        /// been collected from UI Automation.
        /// </summary>
        /// <returns>0 on success or a negative number on failure</returns>
        protected override int DoPostCollectFiltering()
        {
            int result = base.DoPostCollectFiltering();

            if (result == 0)
            {
                // Paths are computed from the root items down, since each child path is built from
                // its parent's path.
                foreach (CaptureElement captureElement in this.childControls)
                {
                    if (captureElement is WPFTreeViewItem)
                    {
                        (captureElement as WPFTreeViewItem).CalculateItemPath(this, string.Empty);
                    }
                }

                // Nested tree items are pulled out of their parents and re-added directly under
                // the tree, so that the child list becomes flat and the path searches can scan
                // every item.
                List<CaptureElement> removedTreeViewItems = new List<CaptureElement>(
                    this.RemoveAllDescendantsByType(typeof(WPFTreeViewItem), false, -1));

                foreach (CaptureElement captureElement in removedTreeViewItems)
                {
                    this.AddChildControl(captureElement);
                }

            }

            return result;
		}

		protected override string GetItemArchetype()
		{
			return "TreeItem";
		}

		protected override Type[] GetItemTypes()
		{
            return new Type[] { typeof(WPFTreeViewItem) };
		}

        #region Own Methods

        /// <summary>
        /// Method that scrolls the last item in the given path into view. This will update information with expansion
        /// changes, if any.
        /// Note that update of the control command info for "ScrollIntoView" is done by the calling function.
        /// </summary>
        /// <param name="captureConfigHandle">the capture configuration object</param>
        /// <param name="commandInfo">the command info for calling function(not scroll into view) that is handling the expansion of the path</param>
        /// <param name="itemPathToScrollInView">the path of the item to scroll into view</param>
        /// <param name="foundTreeViewItem">the tree view item that was found, when indexing is retrieved by Indexed Item</param>
        /// <returns>0 on success or a negative number on failure</returns>
        private int ScrollTreeItemInView(IntPtr captureConfigHandle, ControlCommandInfo commandInfo,
            string itemPathToScrollInView, ref WPFTreeViewItem foundTreeViewItem)
        {
            int result = 0;
            // The full escaped path is kept for the final match, while the split copy drives the
            // expansion.
            List<string> splittedItemPath = WPFTreeView.SplitItemPath(itemPathToScrollInView);

            // First expand the tree to the point the last part of the path.
            if (splittedItemPath.Count > 1)
            {
                splittedItemPath.RemoveAt(splittedItemPath.Count - 1);
                if ((result = ExpandTreeItem(captureConfigHandle, commandInfo, splittedItemPath)) != 0)
                {
                    // Expand errors are mapped to scroll-into-view errors: ERROR_CCMD_EXPAND_UNKNOWN (expand threw)
                    // becomes ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN, and ERROR_CCMD_EXPAND_ARGS (part of the path not found) becomes ERROR_CCMD_SCROLLINTOVIEW_ARGS.
                    if (result == ErrorCodes.ERROR_CCMD_EXPAND_UNKNOWN)
                    {
                        result = ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN;
                    }
                    else if (result == ErrorCodes.ERROR_CCMD_EXPAND_ARGS)
                    {
                        result = ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_ARGS;
                    }
                }
            }
            else
            {
                // A path with one part is a root item, so collecting the top-level items is
                // enough.
                result = this.CollectTreeViewItems();
            }

            // When the path is already expanded, ExpandTreeItem returns 0, so the search still
            // runs. A NOOP_PROCESSED return from it skips the search.
            if (result == 0)
            {
                // Filtering runs again so that the newly collected items get their "Item Path"
                // before they are matched by path.
                if ((result = this.FilterPostCollect()) == 0)
                {
                    // Searching backward finds the most recently added matching entry first.
                    WPFTreeViewItem wpfTreeViewItem = this.FindWPFTreeViewItemInChildControls(this.MatchTreeViewItemByPath,
                        itemPathToScrollInView, SearchDirection.BACKWARD);

                    if (wpfTreeViewItem != null)
                    {
                        foundTreeViewItem = wpfTreeViewItem;

                        try
                        {
                            TreeViewItem treeViewItem = wpfTreeViewItem.ElementInfo.FrameworkElement as TreeViewItem;

                            if (treeViewItem != null)
                            {
                                treeViewItem.BringIntoView();
                            }
                        }
                        catch (Exception)
                        {
                            result = ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN;
                        }
                    }
                    else
                    {
                        // The tree item could not be found after the expansion of its path.
                        result = ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_ARGS;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Method that selects the tree item at the following path.
        /// This method also updates the commandInfo.
        /// </summary>
        /// <param name="captureConfigHandle">the capture configuration object</param>
        /// <param name="commandInfo">the command info</param>
        /// <param name="itemPathsToSelect">the path to the tree item to select</param>
        /// <returns>0 on success or a negative number on failure</returns>
		private int SelectTreeItemByPath(IntPtr captureConfigHandle, ControlCommandInfo commandInfo, List<string> itemPathsToSelect)
        {
            int result = 0;

            // Exactly one path is required; several "Text" entries before "Select" are treated as
            // not found.
            if (itemPathsToSelect.Count == 1)
            {
                WPFTreeViewItem wpfTreeViewItem = null;
                result = this.ScrollTreeItemInView(captureConfigHandle, commandInfo, itemPathsToSelect[0], ref wpfTreeViewItem);

                if (result == 0)
                {
                    try
                    {
                        TreeViewItem treeViewItem = wpfTreeViewItem.ElementInfo.FrameworkElement as TreeViewItem;
                        // An item that is already selected is left alone but still counts as
                        // success.
                        if (treeViewItem != null && !treeViewItem.IsSelected)
                        {
                            treeViewItem.IsSelected = true;
                        }

                    }
                    catch (Exception)
                    {
                        result = ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
                    }
                }
                else if (result == ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN)
                {
                    result = ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
                }
                else if (result == ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_ARGS)
                {
                    result = ErrorCodes.ERROR_CCMD_SELECT_ARGS;
                }
            }
            else
            {
                // Tree item with that path could not be found in the control.
                result = ErrorCodes.ERROR_CCMD_SELECT_ARGS;
            }

            if (result == 0)
            {
                CaptureConfiguration.UpdateControlCommand(captureConfigHandle,
                    commandInfo, "NoOp", "Select", "STRING");

                // CaptureConfiguration.UpdateControlCommand could override this. But if everything else
                // in select was successful, we add this return value.
                result = CommandStatus.NOOP_PROCESSED;
            }

            return result;
        }

        /// <summary>
        /// Method that collapses the tree item at the following path.
        /// This method also updates the commandInfo.
        /// </summary>
        /// <param name="captureConfigHandle">the capture configuration object</param>
        /// <param name="commandInfo">the command info</param>
        /// <returns>0 on success or a negative number on failure</returns>
        private int CollapseTreeItem(IntPtr captureConfigHandle, ControlCommandInfo commandInfo)
        {
            int result = 0;
            string pathToCollapse = commandInfo.Value.ToString();

            // Items are collected again first, because the item to collapse may not have been
            // captured yet.
            result = this.CollectTreeViewItems();

            if (result == 0)
            {
                result = this.FilterPostCollect();

                if (result == 0)
                {
                    WPFTreeViewItem treeViewItemToCollapse = this.FindWPFTreeViewItemInChildControls(this.MatchTreeViewItemByPath,
                        pathToCollapse, SearchDirection.BACKWARD);

                    if (treeViewItemToCollapse != null)
                    {
                        try
                        {
                            TreeViewItem treeViewItem = treeViewItemToCollapse.ElementInfo.FrameworkElement as TreeViewItem;
                            // An item that is already collapsed, or has no TreeViewItem, returns 0
                            // without the NoOp update.
                            if (treeViewItem != null && treeViewItem.IsExpanded)
                            {
                                treeViewItem.IsExpanded = false;

                                // Bring the item into the view in case it is out of the sight.
                                treeViewItem.BringIntoView();

                                CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo,
                                    "NoOp", "Collapse", "STRING");

                                // CaptureConfiguration.UpdateControlCommand could override this. But if everything else
                                // in collapse was successful, we add this return value.
                                result = CommandStatus.NOOP_PROCESSED;
                            }
                        }
                        catch (Exception)
                        {
                            result = ErrorCodes.ERROR_CCMD_COLLAPSE_UNKNOWN;
                        }
                    }
                    else
                    {
                        // The tree item to collapse is not available.
                        result = ErrorCodes.ERROR_CCMD_COLLAPSE_ARGS;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Method that expands the tree items along the following path.
        /// This method also updates the commandInfo(either in its entirety or just for the NoOp needed for expand).
        /// </summary>
        /// <param name="captureConfigHandle">the capture configuration object</param>
        /// <param name="commandInfo">the command info</param>
        /// <param name="splittedItemPath">the list of items path to the tree item to expand</param>
        /// <returns>0 on success or a negative number on failure</returns>
		private int ExpandTreeItem(IntPtr captureConfigHandle, ControlCommandInfo commandInfo, List<string> splittedItemPath)
        {
            int result = 0;
            bool isExpandCommand = false;

            // SplitItemPath never returns an empty list, so this branch is reached only when a
            // caller passes an empty list directly.
            if (splittedItemPath.Count > 0)
            {
                result = this.CollectTreeViewItems();

                if (result == 0)
                {
                    // First item in the path is supposed to be visible at the moment.
                    WPFTreeViewItem wpfTreeViewItem = this.FindWPFTreeViewItemInChildControls(WPFTreeView.MatchTreeViewItemByText,
                        splittedItemPath[0], SearchDirection.FORWARD);

                    // Each pass handles one path level and then moves to the child that matches
                    // the next part. The loop stops at the first error.
                    for (int i = 0; i < splittedItemPath.Count && result == 0; i++)
                    {
                        if (wpfTreeViewItem != null)
                        {
                            TreeViewItem treeViewItem = wpfTreeViewItem.ElementInfo.FrameworkElement as TreeViewItem;

                            if (treeViewItem != null)
                            {
                                bool doCollectSubItems = false;

                                try
                                {
                                    // Do this only for items with children and that are not yet expanded.
                                    if (treeViewItem.HasItems && !treeViewItem.IsExpanded)
                                    {
                                        treeViewItem.IsExpanded = true;

                                        // Force the item into view. If we don't force the item into view, the item might not be collected
                                        // later as its Bounding Rectangle empty.
                                        treeViewItem.BringIntoView();

                                        doCollectSubItems = true;
                                        isExpandCommand = true;
                                    }
                                }
                                catch (Exception)
                                {
                                    result = ErrorCodes.ERROR_CCMD_EXPAND_UNKNOWN;
                                }

                                // The sub-items are collected only after the expansion, because
                                // collapsed children have no containers to capture.
                                if (doCollectSubItems)
                                {
                                    // When an item is expanded we need to collect that item's descendant items.
                                    result = wpfTreeViewItem.CollectTreeViewItems();
                                }
                            }

                            if (result == 0 && (i + 1) < splittedItemPath.Count)
                            {
                                // A null result here makes the next pass set ERROR_CCMD_EXPAND_ARGS.
                                wpfTreeViewItem = wpfTreeViewItem.GetChildWithText(splittedItemPath[i + 1]);
                            }
                        }
                        else // wpfTreeViewItem == null
                        {
                            // The item for the other part of the path could not be found in the control.
                            result = ErrorCodes.ERROR_CCMD_EXPAND_ARGS;
                        }
                    }

                    if (result == 0)
                    {
                        // isExpandCommand is true if some item in the path is actually expanded.
                        if (commandInfo.Name == "Expand")
                        {
                            isExpandCommand = true;

                            CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo,
                                "NoOp", "Expand", "STRING");
                        }

                        if (isExpandCommand)
                        {
                            // CaptureConfiguration.UpdateControlCommand could override this. But if everything else
                            // in expand was successful, we add this return value.
                            result = CommandStatus.NOOP_PROCESSED;
                        }
                    }
                }
            }
            else
            {
                // Path for the expand control command could not be found.
                result = ErrorCodes.ERROR_CCMD_EXPAND_ARGS;
            }

            return result;
        }

        /// <summary>
        /// Method that collects TreeViewItems and its children in the WPFTreeView.
        /// </summary>
        /// <returns>0 on success or a negative number on failure</returns>
        private int CollectTreeViewItems()
        {
            int result = CommandStatus.SUCCESS;

            TreeView wpfTreeView = this.ElementInfo.FrameworkElement as TreeView;

            // Collects the indexes whose containers were generated ahead, so that they can be
            // removed again after capture.
            List<int> containerGeneratedAhead = new List<int>();

            for (int i = 0; i < wpfTreeView.Items.Count && result == 0; i++)
            {
                // Indexes that are already captured are skipped, so a repeated call captures only
                // new items.
                if (!this.processedItems.ContainsKey(i))
                {
                    WPFElement captureElement = null;

                    result = this.CaptureItemByIndex(i, null, containerGeneratedAhead, ref captureElement);

                    if (result == 0 && captureElement != null)
                    {
                        if (captureElement is WPFTreeViewItem)
                        {
                            result = captureElement.FilterPostCollect();
                        }

                        this.processedItems.Add(i, captureElement);
                    }
                }
            }

            // Cleanup runs even when capture stopped on an error, so generated containers are not
            // left behind.
            WPFItemsControl.RemoveNonVirtualizedGeneratedItemContainers(containerGeneratedAhead, wpfTreeView);

            return result;
        }

        /// <summary>
        /// Method that goes through the child controls of the wpf tree view to find a wpf tree item based on the following delegate function and string to match.
        /// </summary>
        /// <param name="matchItemDelegate">the delegate function to match the following string in WPFTreeViewItem</param>
        /// <param name="strToMatch">the string to match in the following tree item</param>
        /// <param name="searchDirection">the search direction: search chils controls forward or backward</param>
        /// <returns>WPFTreeViewItem if something was found</returns>
        private WPFTreeViewItem FindWPFTreeViewItemInChildControls(DelegateMatchItem matchItemDelegate, string strToMatch,
            SearchDirection searchDirection)
        {
            WPFTreeViewItem result = null;
            int index = 0;

            if (searchDirection == SearchDirection.BACKWARD)
                index = this.childControls.Count - 1;

            // The bounds check covers both directions, and an empty list gives null at once.
            while (result == null && index >= 0 && index < this.childControls.Count)
            {
                WPFTreeViewItem wpfTreeViewItem = this.childControls[index] as WPFTreeViewItem;

                if (wpfTreeViewItem != null && matchItemDelegate(wpfTreeViewItem, strToMatch))
                {
                    result = wpfTreeViewItem;
                }

                if (searchDirection == SearchDirection.FORWARD)
                    index++;
                else // searchDirection == SearchDirection.BACKWARD
                    index--;
            }

            return result;
        }

        /// <summary>
        /// Helper method that matches the WPFTreeViewItem by the following path.
        /// </summary>
        /// <param name="wpfTreeViewItem">the element to check matches to the following path</param>
        /// <param name="itemPath">the item path the element path should match</param>
        /// <returns>true if the WPFTreeViewItem matches the following path.</returns>
        private bool MatchTreeViewItemByPath(WPFTreeViewItem wpfTreeViewItem, string itemPath)
        {
            bool result = false;
            CapturedProperty itemPathProperty = wpfTreeViewItem.GetProperty("Item Path");

            if (itemPathProperty != null)
            {
                // The comparison ignores case, so paths that differ only in case match the first
                // item found in the search direction.
                result = string.Compare(itemPathProperty.PropertyValue.ToString(), itemPath, true) == 0;
            }

            return result;
        }

        /// <summary>
        /// Method that matches the WPFTreeViewItem by the following text.
        /// </summary>
        /// <param name="wpfTreeViewItem">the element to check matches to the following text</param>
        /// <param name="itemText">the item text the element text should match</param>
        /// <returns>true if the WPFTreeViewItem matches the following text.</returns>
        public static bool MatchTreeViewItemByText(WPFTreeViewItem wpfTreeViewItem, string itemText)
        {
            bool result = false;
            CapturedProperty textProperty = wpfTreeViewItem.GetProperty("Text");

            if (textProperty != null)
            {
                result = string.Compare(textProperty.PropertyValue.ToString(), itemText, true) == 0;
            }

            return result;
        }

        /// <summary>
        /// Recursive method that counts the number of expanded tree nodes. In tree, if a parent tree node is collapsed the
        /// child tree nodes are not included in visual tree and thus are not accessible from UI Automation. This method is required to 
        /// identify the total number of tree tree nodes that are accessible.
        /// </summary>
        /// <param name="itemCollection">The item collection of the logical parent element. The items of the item collection are inspected and appropriately the 
        /// method is called recursively if an item in item collection is a tree view item. </param>
        /// <param name="accessibleTreeItemsCount">Number of accessible tree items calculated.</param>
        private void CountAccessibleTreeNodes(ItemCollection itemCollection, ref int accessibleTreeItemsCount)
        {
            foreach (var item in itemCollection)
            {
                // A collapsed item is counted, but its descendants are not.
                if (item is TreeViewItem && (item as TreeViewItem).IsExpanded)
                {
                    this.CountAccessibleTreeNodes((item as TreeViewItem).Items, ref accessibleTreeItemsCount);
                }

                // Include the top level tree items and tree items that are expanded. By expanding we mean root level expanded and also
                // expanded child nodes.
                accessibleTreeItemsCount++;
            }
        }

        /// <summary>
        /// Method that splits item path for the tree at escaped separators from the path and adds the unescaped text to list.
        /// </summary>
        /// <param name="itemPath">the path of the tree item(s) to be split</param>
        /// <returns>the list of the splitted item path</returns>
        public static List<string> SplitItemPath(string itemPath)
        {
            List<string> splittedItemPath = new List<string>();

            // Null or empty input gives a single empty part, so callers always get at least one
            // element.
            if (string.IsNullOrEmpty(itemPath))
            {
                splittedItemPath.Add(string.Empty);
            }
            else
            {
                int start = 0;
                int end = 0;

                // Worked example: the path a\/b/c splits into ["a/b", "c"]. The sequence \\
                // becomes \, and a trailing separator adds an empty final part.
                while (start < itemPath.Length)
                {
                    end = itemPath.IndexOf(PATHSEPARATOR, end);
                    if (end != -1)
                    {
                        // Check if the item index escape character is escaped as text by an escape sequence
                        int indexEscape = 0;

                        // Skips over every \\ pair before end. If one ends exactly at end, the
                        // separator follows an escaped backslash and is a real separator.
                        do
                        {
                            indexEscape = itemPath.IndexOf(ESCAPEDESCAPESEPARATOR, indexEscape);
                            if (indexEscape != -1)
                            {
                                indexEscape += ESCAPEDESCAPESEPARATOR.Length;
                            }
                        }
                        while (indexEscape < end && indexEscape != -1);

                        // A separator preceded by a single backslash is text, so the search moves
                        // past it and the current part continues.
                        if (end > 0 && indexEscape != end &&
                             string.Compare(itemPath, end - 1, ESCAPEDPATHTEXTSEPARATOR, 0, ESCAPEDPATHTEXTSEPARATOR.Length) == 0)
                        {
                            // The separator is one character long, so this adds 1 and the next
                            // IndexOf starts after it.
                            end += ESCAPEDPATHTEXTSEPARATOR.Length - 1;
                        }
                        else
                        {
                            string tempPart = itemPath.Substring(start, end - start);

                            // Replace the escape sequence with the separator character
                            tempPart = tempPart.Replace(ESCAPEDPATHTEXTSEPARATOR, PATHSEPARATOR);
                            tempPart = tempPart.Replace(ESCAPEDESCAPESEPARATOR, ESCAPESEPARATOR);

                            splittedItemPath.Add(tempPart);
                            end++;
                            start = end;

                            // Path ends with a separator. The last part of the path is an empty string.
                            if (start >= itemPath.Length)
                            {
                                splittedItemPath.Add(string.Empty);
                            }
                        }

                    }
                    else  // end == -1
                    {
                        string lastPart = itemPath.Substring(start, itemPath.Length - start);

                        // Replace the escape sequence with the separator character
                        lastPart = lastPart.Replace(ESCAPEDPATHTEXTSEPARATOR, PATHSEPARATOR);
                        lastPart = lastPart.Replace(ESCAPEDESCAPESEPARATOR, ESCAPESEPARATOR);

                        splittedItemPath.Add(lastPart);
                        start = itemPath.Length;
                    }
                }
            }

            return splittedItemPath;
        }

        /// <summary>
        /// Delegate definition for the "match" methods that check whether the following string matches
        /// the on given Wpf tree view item.
        /// </summary>
        /// <param name="wpfTreeViewItem">the WPFTreeViewItem which we try to match the following string.</param>
        /// <param name="strToMatch">the following string that we match the wpf tree view item's state to.</param>
        /// <returns>true, if the given wpf tree view item matches the following string in the following manner.</returns>
        private delegate bool DelegateMatchItem(WPFTreeViewItem wpfTreeViewItem, string strToMatch);

        /// <summary>
        /// Enumeration for search directions for searching child controls of this WPF Tree View.
        /// </summary>
        private enum SearchDirection
        {
            FORWARD = 0,
            BACKWARD = 1
		}

		#endregion

	}
}
