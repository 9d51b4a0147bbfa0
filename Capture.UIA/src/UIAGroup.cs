using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Capture.UIA
{
    /// <summary>
    /// This is an implementation class that represents a hosted or custom UI Automation element that is a Group
    /// there are two halves to this the first half is designed as an outter transformation that translates
    /// the attributes and pattern Ids of Group.  The second half is a derived class UIAGroupNestedGrid UIACaptureElement.
    /// 
    /// When written as a hosted UI Automation tree a Group is not actually a GridItem.  But in Edit mode rendering often
    /// we wish to perform dynamic layout and we need to treat this as a GridItem.  For this reason the second half
    /// is shifting the UIAElement attributes to represent that shifted role but the core transmutation uses the Custom 
    /// control type.
    /// 
    /// This class is accessible via U3E Hosted UI Automation, or a custom Hosted UI Automation Server
    /// a server can provide this implementation class instead of UIAElement. This class is less generic
    /// and implements specific transmutation code.
    /// </summary>
    internal class UIAGroup : UIAElement, IRequestableGridItem, IGridRow
    {
        private UIAGroupNestedGrid nestedGrid;
        /// <summary>
        /// Shared across all groups. It matches a direct child by automation id only, with no check
        /// of control type.
        /// </summary>
        private static Predicate<UIAElement> matchingExpanderButton = new Predicate<UIAElement>((se) =>
            {
                return se.AutomationId == "ExpanderButton";
            });
        /// <summary>
        /// -1 means no row position has been assigned by a data grid yet.
        /// </summary>
        private int index = -1;
        /// <summary>
        /// Constructs a UIAGroup intialized by supplying an existing <see cref="UIAElementInfo"/> and Subtype.
        /// </summary>
        /// <param name="elementInfo">An initialized <see cref="UIAElementInfo"/> object to base this element
        /// information on. You can also provide a "processed" <see cref="UIAElementInfo"/> that has been
        /// pushed through a "CachRequest" method.</param>
        public UIAGroup(UIAElementInfo elementInfo)
            : base(elementInfo, "GenericControl")
        {
        }
        /// <summary>
        /// Transmutation derived child class can inherit CollectInformation and override this method to 
        /// add additional controls that might not be accessible via GetFirstChild/GetNextSibling
        /// etc.
        /// </summary>
        /// <param name="captureConfigHandle"></param>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // Group-specific properties are added only on a successful base collection.
            int retVal = base.CollectInformation(captureConfigHandle);

            if (retVal == Constants.SUCCESS)
            {
                // GridItem/GridRow may SwipeOnSelect, but Group will generally SelectOnLeftMouseClick
                // and separately ExpandOnLeftMouseClick of its child button
                this.AddProperty("Enable Auto Transmutation", true, false);
                // The comparison ignores case, so "audio" and "AUDIO" also receive the Audio
                // subtype.
                if (String.Compare(this.UIAName, "Audio", true) == 0)
                {
                    // This produces a subtype of "UIA Audio " followed by the archetype.
                    this.AddProperty("Subtype", false, String.Format("{0}{1} {2}", "UIA ", "Audio", this.GetArchetype()));
                }
            }

            return retVal;
        }
        /// <summary>
        /// After CollectInformation and ProcessParents are called and all elements are included, then 
        /// child controls get their CollectInformation post processing called on them if they have that
        /// method overridden.  Create a custom child element here that will handle the GridItem expansion,
        /// collapse actions
        /// </summary>
        /// <param name="captureConfigHandle"></param>
        /// <returns>Returns Constants.SUCCESS on success.</returns>
        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int retVal = base.DoPostCollectFiltering(captureConfigHandle);
            if (retVal == Constants.SUCCESS)
            {
                // Only a group exposing the grid pattern is reshaped into a row. Any other group
                // is left as a generic control.
                IUIAutomationGridPattern gridPattern = this.GetGridPattern(true);

                if (gridPattern != null)
                {
                    // The archetype must change before the subtype is rebuilt, because GetSubType
                    // is expected to read it. The old subtype is removed first so that only one is
                    // kept.
                    this.archetype = "GridRow";
                    this.RemoveProperty("Subtype");
                    this.AddProperty("Subtype", false, this.GetSubType());

                    bool isFixed = false;

                    Rectangle expansionRect = Rectangle.Empty;
                    // With no expander button the expansion rectangle stays Rectangle.Empty.
                    UIAElement expanderButton = this.FindFirstChild(matchingExpanderButton);
                    if (expanderButton != null)
                    {
                        // VS Dock uses an expander button to deal with the running out
                        // of room problem
                        expansionRect = expanderButton.ScreenRelativeRectangle;
                    }

                    // The group starts out not showing; CaptureGridHostedProperties replaces this
                    // once the owning grid's clipping is known.
                    bool isShowing = false;

                    // Assigning the property records "Index" and "Row Index" as -1 until a grid
                    // renumbers the row.
                    this.Index = -1;
                    int numberOfColumns = 1;
                    this.AddProperty("Fixed", false, isFixed);
                    this.AddProperty("Expansion Rectangle", true, expansionRect);
                    this.AddProperty("Is Showing", true, isShowing);
                    this.AddProperty("Number of Columns", false, numberOfColumns);

                    // The nested grid shares this group's element info. It takes over the current
                    // children, so it must be built after the expander search and before it is
                    // added as the only new child.
                    this.nestedGrid = new UIAGroupNestedGrid(this.ElementInfo);
                    this.nestedGrid.AdoptChildren(this);
                    this.AddChildControl(this.nestedGrid);

                    // The nested grid's collection result becomes this method's result, so a
                    // failure there is reported as a failure of the group.
                    retVal = this.nestedGrid.CollectInformation(captureConfigHandle);
                }
            }

            return retVal;
        }
        /// <summary>
        /// Gets or sets the row index of this UIAGroup as when used as a GridRow
        /// </summary>
        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                // Both "Index" and "Row Index" carry the same value so that either key can address
                // the row.
                this.index = value;
                this.RemoveProperty("Index");
                this.RemoveProperty("Row Index");
                this.AddProperty("Index", false, this.index);
                this.AddProperty("Row Index", false, this.index);
            }
        }
        /// <summary>
        /// Gets the list of cells of this UIAGroup as when used as a GridRow
        /// Since a group is a Row its cells are meaningless - UIAGroup doesn't
        /// currently use its GridPattern because Group generally isn't a grid
        /// unless we are working with it as such.
        /// </summary>
        public IEnumerable<UIAElement> Cells
        {
            get
            {
                // A new empty list is returned on each call, so a group used as a row always
                // reports zero cells.
                return new List<UIAElement>();
            }
        }
        /// <summary>
        /// Collects DataGrid specific information for a UIAElement strictly for the UIADataGrid 
        /// to call and gain a more detailed picture of the UIAElement as cell content of a UIADataGrid
        /// </summary>
        /// <param name="dataGrid">The parent UIADataGrid</param>
        public void CaptureGridHostedProperties(UIADataGrid dataGrid)
        {
            // UIADataItem has a toggling button that enables clipped Group/GridRow to grow its height
            bool isShowing = !dataGrid.ClipsRectangleEntirely(this.ScreenRelativeRectangle);
            // Remove then add replaces the placeholder written during post-collect filtering.
            this.RemoveProperty("Is Showing");
            this.AddProperty("Is Showing", true, isShowing);

            // The nested grid exists only for groups that exposed the grid pattern.
            if (this.nestedGrid != null)
            {
                this.nestedGrid.CaptureGridHostedProperties(dataGrid);
            }
        }

        /// <summary>
        /// This is an implementation class that represents a hosted or custom UI Automation element that 
        /// is a Group treated as a GridRow, Group is the only control type and pattern that can work
        /// reliably as a GridRow - but requires this derived class to function as such.  The UIAGroup
        /// only changes it role for the benefit of Grid behavior.
        /// </summary>
        /// <remarks>
        /// This implementation class is accessible via U3E Hosted UI Automation, or a custom Hosted UI Automation Server
        /// a server can provide this implementation class instead of UIAElement. This class is less generic
        /// and implements specific transmutation code.
        /// </remarks>
        private class UIAGroupNestedGrid : UIAElement, IRequestableGridItem
        {
            private int index = -1;
            /// <summary>
            /// Filled in CollectInformation from children that implement IGridRow, in child order.
            /// </summary>
            private List<IGridRow> gridRows = new List<IGridRow>();
            /// <summary>
            /// Constructs a UIAGroup intialized by supplying an existing <see cref="UIAElementInfo"/> and Subtype.
            /// </summary>
            /// <param name="elementInfo">An initialized <see cref="UIAElementInfo"/> object to base this element
            /// information on. You can also provide a "processed" <see cref="UIAElementInfo"/> that has been
            /// pushed through a "CachRequest" method.</param>
            public UIAGroupNestedGrid(UIAElementInfo elementInfo)
                : base(elementInfo, "Grid")
            {
            }
            /// <summary>
            /// Sets the index into the grid row for this group_grid
            /// </summary>
            public int Index
            {
                set
                {
                    // "Grid Index" is zero-based and "Index" is one-based. An index of 0 records
                    // "Grid Index" 0 and "Index" 1.
                    this.index = value;
                    base.RemoveProperty("Grid Index");
                    base.RemoveProperty("Index");
                    base.AddProperty("Grid Index", false, this.index);
                    base.AddProperty("Index", false, this.index + 1);
                }
            }
            public void CaptureGridHostedProperties(UIADataGrid dataGrid)
            {
                // Rows inside the nested grid are clipped against the outer data grid, whose
                // control id is recorded here.
                base.RemoveProperty("Clipping Parent");
                base.AddProperty("Clipping Parent", true, dataGrid.ControlID);

                // The nested Grid cannot have a header yet
                for (int rowIndex = 0; rowIndex < this.gridRows.Count; rowIndex++)
                {
                    // Rows are renumbered from 0 in the order they were adopted, before each row
                    // computes its own hosted properties.
                    this.gridRows[rowIndex].Index = rowIndex;
                    this.gridRows[rowIndex].CaptureGridHostedProperties(dataGrid);
                }
            }
            /// <summary>
            /// Gets the "sub" type to be applied.
            /// </summary>
            /// <returns>The subtype</returns>
            public override string GetSubType()
            {
                return String.Format("{0}{1}", "UIA ", "Grid");
            }
            /// <summary>
            /// Always reports success without running any commands.
            /// </summary>
            public override int PerformControlCommands(IntPtr captureConfigHandle)
            {
                return Constants.SUCCESS;
            }
            /// <summary>
            /// Transmutation derived child class can inherit CollectInformation and override this method to 
            /// add additional controls that might not be accessible via GetFirstChild/GetNextSibling
            /// etc.
            /// </summary>
            /// <param name="captureConfigHandle"></param>
            /// <returns>Returns Constants.SUCCESS on success.</returns>
            public override int CollectInformation(IntPtr captureConfigHandle)
            {
                // The bounds are the union of the non-empty child rectangles. Children at
                // (0,0,10,10) and (0,10,10,10) give (0,0,10,20). With no children the bounds stay
                // empty.
                Rectangle unionRect = Rectangle.Empty;
                foreach (CaptureElement ce in this.childControls)
                {
                    CapturedProperty srrProperty = ce.GetProperty("Screen Relative Rectangle");
                    if (srrProperty != null)
                    {
                        Rectangle screenRelativeRect = (Rectangle)srrProperty.PropertyValue;
                        if (!screenRelativeRect.IsEmpty)
                        {
                            if (!unionRect.IsEmpty)
                            {
                                unionRect = Rectangle.Union(unionRect, screenRelativeRect);
                            }
                            else
                            {
                                // The first non-empty rectangle seeds the union so that
                                // Rectangle.Empty's origin at (0,0) is not pulled into it.
                                unionRect = screenRelativeRect;
                            }
                        }
                    }
                }

                this.AddBaseProperties(this.IsEnabled, this.IsVisible, false, false, unionRect, unionRect, false, false);

                foreach (CaptureElement ce in this.childControls)
                {
                    IGridRow gridRow = ce as IGridRow;
                    if (gridRow != null)
                    {
                        // Collection appends to the existing list, so a second call would add
                        // duplicate rows.
                        this.gridRows.Add(gridRow);
                    }
                }

                // A 2 column nested grid must still be addressable despite no
                // spill-over into the Edit mode prime UIADataGrid we are 
                // transmuting for
                int rowCount = this.gridRows.Count;
                int columnCount = 0;
                if (gridRows.Count > 0)
                {
                    // The column count comes from the first row only. For UIAGroup rows Cells is
                    // always empty, so this is 0.
                    columnCount = new List<UIAElement>(gridRows[0].Cells).Count;
                }

                bool isNestedGrid = true;
                bool dataRequiresVisiblity = true;
                string text = String.Empty;
                int currentRow = 0;
                int currentColumn = 0;

                // The grid is always placed at position 0 of its parent row.
                this.Index = 0;
                this.AddProperty("Current Row", false, currentRow);
                this.AddProperty("Current Column", false, currentColumn);
                this.AddProperty("Number of Rows", false, rowCount);
                this.AddProperty("Number of Columns", false, columnCount);
                this.AddProperty("Is Nested Grid", true, isNestedGrid);
                this.AddProperty("Data Requires Visiblity", true, dataRequiresVisiblity);
                this.AddProperty("Text", false, text);
                // Both text keys are written as empty because the grid carries no text of its own.
                this.AddProperty("Grid Text", false, text);
                return Constants.SUCCESS;
            }

            /// <summary>
            /// After CollectInformation and ProcessParents are called and all elements are included, then 
            /// child controls get their CollectInformation post processing called on them if they have that
            /// method overridden.  The nested grid performs no filtering in this phase.
            /// </summary>
            /// <param name="captureConfigHandle"></param>
            /// <returns>0 on success.</returns>
            protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
            {
                return Constants.SUCCESS;
            }
        }
    }
}
