using System;
using System.Collections.Generic;
using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

namespace Capture.UIA
{
    /// <summary>
    /// This is an implementation class that represents a hosted or custom UI Automation element that is a Custom.
    /// </summary>
    /// <remarks>
    /// This implementation class is accessible via U3E Hosted UI Automation, or a custom Hosted UI Automation Server
    /// a server can provide this implementation class instead of UIAElement. This class is less generic
    /// and implements specific transmutation code.
    /// </remarks>
    internal class UIACustom : UIAElement, IRequestableGridItem
    {
        private bool isGridCell;
        /// <summary>
        /// These are nullable so that a missing grid item pattern can be told apart from a real row
        /// or column 0.
        /// </summary>
        private int? uiaRowIndex;
        private int? uiaColumnIndex;
        /// <summary>
        /// Constructs a UIACustom intialized by supplying an existing <see cref="UIAElementInfo"/> and Subtype.
        /// </summary>
        /// <param name="elementInfo">An initialized <see cref="UIAElementInfo"/> object to base this element
        /// information on. You can also provide a "processed" <see cref="UIAElementInfo"/> that has been
        /// pushed through a "CachRequest" method.</param>
        public UIACustom(UIAElementInfo elementInfo)
            : base(elementInfo, "GenericControl")
        {
            // Read once at construction from the cached pattern. Later changes in the hosted
            // application are not seen.
            IUIAutomationGridItemPattern gridItemPattern = this.GetGridItemPattern(true);
            if (gridItemPattern != null)
            {
                this.uiaRowIndex = gridItemPattern.CachedRow;
                this.uiaColumnIndex = gridItemPattern.CachedColumn;
            }
        }
        /// <summary>
        /// Post processing step; when this element has been captured as a grid cell without a name,
        /// its text is built from the text of its adopted label grandchildren.
        /// </summary>
        /// <returns>0 on success, an error code otherwise.</returns>
        protected override int DoPostProcessing()
        {
            int retVal = base.DoPostProcessing();
            // Label text is merged only for elements already turned into grid cells by
            // CaptureAsGridCell.
            if (retVal == Constants.SUCCESS && this.isGridCell)
            {
                // Labels are adopted even when the element has a name, so the tree shape does not
                // depend on the name.
                IList<UIAElement> labelElements = new List<UIAElement>(this.AdoptGrandChildrenOfAllChildrenByArchetype(new string[] { "Label" }));
                if (String.IsNullOrEmpty(this.UIAName))
                {
                    string text = String.Empty;
                    var sb = new System.Text.StringBuilder();
                    foreach (UIAElement labelElement in labelElements)
                    {
                        CapturedProperty textProperty = labelElement.GetProperty("Text");
                        // Only string-typed text values are joined, with no separator. Labels "12"
                        // and "kB" give "12kB".
                        if (textProperty != null && textProperty.PropertyValueType == CapturedProperty.ValueType.String)
                        {
                            sb.Append((string)textProperty.PropertyValue);
                        }
                    }
                    text = sb.ToString();
                    this.AddProperty("Text", false, text);
                }
            }
            return retVal;
        }
        /// <summary>
        /// Collects DataGrid specific information for a UIAElement strictly for the UIADataGrid 
        /// to call and gain a more detailed picture of the UIAElement as cell content of a UIADataGrid
        /// </summary>
        /// <param name="defaultRowIndex">The default row index 0 for normal cells -2 for header cells</param>
        /// <param name="suggestedColumnIndex">A suggested column as determined by the UIADataItem that is
        /// considering its children and in the order they occur will order them in the order of the columns
        /// - note that though the child might be represented by the UIA 
        /// element in that order it might be using other facilities to arrange its layout contents e.g.
        /// an underlying Canvas or other UI Automation proxy.</param>
        /// <returns>Returns Constants.SUCCESS on success</returns>
        public int CaptureAsGridCell(UIADataItem parentDataItem, int defaultRowIndex, int suggestedColumnIndex)
        {
            int retVal = Constants.SUCCESS;
            string text = this.UIAName;
            bool isSelected = false;
            bool isShowing = false; // We determine this post capture after merging with CaptureGridHostedProperties
            string columnHeaderText = String.Empty;

            IUIAutomationSelectionItemPattern selectionItemPattern = this.GetSelectionItemPattern(true);
            if (selectionItemPattern != null)
            {
                isSelected = selectionItemPattern.CachedIsSelected != 0;
            }

            // A column index reported by UI Automation takes priority over the position suggested
            // by the parent item.
            if (this.uiaColumnIndex != null)
            {
                this.ColumnIndex = uiaColumnIndex.Value;
            }
            else
            {
                this.ColumnIndex = suggestedColumnIndex;
            }

            // Row selection rules: a non-negative default wins; -1 falls back to the UI Automation
            // row if there is one; any other negative value, such as -2 for headers, leaves "Row
            // Index" unset.
            if (defaultRowIndex >= 0)
            {
                this.RowIndex = defaultRowIndex;
            }
            else if (this.uiaRowIndex != null && defaultRowIndex == -1)
            {
                this.RowIndex = uiaRowIndex.Value;
            }

            this.AddProperty("Text", false, text);
            this.AddProperty("Selected", false, isSelected);
            // "Is Showing" and "Column Header Text" start out as placeholders and are replaced in
            // CaptureGridHostedProperties.
            this.AddProperty("Is Showing", true, isShowing);
            this.AddProperty("Column Header Text", false, columnHeaderText);

            // The archetype changes before the subtype is rebuilt so the subtype reflects the
            // GridCell role.
            this.archetype = "GridCell";
            this.RemoveProperty("Subtype");
            this.AddProperty("Subtype", false, this.GetSubType());

            this.isGridCell = true;

            return retVal;
        }

        /// <summary>
        /// Collects DataGrid specific information for a UIAElement strictly for the UIADataGrid 
        /// to call and gain a more detailed picture of the UIAElement as cell content of a UIADataGrid
        /// </summary>
        /// <param name="dataGrid">The parent UIADataGrid</param>
        public void CaptureGridHostedProperties(UIADataGrid dataGrid)
        {
            // UIADataGrid has takes care of clipping and determining UIADataItem
            // visible rows - if a parent Group/GridRow has been clipped we
            // are not showing
            bool isShowing = !dataGrid.ClipsRectangleEntirely(this.ScreenRelativeRectangle);
            // This relies on ColumnIndex having been set by CaptureAsGridCell first; otherwise the
            // getter returns -1.
            string columnHeaderText = dataGrid.GetColumnHeaderText(this.ColumnIndex);

            this.RemoveProperty("Is Showing");
            this.AddProperty("Is Showing", true, isShowing);

            this.RemoveProperty("Column Header Text");
            this.AddProperty("Column Header Text", false, columnHeaderText);
        }

        /// <summary>
        /// Sets the row this columnar element resides in, for Custom only
        /// </summary>
        public int RowIndex
        {
            set
            {
                this.RemoveProperty("Row Index");
                this.AddProperty("Row Index", false, value);
            }
        }
        /// <summary>
        /// Gets or sets the column this columnar element resides in
        /// </summary>
        public int ColumnIndex
        {
            get
            {
                // Returns -1 when no column has been recorded.
                int columnIndex = -1;
                CapturedProperty cp = this.GetProperty("Column Index");
                if (cp != null)
                {
                    columnIndex = cp.GetPropertyValueAsInt32();
                }

                return columnIndex;
            }
            set
            {
                this.RemoveProperty("Column Index");
                this.AddProperty("Column Index", false, value);
            }
        }
    }
}
