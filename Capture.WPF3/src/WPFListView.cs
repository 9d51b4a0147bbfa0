/*
 * Extends the list box capture element with ListView data: item area rectangle, selection figures,
 * the selected item's text, and column count and header flag when the view is a GridView.
 * Post-collect filtering relies on those column fields, so CollectInformation must run first, as
 * ProcessFrameworkElement ensures. Item creation marks list view items with their requested flag,
 * and text search realizes items one index at a time until one matches the path tokens.
 */
namespace Capture.WPF3
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Capture.DNET11;

    /// <summary>
    /// Class which represents a list view in the WPF auto test framework.
    /// </summary>
    public class WPFListView : WPFListBox
    {
        /// <summary>
        /// Written only in CollectInformation and only for a GridView view, so a non-GridView list
        /// keeps 0 and false and skips the header pass.
        /// </summary>
        private int numColumns;
        private bool headerDisplayed;

        /// <summary>
        /// Initializes a new instance of the WPFListView class.
        /// </summary>
        /// <param name="elementInfo">Element info is a utility class used in the construction of WPFElements.</param>
        public WPFListView(WPFElementInfo elementInfo)
            : base(elementInfo, "ListView")
        {
        }

        /// <summary>
        /// Collects the necessary information for a WPFListView from the target application.
        /// </summary>
        /// <param name="captureConfigHandle">Handle to the capture configuration.</param>
        /// <returns>0 if successful, non-zero otherwise.</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int result = base.CollectInformation(captureConfigHandle);
            #region calculate WPF ListView properties

            if (result == 0)
            {
                ListView listView = this.ElementInfo.FrameworkElement as ListView;
                #region calculate Item Area Rectangle

                // ListViews don't have a window, so the native item area rectangle is not required
                this.AddProperty("Item Area Rectangle", false, ScreenRelativeClientRectangle);
                #endregion
                // SelectedIndex is reported as the focused item, -1 when nothing is selected.
                this.AddProperty("FocusedItem", false, listView.SelectedIndex);
                this.AddProperty("Number of Selected Items", false, listView.SelectedItems.Count);
                this.AddProperty("Number of Visible Items", false, this.visibleItemsCount);
                #region WPF ListView Text property

                string listViewText = string.Empty;
                if (listView.SelectedItem != null)
                {
                    // The text is taken from processedItems by item index, so it stays empty when
                    // the selected item has no processed entry at that index.
                    int itemIndex = listView.Items.IndexOf(listView.SelectedItem);
                    if (processedItems.ContainsKey(itemIndex))
                    {
                        listViewText = (processedItems[itemIndex] as WPFListViewItem).ListViewItemText;
                    }
                }

                this.AddProperty("Text", false, listViewText);
                #endregion

                #region WPF ListView Columns property

                GridView gridView = listView.View as GridView;
                if (gridView != null)
                {
                    numColumns = gridView.Columns.Count;
                    // Any column makes the header count as displayed; three columns give 3 and
                    // true, none give 0 and false.
                    headerDisplayed = numColumns > 0;
                }

                if (result == 0)
                {
                    this.AddProperty("Number of Columns", false, numColumns);
                    this.AddProperty("Header Displayed", false, headerDisplayed);
                }
                #endregion
            }

            #endregion
            return result;
        }

        protected override int DoPostCollectFiltering()
        {
            int result = base.DoPostCollectFiltering();

            //// since grid view items are never fully visible, they are added as unrequested if they're visible.
            //// this loop ensures all of the headers are there by adopting all of the children of the headers (which are X frames behind their visual counterparts).
            if (result == 0 && this.headerDisplayed && this.numColumns > 0)
            {
                // Header items are recognised by archetype, so only elements of
                // WPFListViewHeaderItem kind match.
                Predicate<WPFElement> hasHeaderSectionArchetype = delegate(WPFElement descendantWpfElement)
                {
                    return descendantWpfElement.GetArchetype() == "ListViewHeaderItem";
                };

                // Only whether any header descendant came back matters; finding one skips the
                // adoption pass.
                List<WPFElement> headerItems = new List<WPFElement>(this.ApplyToAllDescendantsByCriteria(null, hasHeaderSectionArchetype, 1));
                if (headerItems.Count == 0)
                {
                    List<WPFElement> actualHeaderItems = new List<WPFElement>();
                    // With no header descendant present, every WPFListViewHeaderItem found under
                    // the items hosts has its children adopted by this element.
                    this.FindItemsHosts(this, null, new Type[] { typeof(WPFListViewHeaderItem) }, actualHeaderItems);
                    foreach (WPFElement wpfElement in actualHeaderItems)
                    {
                        if (wpfElement != null)
                        {
                            this.AdoptChildren(wpfElement);
                        }
                    }
                }
            }

            return result;
        }

        #region WPFListView specific
        protected override string GetItemArchetype()
        {
            return "ListViewItem";
        }

        protected override Type[] GetItemTypes()
        {
            // Header items are listed with row items, so both kinds are created as item
            // containers.
            return new Type[2] { typeof(WPFListViewItem), typeof(WPFListViewHeaderItem) };
        }

        public override int CreateWPFElementForItemContainer(FrameworkElement containerItem, bool isRequested, int index, ref WPFElement generatedElement)
        {
            int result = base.CreateWPFElementForItemContainer(containerItem, isRequested, index, ref generatedElement);

            // The requested flag is applied only to list view items; header items and failed
            // creations are left as created.
            if (result == 0 && generatedElement != null && generatedElement is WPFListViewItem)
            {
                (generatedElement as WPFListViewItem).SetRequested(isRequested);
            }

            return result;
        }

        /// <summary>
        /// Walks the items in order, adding each one by index before testing it, so every item up
        /// to the match, or all of them when none match, is added; the loop stops at the first
        /// match or non-zero result, and foundWPFListBoxItem stays unchanged without a match.
        /// </summary>
        protected override int AddTextRequestedItem(string searchPath, ref WPFListBoxItem foundWPFListBoxItem)
        {
            int result = 0;
            List<string> searchTokens = WPFTreeView.SplitItemPath(searchPath);

            ListView listView = this.ElementInfo.FrameworkElement as ListView;

            for (int itemIndex = 0; itemIndex < listView.Items.Count; itemIndex++)
            {
                bool isItemAMatch = false;

                #region Process the part at the current index for both URQ & P
                result = this.AddIndexedRequestedItem(itemIndex);
                if (result == 0 && this.processedItems.ContainsKey(itemIndex))
                {
                    WPFListViewItem wpfItem = this.processedItems[itemIndex] as WPFListViewItem;
                    if (wpfItem != null)
                    {
                        ArrayList pathTokens = new ArrayList();

                        // A GridView row is matched on its sub-item texts; any other view offers
                        // only the item text as a single token.
                        if (listView.View is GridView)
                        {
                            pathTokens = wpfItem.SubItemText;
                        }
                        else
                        {
                            pathTokens.Add(wpfItem.ListViewItemText);
                        }

                        #region Determine if the item is a match

                        if (searchTokens.Count == 0)
                        {
                            // An empty search path matches an item whose first token is an empty
                            // string.
                            isItemAMatch = (pathTokens.Count > 0 && string.IsNullOrEmpty(pathTokens[0].ToString()));
                        }
                        else if (searchTokens.Count == 1)
                        {
                            // One token is compared case-insensitively with the item text, so
                            // "smith" matches "Smith".
                            isItemAMatch = String.Compare(searchTokens[0], wpfItem.ListViewItemText, true) == 0;
                        }
                        else
                        {
                            isItemAMatch = true;
                            // Several tokens are compared case-sensitively and pairwise up to the
                            // shorter list, so tokens ["Smith","42"] match sub-items
                            // ["Smith","42","x"], and outside a GridView only the first token is
                            // checked.
                            for (int i = 0; i < searchTokens.Count && i < pathTokens.Count; i++)
                            {
                                if (String.Compare(searchTokens[i], pathTokens[i] as string) != 0)
                                {
                                    isItemAMatch = false;
                                    break;
                                }
                            }
                        }

                        if (isItemAMatch)
                        {
                            foundWPFListBoxItem = wpfItem;
                            wpfItem.SetSearchPath(searchPath);
                        }

                        #endregion
                    }
                } 
                #endregion

                if (isItemAMatch || result != 0)
                {
                    break;
                }
            }

            return result;
        } 
        #endregion
    }
}
