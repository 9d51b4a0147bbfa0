/*
 * Captures a WPF ListView row with its text, label bounds and per-column sub-item texts.
 * CollectInformation records the base Text and whether the row contains a GridViewRowPresenter.
 * DoPostCollectFiltering then takes its label data from the first Label child when no grid
 * presenter with columns exists. Otherwise it regroups the children by column into nested
 * WPFListViewSubItem elements, each run through its own command, collect and filter steps. The
 * first sub-item with a label rectangle and the first with non-empty text supply LabelRect and
 * Text.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Capture.DNET11;
using Point = System.Drawing.Point;

namespace Capture.WPF3
{
    public class WPFListViewItem : WPFListBoxItem
    {
        /// <summary>
        /// Set in CollectInformation when any GridViewRowPresenter is found, and read by the
        /// SupportsSubItems override. DoPostCollectFiltering's grid path additionally requires the
        /// presenter's Columns to be non-null.
        /// </summary>
        bool supportsSubItems = false;
        /// <summary>
        /// One entry is appended per successfully captured column sub-item, in the order the
        /// columns are processed.
        /// </summary>
        public ArrayList SubItemText = new ArrayList();
        /// <summary>
        /// Starts as the base-collected Text and may be replaced by a Label child's text or by the
        /// first non-empty sub-item text.
        /// </summary>
        public string ListViewItemText = string.Empty;

        public WPFListViewItem(WPFElementInfo elementInfo)
            : base(elementInfo, "ListViewItem")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int rv = base.CollectInformation(captureConfigHandle);
            if (rv == (int)CaptureReturnTypes.Success)
            {
                ListViewItem item = elementInfo.FrameworkElement as ListViewItem;

                // IconRect and CheckBoxRect are always empty, and Checked mirrors the row's
                // selection state.
                AddProperty("IconRect", false, Rectangle.Empty);
                AddProperty("CheckBoxRect", false, Rectangle.Empty);
                AddProperty("Checked", false, item.IsSelected);

                // The base Text is kept as the fallback in case filtering finds no better text.
                CapturedProperty textProp = GetProperty("Text");
                if (textProp != null && textProp.PropertyValueType == CapturedProperty.ValueType.String)
                {
                    ListViewItemText = textProp.PropertyValue.ToString();
                }

                supportsSubItems = false;

                GridViewRowPresenter rowPresenter = FindFirstInVisualTree<GridViewRowPresenter>(item);
                if (rowPresenter != null)
                {
                    supportsSubItems = true;
                }
            }

            return rv;
        }

        protected override int DoPostCollectFiltering()
        {
            // The label defaults to the row's own client rectangle and polygon.
            Rectangle labelRect = ScreenRelativeClientRectangle;
            bool haveRelativeRectProp = false;
            Point[] labelPolygon = ScreenRelativeClientPolygon;

            ListViewItem item = this.ElementInfo.FrameworkElement as ListViewItem;

            GridViewRowPresenter rowPresenter = FindFirstInVisualTree<GridViewRowPresenter>(item);
            // The column regrouping runs only when a presenter exists and its Columns collection
            // is non-null.
            bool containsListViewGridPresenter = rowPresenter != null && rowPresenter.Columns != null;

            bool haveSubItemText = false;

            if (!containsListViewGridPresenter)
            {
                // Only the first child with the Label archetype is used. Its missing properties
                // keep the defaults, but haveRelativeRectProp is set either way.
                foreach (CaptureElement elem in childControls)
                {
                    WPFElement wpfElem = elem as WPFElement;
                    if (wpfElem != null && wpfElem.GetArchetype() == "Label")
                    {
                        CapturedProperty prop = wpfElem.GetProperty("Screen Relative Rectangle");
                        if (prop != null && prop.PropertyValueType == CapturedProperty.ValueType.Rectangle)
                        {
                            labelRect = (Rectangle)prop.PropertyValue;
                        }

                        prop = wpfElem.GetProperty("Screen Relative Polygon");
                        if (prop != null && prop.PropertyValueType == CapturedProperty.ValueType.Point2Array)
                        {
                            labelPolygon = prop.PropertyValue as Point[];
                        }

                        prop = wpfElem.GetProperty("Text");
                        if (prop != null && prop.PropertyValueType == CapturedProperty.ValueType.String)
                        {
                            haveSubItemText = true;
                            this.ListViewItemText = prop.PropertyValue.ToString();
                        }

                        haveRelativeRectProp = true;
                        break;
                    }
                }
            }

            // Base filtering runs after the label scan and before the regrouping, so the
            // regrouping works on the filtered children.
            int rv = base.DoPostCollectFiltering();
            if (rv == (int)CommandReturnTypes.Success)
            {
                if (containsListViewGridPresenter)
                {
                    //build a new set of child controls where the sub items are captured wrapped in
                    //a WPFListViewSubItem

                    //save the current child controls
                    ArrayList subItemList = (ArrayList) childControls.Clone();
                    // The child list is rebuilt from the clone: each child is either kept directly
                    // or moved into a sub-item.
                    childControls.Clear();

                    //children are grouped by the columns of the GridViewRowPresenter
                    Dictionary<int, List<WPFElement>> columnToChildrenMap = new Dictionary<int, List<WPFElement>>(rowPresenter.Columns.Count);
                    // Keys run from 0 to Columns.Count - 1, each starting with an empty list.
                    for (int i = 0; i < rowPresenter.Columns.Count; i++)
                    {
                        columnToChildrenMap.Add(i, new List<WPFElement>());
                    }

                    // columnID counts column changes while the children are walked in order;
                    // lastOwner is the owner of the previous grouped child.
                    int columnID = 0;
                    DependencyObject lastOwner = null;

                    for (int i = 0; i < subItemList.Count; i++)
                    {

                        WPFElement itemElement = subItemList[i] as WPFElement;
                        if (itemElement != null)
                        {
                            //could be deeper than 2 levels or there could be other hierarchy levels
                            //found in the captured data like DataGridCell
                            DependencyObject owner = itemElement.ElementInfo.FrameworkElement;
                            // Walks up the visual tree to the nearest ListViewItem,
                            // GridViewRowPresenter or ContentPresenter; owner ends null when none
                            // is found.
                            for (; owner != null; owner = VisualTreeHelper.GetParent(owner))
                            {
                                if (owner is ListViewItem || owner is GridViewRowPresenter || owner is ContentPresenter)
                                {
                                    break;
                                }
                            }

                            // Children whose nearest owner is the ListViewItem itself, or no match
                            // at all, stay as direct children.
                            if(owner is GridViewRowPresenter || owner is ContentPresenter)
                            {
                                //if it is a new owner (GridViewRowPresenter) then increment column so we get all
                                //of the child components that are the same column
                                if (lastOwner != null)
                                {
                                    // The column advances for every child owned directly by the
                                    // row presenter, and whenever the ContentPresenter owner
                                    // changes. Children owned by presenters A, A, B go to columns
                                    // 0, 0, 1. The first grouped child never advances the column.
                                    if((owner is GridViewRowPresenter) || (owner != lastOwner ))
                                    {
                                        columnID++;
                                    }
                                }
                                // Once columnID reaches Columns.Count, further children are in no
                                // list and are no longer child controls of this row.
                                if (columnToChildrenMap.ContainsKey(columnID))
                                {
                                    columnToChildrenMap[columnID].Add(itemElement);
                                }
                                lastOwner = owner;
                            }
                            else
                            {
                                //it is nested a level prior to being captured
                                AddChildControl(itemElement);
                            }
                        }
                    }

                    foreach (KeyValuePair<int, List<WPFElement>> kvp in columnToChildrenMap)
                    {
                        // A column with no children produces no sub-item, so SubItemText can have
                        // fewer entries than there are columns.
                        if (kvp.Value.Count > 0)
                        {
                            WPFElement elem = kvp.Value[0];
                            // For a row id "R" and column 2, the id is "R:ListViewSubItem[2]".
                            string subItemControlId = string.Format("{0}:ListViewSubItem[{1}]", this.controlID, kvp.Key);
                            // The sub-item is built around its column's first child element, with
                            // this row's element as its parent.
                            WPFElementInfo info = new WPFElementInfo(this.ElementInfo.SnapshotGenerator, elem.ElementInfo.FrameworkElement, this.ElementInfo.FrameworkElement, this.ElementInfo.WindowHandleInfo, subItemControlId, false);
                            WPFListViewSubItem subItem = new WPFListViewSubItem(info, kvp.Value, kvp.Key);

                            // Each sub-item runs commands, collection and filtering in that order,
                            // and stops at the first non-Success step. A failed sub-item is left
                            // out and the loop goes on, so the method returns the last sub-item's
                            // result.
                            rv = subItem.PerformControlCommands(this.ElementInfo.SnapshotGenerator.CaptureConfigurationHandle);
                            if (rv == (int)CaptureReturnTypes.Success)
                            {
                                rv = subItem.CollectInformation(this.ElementInfo.SnapshotGenerator.CaptureConfigurationHandle);

                                if (rv == (int)CaptureReturnTypes.Success)
                                {
                                    rv = subItem.FilterPostCollect();
                                }
                            }

                            if (rv == (int)CaptureReturnTypes.Success)
                            {
                                // The first sub-item with a non-empty label rectangle provides
                                // LabelRect and its polygon.
                                if (!haveRelativeRectProp && subItem.LabelRectangle != Rectangle.Empty)
                                {
                                    labelRect = subItem.LabelRectangle;
                                    labelPolygon = subItem.LabelPolygon;
                                    haveRelativeRectProp = true;
                                }

                                if (!haveSubItemText && !string.IsNullOrEmpty(subItem.Text))
                                {
                                    haveSubItemText = true;
                                    this.ListViewItemText = subItem.Text;
                                }
                                // Empty texts are appended too, so entries stay aligned with the
                                // captured sub-items.
                                this.SubItemText.Add(subItem.Text);
                                AddChildControl(subItem);
                            }
                        }
                    }
                }

                // Text is rewritten only when a label or sub-item supplied text; otherwise the
                // base-collected Text stands.
                if (haveSubItemText)
                {
                    AddProperty("Text", false, this.ListViewItemText);
                }

                AddProperty("LabelRect", false, labelRect);
                AddProperty("Label Polygon", true, labelPolygon);
                AddProperty("SubItem Text", false, SubItemText);
            }

            return rv;
        }

        public void SetSearchPath(string searchPath)
        {
            AddProperty("Search Path", false, searchPath);
        }

        /// <summary>
        /// Only true is recorded; false adds no property.
        /// </summary>
        public void SetRequested(bool isRequested)
        {
            if (isRequested)
            {
                AddProperty("Requested", false, isRequested);
            }
        }

        protected override bool SupportsSubItems
        {
            get
            {
                return supportsSubItems;
            }
        }

        /// <summary>
        /// A synthetic element for one grid column. It owns that column's child elements and takes
        /// its state, bounds and text from the first of them.
        /// </summary>
        protected class WPFListViewSubItem : WPFElement
        {
            public readonly List<WPFElement> ChildElements;
            /// <summary>
            /// The column index from the parent's grouping, reported as Column Index.
            /// </summary>
            public readonly int ChildIndex = -1;
            public string Text = string.Empty;
            public Rectangle LabelRectangle = Rectangle.Empty;
            public Point[] LabelPolygon = new Point[0];

            public WPFListViewSubItem(WPFElementInfo wpfElementInfo, List<WPFElement> childElements, int childIndex)
                : base(wpfElementInfo, "ListViewSubItem")
            {
                this.ChildElements = childElements;
                this.ChildIndex = childIndex;
            }

            /// <summary>
            /// The base collection is not called; the base properties are built here from the first
            /// child. ChildElements must be non-empty, which the parent guarantees by creating
            /// sub-items only for non-empty columns.
            /// </summary>
            public override int CollectInformation(IntPtr captureConfigHandle)
            {
                int rv = (int)CaptureReturnTypes.Success;

                Rectangle screenRect = Rectangle.Empty;
                Point[] screenRelativePoly = new Point[0];
                // With no usable first child, the sub-item is visible, unfocused and not
                // transient, with empty bounds.
                bool visible = true;
                bool focused = false;
                bool transient = false;

                WPFElement firstChildElement = ChildElements[0];
                if (firstChildElement != null)
                {
                    visible = firstChildElement.IsVisible();
                    focused = firstChildElement.IsFocused();
                    transient = firstChildElement.IsTransient();

                    CapturedProperty prop = firstChildElement.GetProperty("Screen Relative Rectangle");
                    if (prop != null && prop.PropertyValueType == CapturedProperty.ValueType.Rectangle)
                    {
                        screenRect = (Rectangle)prop.PropertyValue;
                    }

                    // The polygon comes from the first child's client polygon, while the rectangle
                    // is its full screen rectangle.
                    prop = firstChildElement.GetProperty("Screen Relative Client Polygon");
                    if (prop != null && prop.PropertyValueType == CapturedProperty.ValueType.Point2Array)
                    {
                        screenRelativePoly = prop.PropertyValue as Point[];
                    }

                    prop = firstChildElement.GetProperty("Text");
                    if (prop != null && prop.PropertyValueType == CapturedProperty.ValueType.String)
                    {
                        this.Text = prop.PropertyValue.ToString();
                    }

                    // Label bounds are set only when the first child is a Label; the parent uses
                    // them for the row's LabelRect.
                    if (firstChildElement.GetArchetype() == "Label")
                    {
                        this.LabelRectangle = screenRect;
                        this.LabelPolygon = screenRelativePoly;
                    }
                }

                DependencyObject snapshotElement = ChildElements[0].ElementInfo.FrameworkElement;
                for (; snapshotElement != null; snapshotElement = VisualTreeHelper.GetParent(snapshotElement))
                {
                    if (snapshotElement is ListViewItem || snapshotElement is ContentPresenter)
                    {
                        break;
                    }
                }

                // When the first child sits inside a ContentPresenter cell, the cell's bounds
                // replace the child's, so the sub-item covers the whole cell. When the walk
                // reaches the ListViewItem first, the child's own bounds are kept.
                if (snapshotElement is ContentPresenter)
                {
                    screenRect = GetScreenRelativeRectangleAndPolygon(snapshotElement as FrameworkElement, this.ElementInfo.WindowFrameworkElement, ref screenRelativePoly);
                }

                // The column's grouped elements become this sub-item's children.
                childControls.AddRange(ChildElements);
                base.AddBaseProperties(true, visible, focused, transient, screenRect, screenRect, false, false);

                AddProperty("Text", false, this.Text);
                AddProperty("Column Index", false, ChildIndex);
                AddProperty("Click Through", false, true);

                return rv;
            }

            protected override int DoPostCollectFiltering()
            {
                int rv = base.DoPostCollectFiltering();
                if (rv == (int)CommandReturnTypes.Success)
                {
                    // Label grandchildren are lifted only when the column has exactly one child.
                    if (childControls.Count == 1)
                    {
                        AdoptGrandChildrenOfAllChildrenByArchetype("Label");
                    }
                }

                return rv;
            }
        }
    }
}
