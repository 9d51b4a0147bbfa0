using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Capture.DNET11;

namespace Capture.WPF3
{
	/// <summary>
	/// Class definition for a WPF TreeViewItem
	/// </summary>
	public class WPFTreeViewItem : WPFHeaderedItemsControl, IIndexedItem
	{
        private string itemPath = string.Empty;
        private Rectangle TextRectangle = Rectangle.Empty;

        /// <summary>
        /// Constructor for the WPF TreeViewItem control wrapper class.
        /// </summary>
        /// <param name="elementInfo">an AutomationElementInfo object that wraps the AutomationElement
        /// for the following UI item</param>
        public WPFTreeViewItem(WPFElementInfo elementInfo) : base(elementInfo, "TreeItem")
        {
        }

        /// <summary>
        /// Method to collect information on the following control
        /// </summary>
        /// <param name="captureConfigHandle">the capture configuration object</param>
        /// <returns>0 on success or a negative number on failure</returns>
		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			int result = base.CollectInformation(captureConfigHandle);

			if (result == 0)
			{
                TreeViewItem wpfTreeViewItem = this.elementInfo.FrameworkElement as TreeViewItem;

                AddProperty("Selected", false, wpfTreeViewItem.IsSelected);
                AddProperty("Expanded", false, wpfTreeViewItem.IsExpanded);

                // HasItems: This is a convenience property that consumers can bind if they want to know whether
                // an items control is empty(controlled by the ItemsSource dependency property).
                AddProperty("Has Children", true, wpfTreeViewItem.HasItems);

				// Get tree view item text rectangle and polygon
                System.Drawing.Point[] clientRelatedTextPolygon = new System.Drawing.Point[0];

                // There is no PART_Header if the TreeViewItem has no content.
                FrameworkElement headerElement = WPFElement.RecursivelyFindChildByName(wpfTreeViewItem, "PART_Header") as FrameworkElement;

                if (headerElement != null)
                {
                    // TextRectangle stays empty when there is no header, and that turns off the
                    // rectangle narrowing in DoPostCollectFiltering.
                    TextRectangle = WPFElement.GetScreenRelativeRectangleAndPolygon(headerElement, wpfTreeViewItem,
                        ref clientRelatedTextPolygon);
                }

                AddProperty("Text Rectangle", true, TextRectangle);
                AddProperty("Text Polygon", true, clientRelatedTextPolygon);

                // Line includes the header, but not the children.
                AddProperty("Line Rectangle", true, ScreenRelativeClientRectangle);

                // Get tree view item expansion rectangle
                Rectangle expansionRectangle = Rectangle.Empty;
                System.Drawing.Point[] clientRelatedExpansionPolygon = new System.Drawing.Point[0];

                {
                    bool hasExpansionBox = false;
                    // ToggleButton matches the PART_ExpandCollapseToggle
                    FrameworkElement toggleElement = WPFElement.FindFirstInVisualTree<ToggleButton>(wpfTreeViewItem);

                    // An expansion box is reported only when the toggle is visible. Leaf items
                    // hide it, so their rectangle stays empty.
                    if (toggleElement != null && toggleElement.IsVisible)
                    {
                        hasExpansionBox = true;

                        expansionRectangle = GetScreenRelativeRectangleAndPolygon(toggleElement,
                            wpfTreeViewItem, ref clientRelatedExpansionPolygon);
                    }

                    AddProperty("Has Expansion Box", true, hasExpansionBox);
                    AddProperty("Expansion Rectangle", true, expansionRectangle);
                    AddProperty("Expansion Polygon", true, clientRelatedExpansionPolygon);
                }
            }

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
                // The outer rectangles are cut down to the header height, so that clicks land on
                // this row and not on the expanded children below it.
                if (!this.TextRectangle.IsEmpty)
                {
                    // Just the text is selected and row selection is false: change the row/line/client rectangles
                    // to match the Screen relative rectangle and client polygon so that
                    // automation actions happen on the requested element. 

                    // Just change the height for the lines.
                    ScreenRelativeClientRectangle = new Rectangle(ScreenRelativeClientRectangle.X, ScreenRelativeClientRectangle.Y,
                                                                         ScreenRelativeClientRectangle.Width, TextRectangle.Height);

                    ScreenRelativeRectangle = new Rectangle(ScreenRelativeRectangle.X, ScreenRelativeRectangle.Y,
                                                                   ScreenRelativeRectangle.Width, TextRectangle.Height);

                    AddProperty("Screen Relative Rectangle", false, ScreenRelativeRectangle);
                    AddProperty("Screen Relative Client Rectangle", false, ScreenRelativeClientRectangle);
                    AddProperty("Screen Relative Polygon", true, ScreenRelativePolygon);

                    // Combine expander wrapper item control with its thumb.
                    this.AdoptGrandChildrenOfAllChildrenByAutomationId(new string[] { "Expander" });

                    // Combine items to the header. We know the order given in current level.
                    this.AdoptGrandChildrenOfAllChildrenByArchetype("Label");
                }
            }

