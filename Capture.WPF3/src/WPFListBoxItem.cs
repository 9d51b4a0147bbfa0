/*
 * Captures a WPF list box item as an indexed content control. Collection derives its Text from the
 * item's content presenter or content, records the selection state, and looks up its position in
 * the nearest items control above it. Post-collect filtering flattens label and separator children
 * unless a subclass supports sub-items. SetItemIndex lets a parent items control override the
 * index and rebuild the control id.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Automation.Provider;

namespace Capture.WPF3
{
    public class WPFListBoxItem : WPFContentControl, IIndexedItem
    {
        /// <summary>
        /// -1 means no index is known, for example when no ancestor items control exists or the
        /// item is not found in its Items.
        /// </summary>
        private int itemIndex = -1;
        public int Index
        {
            get
            {
                return itemIndex;
            }
            // Every assignment also publishes the value as the Index property, so setting the
            // index and reporting it stay together.
            private set
            {
                itemIndex = value;
                AddProperty("Index", false, itemIndex);
            }
        }

        public WPFListBoxItem(WPFElementInfo elementInfo)
            : base(elementInfo, "ListBoxItem")
        {
        }

        /// <summary>
        /// Lets derived classes supply their own archetype.
        /// </summary>
        public WPFListBoxItem(WPFElementInfo elementInfo, string archeType)
            : base(elementInfo, archeType)
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnCode = base.CollectInformation(captureConfigHandle);

            if (returnCode == 0)
            {
                ListBoxItem listBoxItem = ElementInfo.FrameworkElement as ListBoxItem;
                // When the element is not a ListBoxItem, only the base properties are kept and no
                // Text, Selected or Index is added.
                if (listBoxItem != null)
                {
                    // Stays empty when no source applies, for example data content that has a
                    // ContentTemplate but renders no TextBlock.
                    string textToAdd = string.Empty;

                    // When there is an implicit ContentPresenter in the visual tree e.g. when we use Context Menus with MenuItems
                    ContentPresenter cp = FindFirstInVisualTree<ContentPresenter>(listBoxItem);
                    if (cp != null)
                    {
                        if (cp.Content != null)
                        {
                            if (cp.Content is FrameworkElement)
                            {
                                textToAdd = CalculateTextOfFrameworkElement(cp.Content as FrameworkElement);
                            }
                            else
                            {
                                // For non-element content, the first TextBlock rendered under the
                                // presenter takes precedence over the content's own string.
                                TextBlock textBlock = FindFirstInVisualTree<TextBlock>(cp);
                                if (textBlock != null)
                                {
                                    // CalledContextMenu takes the available Text from TextBlock.Text even though there are other child elements
                                    textToAdd = textBlock.Text;
                                }
                                else
                                {
                                    // If there is no archetype defined with ContentTemplate then CalledContextMenu takes the available Text
                                    // from ContentPresenter.Content.ToString
                                    if (cp.ContentTemplate == null)
                                    {
                                        textToAdd = cp.Content.ToString();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // CalledContextMenu takes the available Text from ListBoxItem.Content.ToString
                        if (listBoxItem.Content != null)
                        {
                            // This ToString value is only a fallback and is overwritten when the
                            // content is itself a framework element.
                            textToAdd = listBoxItem.Content.ToString();

                            // When ListBoxItem.Content is set
                            if (listBoxItem.Content is FrameworkElement)
                            {
                                textToAdd = CalculateTextOfFrameworkElement(listBoxItem.Content as FrameworkElement);
                            }
                        }
                    }

                    AddProperty("Text", false, textToAdd);

                    AddProperty("Selected", false, listBoxItem.IsSelected);

                    int index = -1;
                    // Uses the nearest items control in the visual ancestry, which in nested lists
                    // is the innermost one.
                    ItemsControl itemsControl = FindFirstVisualAncestorOfType<ItemsControl>(listBoxItem);
                    if (itemsControl != null)
                    {
                        // Items holds the items themselves, so this finds the container only when
                        // the container was added directly as an item. For data-bound items it
                        // yields -1.
                        index = itemsControl.Items.IndexOf(listBoxItem);
                    }
                    Index = index;
                }
            }

            return returnCode;
        }

        protected override int DoPostCollectFiltering()
        {
            int returnCode = base.DoPostCollectFiltering();
            // Subclasses that report sub-item support keep their labels and separators as separate
            // children.
            if (returnCode == 0 && !SupportsSubItems)
            {
                AdoptGrandChildrenOfAllChildrenByArchetype("Label");
                AdoptGrandChildrenOfAllChildrenByType(typeof(WPFSeparator));
            }
            return returnCode;
        }

        public void SetItemIndex(WPFElement wpfParentElement, int index)
        {
            Index = index;

            if (wpfParentElement != null)
            {
                // Builds an id from the parent's id, for example index 2 under parent P gives
                // P/ListBoxItem[3], because the position is one-based.
                controlID = string.Format("{0}/{1}[{2}]", wpfParentElement.ElementInfo.ControlId, GetArchetype(), index + 1);
            }
        }

        /// <summary>
        /// Defaults to false. Overriding it to true skips the child flattening in
        /// DoPostCollectFiltering.
        /// </summary>
        protected virtual bool SupportsSubItems { get { return false; } }
    }
}
