using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Capture.WPF3
{
    /// <summary>
    /// Common base of the WPF Selectors (ListBox, ListView, ComboBox, TabControl): its selected
    /// item is the one captured even when virtualization has not built its container.
    /// </summary>
    public class WPFSelector : WPFItemsControl
    {
        public WPFSelector(WPFElementInfo elementInfo, string archetype)
            : base(elementInfo, archetype)
        {
        }

        /// <summary>
        /// The visible items are counted before the base collection generates containers for
        /// the selected items.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            visibleItemsCount = CountVisibleItemContainers();

            return base.CollectInformation(captureConfigHandle);
        }

        protected override IList GetSelectedItems()
        {
            IList selectedItems = new List<object>();

            Selector selector = ElementInfo.FrameworkElement as Selector;
            if (selector.SelectedItem != null)
            {
                selectedItems.Add(selector.SelectedItem);
            }

            return selectedItems;
        }

        /// <summary>
        /// Counts the item containers that exist, are visible and lie at least partly inside the
        /// selector's scroll viewer, or inside the selector when it has none.
        /// </summary>
        private int CountVisibleItemContainers()
        {
            int count = 0;

            ItemsControl itemsControl = ElementInfo.FrameworkElement as ItemsControl;
            FrameworkElement viewport = FindFirstInVisualTree<ScrollViewer>(itemsControl);
            if (viewport == null)
            {
                viewport = itemsControl;
            }

            Rect viewportBounds = new Rect(viewport.RenderSize);
            for (int index = 0; index < itemsControl.Items.Count; index++)
            {
                FrameworkElement container = itemsControl.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;
                if (container != null && container.IsVisible && viewport.IsAncestorOf(container))
                {
                    Rect containerBounds = container.TransformToAncestor(viewport).TransformBounds(new Rect(container.RenderSize));
                    if (viewportBounds.IntersectsWith(containerBounds))
                    {
                        count++;
                    }
                }
            }

            return count;
        }
    }
}
