/*
 * Captures a WPF TabItem: its position within the enclosing TabControl, its selection state and
 * its header text. The index is looked up in the parent's Items first, then through the container
 * generator for generated tabs, and is -1 without a TabControl ancestor or a match. SetItemIndex
 * lets the parent override the index and rebuild the control id.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Capture.DNET11;


namespace Capture.WPF3
{
    public class WPFTabItem : WPFHeaderedContentControl, IIndexedItem
    {
        private int itemIndex = -1;

        public WPFTabItem(WPFElementInfo elementInfo)
            : base(elementInfo, "TabItem")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int rv = base.CollectInformation(captureConfigHandle);
            if (rv == (int)CaptureReturnTypes.Success)
            {
                TabItem tabItem = elementInfo.FrameworkElement as TabItem;

                TabControl parent = FindFirstVisualAncestorOfType<TabControl>(tabItem);

                int foundIndex = -1;
                if (parent != null)
                {
                    foundIndex = parent.Items.IndexOf(tabItem);
                    if(foundIndex == -1)
                    {
                        // A tab generated from a data item is not in Items itself, so its index is
                        // taken from its container instead.
                        foundIndex = parent.ItemContainerGenerator.IndexFromContainer(tabItem);
                    }
                }
                Index = foundIndex;

                AddProperty("Selected", false, tabItem.IsSelected);
            }

            return rv;
        }

        protected override int DoPostCollectFiltering()
        {
            int rv = base.DoPostCollectFiltering();
            if (rv == (int)CommandReturnTypes.Success)
            {
                //Lots of times the tab header is a Label wrapped in a FocusVisualDecorator
                //so promote the child Label so it is a direct child of this WPFTabItem
                AdoptGrandChildrenOfAllChildrenByArchetype("Label");
            }

            return rv;
        }

        /// <summary>
        /// A FrameworkElement header yields its computed text and a string header yields itself.
        /// Any other header object falls back to the first TextBlock in the tab's visual tree, and
        /// a null header gives an empty string.
        /// </summary>
        protected override string GetTextOfHeader()
        {
            string text = string.Empty;

            TabItem tabItem = this.elementInfo.FrameworkElement as TabItem;

            object header = tabItem.Header;
            if (header != null)
            {
                FrameworkElement elem = header as FrameworkElement;
                if (elem != null)
                {
                    text = CalculateTextOfFrameworkElement(elem);
                }
                else if (header is string)
                {
                    text = header.ToString();
                }
                else
                {
                    //Some seem to be a FocusVisualDecorator wrapping a TextBlock
                    TextBlock tb = FindFirstInVisualTree<TextBlock>(tabItem);
                    if (tb != null)
                    {
                        text = tb.Text;
                    }
                }
            }

            return text;
        }

        public void SetItemIndex(WPFElement wpfParentElement, int index)
        {
            Index = index;

            if (wpfParentElement != null)
            {
                // The id index is one-based: index 0 gives "{parent id}/{archetype}[1]".
                controlID = string.Format("{0}/{1}[{2}]", wpfParentElement.ElementInfo.ControlId, GetArchetype(), index + 1);
            }
        }

        public int Index
        {
            get
            {
                return itemIndex;
            }
            // Every assignment also writes the Index property, so the property always matches the
            // field.
            private set
            {
                itemIndex = value;
                AddProperty("Index", false, itemIndex);
            }
        }
    }
}