            return result;
        }

        /// <summary>
        /// Method that returns the item archetype the WPF item.
        /// </summary>
        /// <returns>the item archetype</returns>
        protected override string GetItemArchetype()
        {
            return "TreeItem";
        }

        /// <summary>
        /// Method that returns the list of WPF item types that represent the supported item type for this items control.
        /// The caller will use the item types and the item archetype returned from the GetItemArchetype when wrapping
        /// generic items from the items control as derived items.
        /// </summary>
        /// <returns>the list of item wrapper types</returns>
        protected override Type[] GetItemTypes()
        {
            return new Type[] { typeof(WPFTreeViewItem) };
        }


        /// <summary>
        /// Method that returns the escaped tree item text.
        /// </summary>
        /// <returns>the escaped tree item text</returns>
        private string GetEscapedTreeItemText()
        {
            // Backslashes are escaped before separators; the reverse order would double the
            // backslash added for each /. Example: a/b becomes a\/b.
            string escapedItem = this.headerText.Replace(WPFTreeView.ESCAPESEPARATOR, WPFTreeView.ESCAPEDESCAPESEPARATOR);
            escapedItem = escapedItem.Replace(WPFTreeView.PATHSEPARATOR, WPFTreeView.ESCAPEDPATHTEXTSEPARATOR);

            return escapedItem;
        }

        /// <summary>
        /// Method that gets child with the following text.
        /// </summary>
        /// <param name="textToMatch">the text to match the following child</param>
        /// <returns>matching WPFTreeViewItem, if one is found</returns>
        public WPFTreeViewItem GetChildWithText(string textToMatch)
        {
            WPFTreeViewItem matchedChild = null;

            foreach (CaptureElement child in this.childControls)
            {
                // Matching ignores case and returns the first match, so with duplicate sibling
                // texts the later siblings cannot be reached by path.
                if (child is WPFTreeViewItem && WPFTreeView.MatchTreeViewItemByText(child as WPFTreeViewItem, textToMatch))
                {
                    matchedChild = child as WPFTreeViewItem;
                    break;
                }
            }

            return matchedChild;
        }

        /// <summary>
        /// Method that collects TreeViewItems and its children in the WPFTreeViewItem.
        /// </summary>
        /// <returns>0 on success or a negative number on failure</returns>
        public int CollectTreeViewItems()
        {
            int result = CommandStatus.SUCCESS;

            TreeViewItem wpfTreeViewItem = this.ElementInfo.FrameworkElement as TreeViewItem;

            List<int> containerGeneratedAhead = new List<int>();

            for (int i = 0; i < wpfTreeViewItem.Items.Count && result == 0; i++)
            {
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

            WPFItemsControl.RemoveNonVirtualizedGeneratedItemContainers(containerGeneratedAhead, wpfTreeViewItem);

            return result;
        }

        /// <summary>
        /// Implementation of the IIndexItem method for working with the generated capture configuration
        /// so that each item index is unique.
        /// </summary>
        /// <param name="index">the index for the current item</param>
        public void SetItemIndex(WPFElement wpfParentElement, int index)
        {
            if (wpfParentElement != null)
            {
                // Example: for index 0 and parent id P, the id is P/TreeItem[1] when GetArchetype
                // returns "TreeItem".
                this.controlID = string.Format("{0}/{1}[{2}]", wpfParentElement.ElementInfo.ControlId, GetArchetype(), (index + 1));    // +1, as the indexing of Indexed Item starts from 1.
            }
        }

        /// <summary>
        /// Method that calculates the item path for the following tree item wrapper and children of it.
        /// </summary>
        /// <param name="wpfParentElement">the WPF parent element</param>
        /// <param name="parentItemPath">the parent item path of the following tree view item</param>
        public void CalculateItemPath(WPFElement wpfParentElement, string parentItemPath)
        {
            // Root items have no prefix. Deeper items get parent path + "/" + escaped text, and
            // each level is escaped on its own.
            if (wpfParentElement is WPFTreeView)
            {
                this.ItemPath = this.GetEscapedTreeItemText();
            }
            else
            {
                this.ItemPath = parentItemPath + WPFTreeView.PATHSEPARATOR + this.GetEscapedTreeItemText();
            }

            foreach (CaptureElement child in this.childControls)
            {
                if (child is WPFTreeViewItem)
                {
                    (child as WPFTreeViewItem).CalculateItemPath(this, ItemPath);
                }
            }
        }

        /// <summary>
        /// Property for the item path within WPF Tree View.
        /// </summary>
        public string ItemPath
        {
            get
            {
                return this.itemPath;
            }

            // The setter also records "Item Path" as a captured property, so the path searches can
            // read it back.
            set
            {
                this.itemPath = value;
                this.AddProperty("Item Path", false, this.itemPath);
            }
        }
	}
}
