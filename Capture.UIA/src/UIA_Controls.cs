/*
 * Provides capture-element classes for several UI Automation control kinds: a data grid, a
 * hyperlink, a slider, an image, an edit box, a button, a thumb, and a small scroll-bar pair
 * holder. Each control class follows its base element's lifecycle. CollectInformation adds
 * captured properties once the base call succeeds, PerformControlCommands advertises and runs
 * commands read from the capture configuration, and DoPostCollectFiltering reshapes the child tree
 * by adopting grandchildren. Every step returns a ResultCode integer; any value other than SUCCESS
 * stops further work, and SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS reports that a command was
 * consumed. The grid defers its commands until after filtering, because its row, column and header
 * lookups search the filtered child tree and the row indexes assigned there.
 */
#pragma warning disable 1587

#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using Capture;
using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

using ProviderOptions = Interop.UIAutomationClient.ProviderOptions;
using StructureChangeType = Interop.UIAutomationClient.StructureChangeType;
using tagPOINT = Interop.UIAutomationClient.tagPOINT;

#endregion Using Directives

namespace Capture.UIA
{
    /// <summary>
    /// Records column header names and the runtime id of the single selected cell while collecting.
    /// After filtering, it numbers its rows, reports the current row and column, and resolves its
    /// navigation commands against the filtered tree.
    /// </summary>
    internal class UIADataGrid : UIAElement
    {
        /// <summary>
        /// Keyed by position in the cached column-header array. Filled in CollectInformation and
        /// read through GetColumnHeaderText.
        /// </summary>
        private Dictionary<int, string> columnHeaderTexts = new Dictionary<int, string>();
        /// <summary>
        /// Set only when the grid has exactly one selected item and that item has exactly one
        /// selected cell. While it stays null, DoPostCollectFiltering skips the current-cell search
        /// and reports -1 for Current Row and Current Column.
        /// </summary>
        private int[] selectedCellRuntimeId = null;

