/*
 * Captures a data grid row: it gathers the cell children and an optional row header and numbers
 * the cells. CollectInformation publishes placeholder Fixed, Expansion Rectangle and Is Showing
 * values. DoPostCollectFiltering sorts the children and captures each cell with its row and column
 * index. The Index setter keeps the header and cells on the row's index, and
 * CaptureGridHostedProperties recomputes visibility against the hosting grid.
 */
using System;
using System.Collections.Generic;

using Capture.DNET11;

namespace Capture.UIA
{
    #region Helper Classes

    internal class UIADataItem : UIAElement, IRequestableGridItem, IGridRow
    {
        #region Members

        /// <summary>
        /// Stays -1 until a position is assigned through the Index setter.
        /// </summary>
        private int index = -1;
        private UIAHeaderItem rowHeader;
        private List<UIACustom> gridCellChildren = new List<UIACustom>();

        #endregion Members

        #region Initialization

        public UIADataItem(UIAElementInfo elementInfo)
            : base(elementInfo, "GridRow")
        {
        }

        #endregion Initialization

        #region Capture Methods

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int ret = base.CollectInformation(captureConfigHandle);
            if (ret == 0)
            {
                // These will be set on our behalf by the hosting data grid
                bool fixedRow = false;
                System.Drawing.Rectangle expansionRect = System.Drawing.Rectangle.Empty;
                bool isShowing = false;

                // Setting Index through the property, rather than the field, also writes the Index
                // and Row Index properties; the header and cells receive the value only if they
                // are already recorded.
                Index = -1;
                AddProperty("Fixed", false, fixedRow);
                AddProperty("Expansion Rectangle", true, expansionRect);
                AddProperty("Is Showing", true, isShowing);
            }
            return ret;
        }

        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int ret = base.DoPostCollectFiltering(captureConfigHandle);
            if (ret == 0)
            {
                int columnCount = 0;
                // UIACustom children become cells in child order. Only the first UIAHeaderItem
                // child becomes the row header, and later ones are ignored.
                foreach (CaptureElement childElement in this.childControls)
                {
                    UIACustom childCustomElement = childElement as UIACustom;
                    if (childCustomElement != null)
                    {
                        this.gridCellChildren.Add(childCustomElement);
                    }
                    else if (this.rowHeader == null)
                    {
                        UIAHeaderItem childHeaderItem = childElement as UIAHeaderItem;
                        if (childHeaderItem != null)
                        {
                            this.rowHeader = childHeaderItem;
                        }
                    }
                }
                // The column count covers cells only, so a row with a header and three custom
                // children reports 3 columns, captured with column indices 0, 1 and 2.
                columnCount = this.gridCellChildren.Count;

                if (this.rowHeader != null)
                {
                    this.rowHeader.IsColumnHeader = false;
                }

                int gridRowIndex = this.Index;
                int gridColumnIndex = 0;

                foreach (UIACustom gridCell in this.gridCellChildren)
                {
                    // A failing cell stops the remaining cells from being captured, but Number of
                    // Columns is still added with the full count.
                    ret = gridCell.CaptureAsGridCell(this, gridRowIndex, gridColumnIndex);
                    gridColumnIndex++;
                    if (ret != 0)
                    {
                        break;
                    }
                }
                AddProperty("Number of Columns", false, columnCount);
            }
            return ret;
        }

        #endregion Capture Methods

        #region Instance Properties

        public int Index
        {
            get
            {
                return this.index;
            }
            // Gives the row, its header and every recorded cell the same row index, and replaces
            // both the Index and the Row Index property with the new value.
            set
            {
                this.index = value;
                if (this.rowHeader != null)
                {
                    this.rowHeader.Index = value;
                }

                foreach (UIACustom gridCellChild in this.gridCellChildren)
                {
                    gridCellChild.RowIndex = value;
                }

                this.RemoveProperty("Index");
                this.RemoveProperty("Row Index");
                this.AddProperty("Index", false, this.index);
                this.AddProperty("Row Index", false, this.index);
            }
        }

        #endregion Instance Properties

        #region IGridRow

        public IEnumerable<UIAElement> Cells
        {
            get
            {
                // Cells are found among the children by archetype "GridCell", separately from the
                // UIACustom list built during filtering.
                return new List<UIAElement>(FindAllChildren(se => se.GetArchetype() == "GridCell"));
            }
        }

        #endregion IGridRow

        #region IGridRow

        public void CaptureGridHostedProperties(UIADataGrid dataGrid)
        {
            // The row counts as showing unless the grid clips its whole screen rectangle, so a
            // partly visible row is still showing.
            bool isShowing = !dataGrid.ClipsRectangleEntirely(this.ScreenRelativeRectangle);

            foreach (UIACustom uiaGridCell in gridCellChildren)
            {
                uiaGridCell.CaptureGridHostedProperties(dataGrid);
            }

            this.RemoveProperty("Is Showing");
            this.AddProperty("Is Showing", true, isShowing);
        }

        #endregion IGridRow
    }

    #endregion Helper Classes
}