        public UIADataGrid(UIAElementInfo elementInfo) : base(elementInfo, "Grid")
        {
        }
        /// <summary>
        /// Returns true when the test rectangle does not intersect the grid's client area, and
        /// false when they overlap. Rectangle.IntersectsWith treats touching edges as no overlap.
        /// For a grid at (0,0,100,100), a test rectangle at (100,0,10,10) gives true, while one at
        /// (50,50,10,10) gives false.
        /// </summary>
        public bool ClipsRectangleEntirely(Rectangle testRectangle)
        {
            bool returnValue = true;
            // get relative coordinates
            Rectangle parentRelativeCoordinates = ScreenRelativeRectangle;
            // The captured client rectangle replaces the screen rectangle when present; the cast
            // expects that property to hold a Rectangle.
            CapturedProperty srcrProperty = GetProperty("Screen Relative Client Rectangle");
            if (srcrProperty != null)
            {
                parentRelativeCoordinates = (Rectangle)srcrProperty.PropertyValue;
            }
            // If either rectangle has a zero or negative width or height, the test is skipped and
            // the result stays true.
            if ((parentRelativeCoordinates.Width > 0) &&
                (parentRelativeCoordinates.Height > 0) &&
                (testRectangle.Width > 0) &&
                (testRectangle.Height > 0))
            {
                returnValue = !parentRelativeCoordinates.IntersectsWith(testRectangle);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns an empty string for an index with no recorded header, for example one beyond the
        /// header count or one whose header element was null.
        /// </summary>
        public string GetColumnHeaderText(Int32 columnIndex)
        {
            string headerText = string.Empty;

            if (this.columnHeaderTexts.ContainsKey(columnIndex))
            {
                headerText = this.columnHeaderTexts[columnIndex];
            }

            return headerText;
        }

        public override string GetSubType()
        {
            return "UIA Grid";
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnValue = base.CollectInformation(captureConfigHandle);

            if (returnValue == ResultCode.SUCCESS)
            {
                bool dataRequiresVisibility = true;

                // Grid Text
                string text = string.Empty;

                bool isNestedGrid = false;

                // Header names come from the table pattern's cached column headers. Each name is
                // stored under its array position, so a null element leaves a gap in the keys.
                IUIAutomationTablePattern tablePattern = this.GetTablePattern(true);
                if (tablePattern != null)
                {
                    IUIAutomationElementArray columnHeaders = tablePattern.GetCachedColumnHeaders();
                    if (columnHeaders != null)
                    {
                        for (int headerIndex = 0; headerIndex < columnHeaders.Length; headerIndex++)
                        {
                            IUIAutomationElement headerElement = columnHeaders.GetElement(headerIndex);
                            if (headerElement != null)
                            {
                                string headerText = null;
                                // If the cached name cannot be read, the live name is queried
                                // instead. A null name is stored as an empty string, so
                                // GetColumnHeaderText never hands back null from the map.
                                try
                                {
                                    headerText = headerElement.CachedName;
                                }
                                catch (ArgumentException /*ex*/)
                                {
                                    // This can happen with elements who are "gone"
                                    headerText = headerElement.CurrentName;
                                }
                                if (headerText == null)
                                {
                                    headerText = string.Empty;
                                }

                                this.columnHeaderTexts[headerIndex] = headerText;
                            }
                        }
                    }
                }

                IUIAutomationSelectionPattern selectionPattern = this.GetSelectionPattern(true);
                if (selectionPattern != null)
                {
                    IUIAutomationElementArray selectionList = selectionPattern.GetCachedSelection();
                    // Only a single selected item is followed; zero or several selections leave
                    // Text empty and the runtime id null.
                    if ((selectionList != null) && (selectionList.Length == 1))
                    {
                        IUIAutomationElement selectionItem = selectionList.GetElement(0);

                        // get the selection on this selection item
                        IUIAutomationSelectionPattern selectionItemPattern = GetSelectionPattern(selectionItem, true);
                        if (selectionItemPattern != null)
                        {
                            IUIAutomationElementArray cellSelectionList = null;
                            try
                            {
                                cellSelectionList = selectionItemPattern.GetCachedSelection();
                            }
                            catch (ArgumentException /*ex*/)
                            {
                                // This can happen with elements who are "gone"
                                cellSelectionList = selectionItemPattern.GetCurrentSelection();
                            }

                            if ((cellSelectionList != null) && (cellSelectionList.Length == 1))
                            {
                                IUIAutomationElement selectionCell = cellSelectionList.GetElement(0);
                                if (selectionCell != null)
                                {
                                    // Kept so that DoPostCollectFiltering can match this cell
                                    // against the captured cell elements and read its row and
                                    // column indexes.
                                    this.selectedCellRuntimeId = UIAElementInfo.TryGetRuntimeId(selectionCell);

                                    try
                                    {
                                        text = selectionCell.CachedName;
                                    }
                                    catch (ArgumentException /*ex*/)
                                    {
                                        // This can happen with elements who are "gone"
                                        text = selectionCell.CurrentName;
                                    }
                                    if (text == null)
                                    {
                                        text = string.Empty;
                                    }
                                }
                            }
                        }
                    }
                }

                CaptureScrollBarsByScrollPatternAndUpdate();

                // Is Nested Grid is reported as false and Data Requires Visiblity as true in every
                // case, because neither local is changed after it is initialised.
                AddProperty("Is Nested Grid", true, isNestedGrid);
                AddProperty("Text", false, text);

                AddProperty("Data Requires Visiblity", true, dataRequiresVisibility);
            }
            return returnValue;
        }
        /// <summary>
        /// Only advertises the seven grid commands; they are executed later by
        /// PerformDelayedControlCommands from DoPostCollectFiltering, once rows and cells are in
        /// place.
        /// </summary>
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int returnValue = base.PerformControlCommands(captureConfigHandle);
            if (returnValue == ResultCode.SUCCESS)
            {
                AddSupportedControlCommand("RowIndex");
                AddSupportedControlCommand("ColumnIndex");
                AddSupportedControlCommand("DeselectAll");
                AddSupportedControlCommand("Find");
                AddSupportedControlCommand("GridIndex");
                AddSupportedControlCommand("Header");
                AddSupportedControlCommand("ScrollIntoView");
            }
            return returnValue;
        }

        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int returnValue = base.DoPostCollectFiltering(captureConfigHandle);

            if (returnValue == ResultCode.SUCCESS)
            {
                // Flattens presenter, scroll-viewer and panel containers, and then header
                // containers, so that rows become direct children of the grid. This has to happen
                // first: the row scan below looks only at direct childControls, so rows still
                // nested inside a container would not be counted or indexed.
                AdoptGrandChildrenOfAllChildrenByAutomationId("RowsPresenter");
                AdoptGrandChildrenOfAllChildrenByAutomationId("PART_ItemsScrollViewer");

                AdoptGrandChildrenOfAllChildrenByAutomationId("PART_GridViewVirtualizingPanel");

                AdoptGrandChildrenOfAllChildrenByType(typeof(UIAHeader));

                // Only children implementing IGridRow count as rows; adopted header items and
                // other children are excluded from Number of Rows.
                List<IGridRow> gridRows = new List<IGridRow>();
                foreach (CaptureElement captureElement in this.childControls)
                {
                    IGridRow gridRow = captureElement as IGridRow;
                    if (gridRow != null)
                    {
                        gridRows.Add(gridRow);
                    }
                }

                int numberOfRows = gridRows.Count;
                int currentRowIndex = -1;
                int currentColumnIndex = -1;
                bool currentRowColumnIndexesSet = false;
                int numberOfColumns = 0;
                bool numberOfColumnsSet = false;
                int rowIndex = 0;

                foreach (IGridRow gridRow in gridRows)
                {
                    // The first row holding a cell whose runtime id matches the saved one sets
                    // both indexes, and the flag stops the search in later rows. The reported
                    // values come from that cell's own Row Index and Column Index properties, not
                    // from the loop position. If a property is missing, its value stays -1.
                    List<UIAElement> cells = new List<UIAElement>(gridRow.Cells);
                    if ((this.selectedCellRuntimeId != null) &&
                        (!currentRowColumnIndexesSet))
                    {
                        foreach (UIAElement cell in cells)
                        {
                            if (cell is IRequestableGridItem)
                            {
                                int[] cellRuntimeId = cell.ElementInfo.RuntimeId;
                                if (UIAElement.EqualRuntimeIds(this.selectedCellRuntimeId, cellRuntimeId))
                                {
                                    currentRowColumnIndexesSet = true;
                                    CapturedProperty rowIndexProperty = cell.GetProperty("Row Index");
                                    CapturedProperty columnIndexProperty = cell.GetProperty("Column Index");
                                    if (rowIndexProperty != null)
                                    {
                                        currentRowIndex = rowIndexProperty.GetPropertyValueAsInt32();
                                    }
                                    if (columnIndexProperty != null)
                                    {
                                        currentColumnIndex = columnIndexProperty.GetPropertyValueAsInt32();
                                    }
                                }
                            }
                        }
                    }
                    // The column count is taken from the first row only. With rows of 5 and 4
                    // cells the result is 5, and an empty grid reports 0 rows and 0 columns.
                    if (!numberOfColumnsSet)
                    {
                        numberOfColumns = cells.Count;
                        numberOfColumnsSet = true;
                    }
                    // Each row gets its zero-based position before capturing the properties it
                    // takes from this grid. ResolveRow later matches an int command against this
                    // Index.
                    gridRow.Index = rowIndex;
                    gridRow.CaptureGridHostedProperties(this);
                    rowIndex++;
                }
                AddProperty("Current Row", false, currentRowIndex);
                AddProperty("Current Column", false, currentColumnIndex);

                AddProperty("Number of Columns", false, numberOfColumns);
                AddProperty("Number of Rows", false, numberOfRows);

                // Apply Top Most Grid to all of the descendants that are IRequestableGridItem
                string topmostGridControlId = this.ControlID;
                UIAElementActionFn updateTopMostGridControlIdFn = delegate(UIAElement uiaElement, UIAElement parentUIAElement)
                    {
                        if (uiaElement is IRequestableGridItem)
                        {
                            // Removing before adding replaces a value already written by another
                            // grid, so each item ends up with the id of whichever grid ran this
                            // step last.
                            uiaElement.RemoveProperty(@"Top Most Grid");
                            uiaElement.AddProperty(@"Top Most Grid", true, topmostGridControlId);
                        }
                    };
                // The criteria both applies the action and descends only through
                // IRequestableGridItem elements. Any other element stops the descent beneath it,
                // so items nested under a non-item are not updated.
                UIAElement.ShouldApplyFn criteriaFn = UIADataGrid.IsRequestableGridItemForTopLevelGridObscureTest;
                this.ApplyToAllDescendantsByCriteria(updateTopMostGridControlIdFn, criteriaFn, -1);

                // Commands run here, after row indexes and cell properties exist, because every
                // resolver searches by those properties.
                returnValue = PerformDelayedControlCommands(captureConfigHandle);
            }

            return returnValue;
        }

        /// <summary>
        /// Runs the configured commands in order as chains. GridIndex, RowIndex, ColumnIndex and
        /// Header move a context element down from the grid; Find and NoOp end a chain and reset
        /// the context to the grid; DeselectAll and ScrollIntoView end the whole loop. For example,
        /// RowIndex 3, ColumnIndex "Name", Find "id1" goes from the grid to the row with Index 3,
        /// then to its cell whose Column Header Text is "Name", marks that cell with Find Result
        /// ["id1"], and returns to the grid.
        /// </summary>
        private int PerformDelayedControlCommands(IntPtr captureConfigHandle)
        {
            // Calls the base implementation rather than this class's override; its result decides
            // whether any command is run.
            int returnValue = base.PerformControlCommands(captureConfigHandle);
            if (returnValue == ResultCode.SUCCESS)
            {
                // Holds every element reached since the last reset, starting with the grid, so
                // that ScrollIntoView can expand them all before scrolling.
                List<UIAElement> requestableParents = new List<UIAElement>();
                requestableParents.Add(this);

                ArrayList rawControlCommands = CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                UIAElement membeContextElement = this; // The memeber context element is updated by successful member operations so that an operation can build off of then last
                foreach (ControlCommandInfo controlCommandInfo in rawControlCommands)
                {
                    bool performArchetypeReset = false;
                    bool performFinalFunctionReset = false;
                    string commandName = controlCommandInfo.Name;
                    object commandValue = controlCommandInfo.Value;
                    if (commandName == "GridIndex")
                    {
                        // A failed lookup sets the context to null. The later resolvers also
                        // return null for a null context, and Find and ScrollIntoView then skip
                        // their action.
                        membeContextElement = ResolveGrid(membeContextElement, commandValue);
                        requestableParents.Add(membeContextElement);
                    }
                    else if (commandName == "RowIndex")
                    {
                        membeContextElement = ResolveRow(membeContextElement, commandValue);
                        requestableParents.Add(membeContextElement);
                    }
                    else if (commandName == "ColumnIndex")
                    {
                        membeContextElement = ResolveColumnHeaderOrCell(membeContextElement, commandValue);
                        requestableParents.Add(membeContextElement);
                    }
                    else if (commandName == "Header")
                    {
                        // The context changes only when ResolveHeader returns a different element.
                        // A row with no left header item makes it null, while a header, a grid, a
                        // cell or a null context is left as it is.
                        UIAElement header = ResolveHeader(membeContextElement);
                        if (!object.ReferenceEquals(header, membeContextElement))
                        {
                            membeContextElement = header;
                            requestableParents.Add(membeContextElement);
                        }
                    }
                    else if (commandName == "DeselectAll")
                    {
                        // The deselect result is overwritten by the rewrite of this command to
                        // NoOp carrying "DeselectAll". The final reset below then returns either
                        // that rewrite's failure or SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS.
                        returnValue = PerformDeselectAllControlCommand();
                        returnValue = CaptureConfiguration.UpdateControlCommand(captureConfigHandle, controlCommandInfo, "NoOp", "DeselectAll", "STRING");
                        performFinalFunctionReset = true;
                    }
                    else if (commandName == "ScrollIntoView")
                    {
                        // Recall SelectChildren ScrollIntoView causes the selection of the element too.
                        // Also ensure all parents are expanded (Example: for a Treelist)
                        if (membeContextElement != null)
                        {
                            // Every element on the path except the target is expanded, beginning
                            // with the grid itself, before the target is scrolled into view.
                            foreach (UIAElement requestableParent in requestableParents)
                            {
                                if (!object.ReferenceEquals(requestableParent, membeContextElement))
                                {
                                    requestableParent.ExpandIfPossible();
                                }
                            }
                            // ScrollIntoView
                            membeContextElement.ScrollSelfIntoView();
                        }
                        // The loop ends after the rename; the renamed Find is not run in this
                        // pass.
                        performFinalFunctionReset = true;
                        // Convert to a find because the find includes a check to see if it is invisiable and fails if it is
                        returnValue = CaptureConfiguration.SetControlCommandName(captureConfigHandle, controlCommandInfo, "Find");
                    }
                    else if (commandName == "Find")
                    {
                        if (membeContextElement != null)
                        {
                            // A null value skips the marking, but the chain still resets to the
                            // grid.
                            string searchId = (string)controlCommandInfo.Value;
                            if (searchId != null)
                            {
                                UIADataGrid.MarkGridItemAsRequested(membeContextElement, searchId);
                            }
                        }
                        // Resetting after Find lets a single command list hold several independent
                        // chains, each starting again from the grid.
                        performArchetypeReset = true;
                    }
                    else if (commandName == "NoOp")
                    {
                        performArchetypeReset = true;
                    }
                    // Deal with how to move to top of next heading
                    if (performFinalFunctionReset)
                    {
                        // DeselectAll and ScrollIntoView end the loop in both branches: a failure
                        // is returned unchanged, and a success becomes
                        // SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS.
                        if (returnValue != ResultCode.SUCCESS)
                        {
                            break;
                        }
                        else
                        {
                            returnValue = ResultCode.SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
                            break;
                        }
                    }
                    // Any other non-success result stops the loop. Unknown command names change
                    // nothing and fall through to the next command.
                    if (returnValue != ResultCode.SUCCESS)
                    {
                        break;
                    }
                    if (performArchetypeReset)
                    {
                        requestableParents.Clear();
                        membeContextElement = this;
                        requestableParents.Add(this);
                        performArchetypeReset = false;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Looks up a nested grid only from a row context with an int value. It returns the first
        /// child whose archetype is Grid and whose Grid Index equals the value; from the grid
        /// itself, or with a string value, it returns null.
        /// </summary>
        private UIAElement ResolveGrid(UIAElement currentGridElement, object commandValue)
        {
            UIAElement searchGrid = null;
            if ((currentGridElement != null) && (currentGridElement is IGridRow) && (commandValue is int))
            {
                int index = (int)commandValue;
                Predicate<UIAElement> criteriaFn =
                    delegate(UIAElement childUIAElement)
                    {
                        bool returnValue = false;
                        if (childUIAElement.GetArchetype() == "Grid")
                        {
                            CapturedProperty gridIndexProperty = childUIAElement.GetProperty("Grid Index");
                            if ((gridIndexProperty != null) &&
                                (index == gridIndexProperty.GetPropertyValueAsInt32()))
                            {
                                returnValue = true;
                            }
                        }

                        return returnValue;
                    };

                searchGrid = currentGridElement.FindFirstChild(criteriaFn);
            }

            return searchGrid;
        }

        /// <summary>
        /// An int value matches the "Index" given to a GridRow child. A string value searches only
        /// children whose archetype is GridRow, comparing the text of their left header item.
        /// </summary>
        private UIAElement ResolveRow(UIAElement currentGridElement, object commandValue)
        {
            // A null context, or a value that is neither an int nor a string (for example a
            // double), returns null.
            UIAElement searchRow = null;
            if (currentGridElement != null)
            {
                if (commandValue is int)
                {
                    int searchIndex = (int)commandValue;
                    Predicate<UIAElement> criteriaFn =
                        delegate(UIAElement childUIAElement)
                        {
                            bool returnValue = false;
                            if (childUIAElement.GetArchetype() == "GridRow")
                            {
                                CapturedProperty indexProperty = childUIAElement.GetProperty("Index");
                                if (indexProperty != null)
                                {
                                    returnValue = (searchIndex == indexProperty.GetPropertyValueAsInt32());
                                }
                            }

                            return returnValue;
                        };

                    searchRow = currentGridElement.FindFirstChild(criteriaFn);
                }
                else if ((commandValue is string) && (commandValue != null))
                {
                    // The string path first lists the GridRow children, then compares each row's
                    // first left header item text using exact, case-sensitive string equality.
                    // "Row 2" does not match "row 2".
                    string searchStr = commandValue.ToString();
                    List<UIAElement> grids = new List<UIAElement>(currentGridElement.FindAllChildren(delegate(UIAElement se) { return (se.GetArchetype() == "GridRow"); }));
                    Predicate<UIAElement> criteriaFn =
                        delegate(UIAElement childRow)
                        {
                            bool returnValue = false;
                            UIAElement headerItem = childRow.FindFirstChild(delegate(UIAElement phi) { return (phi.GetArchetype() == "GridLeftHeaderItem"); });
                            if (headerItem != null)
                            {
                                CapturedProperty textProperty = headerItem.GetProperty("Text");
                                if (textProperty != null)
                                {
                                    returnValue = (searchStr == textProperty.PropertyValue.ToString());
                                }
                            }

                            return returnValue;
                        };

                    searchRow = grids.Find(criteriaFn);
                }
            }

            return searchRow;
        }

        /// <summary>
        /// From a row, finds the GridCell child whose Column Index equals an int value or whose
        /// Column Header Text equals a string value. From a grid, it searches descendants for a
        /// column UIAHeaderItem by Column Index or Text. Any other context, such as a cell, returns
        /// null.
        /// </summary>
        private UIAElement ResolveColumnHeaderOrCell(UIAElement currentGridElement, object commandValue)
        {
            UIAElement columnHeaderOrCell = null;
            if (currentGridElement != null)
            {
                if (currentGridElement.GetArchetype() == "GridRow")
                {
                    // Search children of GridRow for GridCell
                    if (commandValue is int)
                    {
                        int columnIndex = (int)commandValue;
                        Predicate<UIAElement> criteriaFn =
                            delegate(UIAElement childUIAElement)
                            {
                                bool returnValue = false;
                                if (childUIAElement.GetArchetype() == "GridCell")
                                {
                                    CapturedProperty indexProperty = childUIAElement.GetProperty("Column Index");
                                    if (indexProperty != null)
                                    {
                                        returnValue = (columnIndex == indexProperty.GetPropertyValueAsInt32());
                                    }
                                }

                                return returnValue;
                            };

                        columnHeaderOrCell = currentGridElement.FindFirstChild(criteriaFn);
                    }
                    else if ((commandValue is string) && (commandValue != null))
                    {
                        string searchStr = commandValue.ToString();
                        Predicate<UIAElement> criteriaFn =
                            delegate(UIAElement childUIAElement)
                            {
                                bool returnValue = false;
                                if (childUIAElement.GetArchetype() == "GridCell")
                                {
                                    CapturedProperty headerTextProperty = childUIAElement.GetProperty("Column Header Text");
                                    if (headerTextProperty != null)
                                    {
                                        returnValue = (searchStr == headerTextProperty.PropertyValue.ToString());
                                    }
                                }

                                return returnValue;
                            };

                        columnHeaderOrCell = currentGridElement.FindFirstChild(criteriaFn);
                    }
                }
                else if (currentGridElement.GetArchetype() == "Grid")
                {
                    // Search descendants of Grid for column header items
                    Predicate<UIAElement> criteriaFn =
                        delegate(UIAElement uiaElement)
                        {
                            bool returnValue = false;

                            if (columnHeaderOrCell == null)
                            {
                                UIAHeaderItem headerItem = uiaElement as UIAHeaderItem;
                                if ((headerItem != null) &&
                                    headerItem.IsColumnHeader)
                                {
                                    if (commandValue is int)
                                    {
                                        int columnIndex = (int)commandValue;
                                        CapturedProperty indexProperty = headerItem.GetProperty("Column Index");
                                        if (indexProperty != null)
                                        {
                                            returnValue = (columnIndex == indexProperty.GetPropertyValueAsInt32());
                                        }
                                    }
                                    else if ((commandValue is string) && (commandValue != null))
                                    {
                                        string searchStr = commandValue.ToString();
                                        CapturedProperty headerTextProperty = headerItem.GetProperty("Text");
                                        if (headerTextProperty != null)
                                        {
                                            returnValue = (searchStr == headerTextProperty.PropertyValue.ToString());
                                        }
                                    }

                                    if (returnValue)
                                    {
                                        columnHeaderOrCell = headerItem;
                                    }
                                }
                            }
                            return returnValue;
                        };

                    // This walks currentGridElement's descendants. The match is
                    // taken from the captured variable rather than from the call.
                    currentGridElement.ApplyToAllDescendantsByCriteria(null, criteriaFn, 2); // GridCell->GridRow->Grid; 2 maximum descendant searching
                }
            }

            return columnHeaderOrCell;
        }

        /// <summary>
        /// Null and header items come back unchanged. A row gives its first GridLeftHeaderItem
        /// child, or null if it has none, and any other archetype, such as Grid or GridCell, is
        /// returned as given.
        /// </summary>
        private UIAElement ResolveHeader(UIAElement currentGridElement)
        {
            UIAElement header = currentGridElement;
            if ((currentGridElement == null) || (currentGridElement.GetArchetype() == "GridHeaderItem"))
            {
                // do nothing (if given the header, just return the header
            }
            else if (currentGridElement.GetArchetype() == "GridLeftHeaderItem")
            {
                // do nothing (if given the header, just return the header
            }
            else if (currentGridElement.GetArchetype() == "GridRow")
            {
                header = currentGridElement.FindFirstChild(delegate(UIAElement se) { return (se.GetArchetype() == "GridLeftHeaderItem"); });
            }
            return header;
        }

        /// <summary>
        /// Removes each cached selected item from the selection through its selection-item pattern.
        /// Every exception is swallowed, and the finally block sets
        /// SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS whatever happened.
        /// </summary>
        private int PerformDeselectAllControlCommand()
        {
            int returnValue = ResultCode.SUCCESS;

            try
            {
                IUIAutomationSelectionPattern selectionPattern = this.GetSelectionPattern(true);
                if (selectionPattern != null)
                {
                    IUIAutomationElementArray selectionList = selectionPattern.GetCachedSelection();
                    if (selectionList != null)
                    {
                        // The try wraps the whole loop, so an exception on one item leaves the
                        // remaining items selected.
                        for (int index = 0; index < selectionList.Length; index++)
                        {
                            IUIAutomationElement selectionElement = selectionList.GetElement(index);
                            if (selectionElement != null)
                            {
                                IUIAutomationSelectionItemPattern selectionPatternItem = UIAElement.GetSelectionItemPattern(selectionElement, false);
                                if (selectionPatternItem != null)
                                {
                                    selectionPatternItem.RemoveFromSelection();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception /*ex*/)
            {
                // Ignore failures because of removal of item or unsupported
            }
            finally
            {
                returnValue = ResultCode.SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
            }
            return returnValue;
        }

        /// <summary>
        /// Appends searchId to the item's existing Find Result list, converting the earlier entries
        /// to strings, and sets Requested to true. Both properties are removed and added again so
        /// that each holds a single entry. ["a"] plus "b" gives ["a","b"], and duplicates are kept,
        /// so "a" again gives ["a","b","a"]. An existing value that is not an IList is dropped.
        /// </summary>
        public static void MarkGridItemAsRequested(UIAElement gridItem, string searchId)
        {
            List<string> currentFoundIDs = new List<string>();

            CapturedProperty findResultProperty = gridItem.GetProperty("Find Result");
            if (findResultProperty != null)
            {
                IList currentFoundIDList = findResultProperty.PropertyValue as IList;
                if (currentFoundIDList != null)
                {
                    foreach (object current in currentFoundIDList)
                    {
                        currentFoundIDs.Add(current.ToString());
                    }
                }
            }
            currentFoundIDs.Add(searchId);
            gridItem.RemoveProperty("Requested");
            gridItem.RemoveProperty("Find Result");
            gridItem.AddProperty("Requested", true, true);
            gridItem.AddProperty("Find Result", true, currentFoundIDs);
        }

        /// <summary>
        /// Applies to, and descends into, only IRequestableGridItem elements; descent is switched
        /// off first, so every other element ends its branch.
        /// </summary>
        private static bool IsRequestableGridItemForTopLevelGridObscureTest(UIAElement uiaElement, ref bool continueChildDescent)
        {
            bool applyFn = false;
            continueChildDescent = false;
            if (uiaElement is IRequestableGridItem)
            {
                applyFn = true;
                continueChildDescent = true;
            }
            return applyFn;
        }
    }

    /// <summary>
    /// Reports Visited as false in every case; the value is a constant, not read from the element.
    /// </summary>
    internal class UIAHyperlink : UIAButtonBase
    {
        public UIAHyperlink(UIAElementInfo elementInfo) : base(elementInfo, "Link")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnValue = base.CollectInformation(captureConfigHandle);

            if (returnValue == ResultCode.SUCCESS)
            {
                bool visited = false;
                AddProperty("Visited", false, visited);
            }
            return returnValue;
        }
    }

    /// <summary>
    /// Adds the slider's orientation and runs its SetValue command through the range value pattern,
    /// then adopts grandchildren held by repeat-button and thumb children.
    /// </summary>
    internal class UIASlider : UIARangeBase
    {
        public UIASlider(UIAElementInfo elementInfo) : base(elementInfo, "Slider", true)
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnValue = base.CollectInformation(captureConfigHandle);

            if (returnValue == ResultCode.SUCCESS)
            {
                // Orientation
                // Horizontal, Vertical
                string orientation = "Horizontal";
                // Any orientation other than vertical, including none, is reported as Horizontal.
                OrientationType ot = this.ElementInfo.Orientation;
                if (ot == OrientationType.OrientationType_Vertical)
                    orientation = "Vertical";
                AddProperty("Orientation", false, orientation);
            }
            return returnValue;
        }

        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int returnValue = base.PerformControlCommands(captureConfigHandle);
            if (returnValue == ResultCode.SUCCESS)
            {
                AddSupportedControlCommand("SetValue");

                // Commands are handled in order, and the loop stops at the first result other than
                // SUCCESS. A successful SetValue also returns a different code, so at most one
                // SetValue runs per call.
                ArrayList controlCommands = CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                if (controlCommands.Count > 0)
                {
                    foreach (ControlCommandInfo command in controlCommands)
                    {
                        if (command.Name == "SetValue")
                        {
                            // A null command value gives an empty string here, which the parse
                            // rejects as a missing value.
                            string commandValueStr = Convert.ToString(command.Value);
                            double commandValue = -1;
                            try
                            {
                                // double.Parse uses the current culture, so "2.5" parses as 2.5
                                // only where the period is the decimal separator. Null, format and
                                // overflow failures all map to ERROR_MISSING_VALUE_COMMAND, and
                                // the -1 default is never used on those paths.
                                commandValue = double.Parse(commandValueStr.ToString());
                            }
                            catch (ArgumentNullException /*ex*/)
                            {
                                returnValue = ResultCode.ERROR_MISSING_VALUE_COMMAND;
                            }
                            catch (FormatException /*ex*/)
                            {
                                returnValue = ResultCode.ERROR_MISSING_VALUE_COMMAND;
                            }
                            catch (OverflowException /*ex*/)
                            {
                                returnValue = ResultCode.ERROR_MISSING_VALUE_COMMAND;
                            }

                            if (returnValue == ResultCode.SUCCESS)
                            {
                                IUIAutomationRangeValuePattern valuePattern = this.GetRangeValuePattern(false);
                                if (valuePattern != null)
                                {
                                    try
                                    {
                                        // On success, the command is rewritten to NoOp carrying
                                        // "SetValue". ArgumentOutOfRangeException maps to
                                        // ERROR_SETVALUE_OUT_OF_RANGE, and any other exception
                                        // maps to ERROR_SETVALUE_FAILED.
                                        valuePattern.SetValue(commandValue);
                                        CaptureConfiguration.UpdateControlCommand(captureConfigHandle, command, "NoOp", "SetValue", "STRING");
                                        returnValue = ResultCode.SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
                                    }
                                    catch (ArgumentOutOfRangeException /*ex*/)
                                    {
                                        returnValue = ResultCode.ERROR_SETVALUE_OUT_OF_RANGE;
                                    }
                                    catch (Exception /*ex*/)
                                    {
                                        // Handle all expected and unexpected with general error
                                        returnValue = ResultCode.ERROR_SETVALUE_FAILED;
                                    }
                                }
                                else
                                {
                                    returnValue = ResultCode.ERROR_SETVALUE_FAILED;
                                }
                            }
                        }
                        if (returnValue != ResultCode.SUCCESS)
                        {
                            break;
                        }
                    }
                }
            }

            return returnValue;
        }

        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int returnValue = base.DoPostCollectFiltering(captureConfigHandle);
            if (returnValue == ResultCode.SUCCESS)
            {
                // If if Slider contains Repeat Buttons and Thumb elements adopt the grand children
                // of all the children into itself
                //
                // Archetypes: RepeatButton, Thumb
                AdoptGrandChildrenOfAllChildrenByType(typeof(UIARepeatButton), typeof(UIAThumb));
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Adds nothing to the base element beyond passing the "Image" name to the base constructor.
    /// </summary>
    internal class UIAImage : UIAElement
    {
        public UIAImage(UIAElementInfo elementInfo) : base(elementInfo, "Image")
        {
        }
    }

    /// <summary>
    /// Captures the value text and read-only flag once, in the constructor, from the cached value
    /// pattern. If there is no pattern, the text stays empty and the control counts as editable.
    /// </summary>
    internal class UIAEdit : UIAElement
    {
        /// <summary>
        /// The edit counts as multi-line only when its screen height is strictly greater than this
        /// value: 46 pixels gives false, 47 gives true.
        /// </summary>
        private const int MINMULTILINEEDITHEIGHT = 46;  // Pixels
    
        private readonly bool readOnly = false;
        private readonly string text = string.Empty;

        public UIAEdit(UIAElementInfo elementInfo) : base(elementInfo, "EditBox")
        {
            IUIAutomationValuePattern valuePattern = this.GetValuePattern(true);
            if (valuePattern != null)
            {
                // The cached flag is an integer, and any non-zero value means read-only.
                readOnly = valuePattern.CachedIsReadOnly != 0;
                text = valuePattern.CachedValue;
            }
        }

        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int returnValue = base.PerformControlCommands(captureConfigHandle);

            // regular edit supports set text if it supports a valid text pattern
            if (returnValue == ResultCode.SUCCESS)
            {
                // simple version... if we support a value pattern, which we did by virtue of the control type
                // ... and we're not read-only, we support we set text
                IUIAutomationValuePattern valuePattern = this.GetValuePattern(true);
                // SetText is advertised only for a present value pattern and a control that is not
                // read-only. The execution below checks only for a live pattern.
                if ((valuePattern != null) && (!readOnly))
                {
                    AddSupportedControlCommand("SetText");
                }

                ArrayList controlCommands = CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                foreach (ControlCommandInfo command in controlCommands)
                {
                    if (command.Name == "SetText")
                    {
                        // A missing pattern gives ERROR_SET_TEXT_FAILED and a null value gives
                        // ERROR_SET_TEXT_MISSING_VALUE. InvalidOperationException and COMException
                        // map to ERROR_SET_TEXT_FAILED, and any other exception is not caught
                        // here.
                        valuePattern = this.GetValuePattern(false);
                        if (valuePattern != null)
                        {
                            if (command.Value != null)
                            {
                                try
                                {
                                    string setValueCommandValue = command.Value.ToString();
                                    valuePattern.SetValue(setValueCommandValue);
                                    CaptureConfiguration.UpdateControlCommand(captureConfigHandle, command, "NoOp", command.Name, "STRING");
                                    returnValue = ResultCode.SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
                                }
                                catch (InvalidOperationException /*ex*/)
                                {
                                    returnValue = ResultCode.ERROR_SET_TEXT_FAILED;
                                }
                                catch (System.Runtime.InteropServices.COMException /*ex*/)
                                {
                                    returnValue = ResultCode.ERROR_SET_TEXT_FAILED;
                                }
                            }
                            else
                            {
                                returnValue = ResultCode.ERROR_SET_TEXT_MISSING_VALUE;
                            }
                        }
                        else
                        {
                            returnValue = ResultCode.ERROR_SET_TEXT_FAILED;
                        }
                    }
                    // The loop stops after the first command that either succeeded in setting text
                    // or failed.
                    if (returnValue != ResultCode.SUCCESS)
                    {
                        break;
                    }
                }
            }

            return returnValue;
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnValue = base.CollectInformation(captureConfigHandle);

            if (returnValue == ResultCode.SUCCESS)
            {
                bool multipleLines = false;

                bool isPassword = this.ElementInfo.IsPassword;

                // Multiple Lines
                multipleLines = (this.ScreenRelativeRectangle.Height > MINMULTILINEEDITHEIGHT);
                

                // The text reported is the snapshot taken in the constructor, not a fresh read of
                // the control.
                AddProperty("Text", false, text);
                AddProperty("Multiple Lines", false, multipleLines);
                AddProperty("Read Only", false, readOnly);
                AddProperty("Password", false, isPassword);

                // Editboxes do not report range values n UIA4
                AddProperty("Editbox Range Unsupported", true, true);
            }

            return returnValue;
        }

        /// <summary>
        /// Reports that edit boxes do not support the Focus command, whatever the element.
        /// </summary>
        protected override bool IsFocusControlCommandSupported()
        {
            return false;
        }

        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int returnValue = base.DoPostCollectFiltering(captureConfigHandle);

            if (returnValue == ResultCode.SUCCESS)
            {
                // UIA XAML has extraneous EditBoxes with onlt one child being PushButton
                // Adopt Grand children up one level ... there will always be only one grand child
                if (UIAFrameworkId == @"XAML")
                {
                    // For XAML, EditBox children are flattened first, then PushButton children.
                    // Scroll viewers are flattened for every framework.
                    AdoptGrandChildrenOfAllChildrenByArchetype(new List<string> { "EditBox" });
                    AdoptGrandChildrenOfAllChildrenByArchetype(new List<string> { "PushButton" });
                }


                AdoptGrandChildrenOfAllChildrenByType(typeof(UIAScrollViewer));
            }

            return returnValue;
        }
    }

    internal class UIAButton : UIAButtonBase
    {
        public UIAButton(UIAElementInfo elementInfo) : base(elementInfo, "PushButton")
        {
        }
    }

    /// <summary>
    /// Pairs the vertical and horizontal scroll bar info; both readonly fields are set only in the
    /// constructor and never changed.
    /// </summary>
    internal class ScrollBarPair
    {
        public readonly ScrollBarMixin VScrollBarInfo;
        public readonly ScrollBarMixin HScrollBarInfo;

        public ScrollBarPair(ScrollBarMixin vScrollBarInfo, ScrollBarMixin hScrollBarInfo)
        {
            VScrollBarInfo = vScrollBarInfo;
            HScrollBarInfo = hScrollBarInfo;
        }
    }

    /// <summary>
    /// Reports itself as a GenericControl and turns off auto transmutation once base collection
    /// succeeds.
    /// </summary>
    internal class UIAThumb : UIAElement
    {
        public UIAThumb(UIAElementInfo elementInfo) : base(elementInfo, "GenericControl")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnValue = base.CollectInformation(captureConfigHandle);

            if (returnValue == ResultCode.SUCCESS)
            {
                // Prevent auto transmutation to Scrollbar object
                AddProperty("Enable Auto Transmutation", true, false);

            }
            return returnValue;
        }
    }
}
