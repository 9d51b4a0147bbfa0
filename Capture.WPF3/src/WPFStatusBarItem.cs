namespace Capture.WPF3
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Capture.DNET11;

    /// <summary>
    /// Represents StatusBarItem in the WPF auto test framework.
    /// </summary>
    public class WPFStatusBarItem : WPFContentControl, IIndexedItem
    {
        private int itemIndex = -1;

        /// <summary>
        /// Initializes a new instance of the WPFStatusBarItem class.
        /// </summary>
        /// <param name="elementInfo">An instance of WPFElementInfo</param>
        public WPFStatusBarItem(WPFElementInfo elementInfo) : base(elementInfo, "ListBoxItem")
        {
        }

        /// <summary>
        /// Collects the necessary information for a WPFStatusBarItem from the target application.
        /// </summary>
        /// <param name="captureConfigHandle">Handle to the capture configuration.</param>
        /// <returns>0 if successful, non-zero otherwise.</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int result = base.CollectInformation(captureConfigHandle);

            if (result == 0)
            {
                StatusBarItem wpfStatusBarItem = this.ElementInfo.FrameworkElement as StatusBarItem;

                string innerText = string.Empty;

                #region determine Text
                // Docking:
                // 1. If the ContentPresenter has a string as content AND a ContentTemplate, the text that's in the compiled visual tree is indeterminate, so just use the Content.ToString(), which still wouldn't be right.
                // 2. If the ContentPresenter has a string as content AND no ContentTemplate, the text that's in the compiled visual tree is more correct than the Content.ToString().  Textblock.Text should be used.
                // 3. If the ContentPresenter has a FrameworkElement as content, the text that's in the compiled visual tree appears correct, so use it.

                ContentPresenter cp = WPFElement.FindFirstInVisualTree<ContentPresenter>(wpfStatusBarItem);
                // See the Docking notes above: the visual tree text is preferred when a template
                // has produced it.
                if (cp != null)
                {
                    if (cp.Content != null)
                    {
                        if (cp.Content is System.Windows.FrameworkElement)
                        {
                            innerText = WPFElement.CalculateTextOfFrameworkElement(cp.Content as System.Windows.FrameworkElement);
                        }
                        else
                        {
                            TextBlock tb = WPFElement.FindFirstInVisualTree<TextBlock>(cp);

                            if (tb != null)
                            {
                                innerText = tb.Text;
                            }
                            else if (cp.ContentTemplate == null)
                            {
                                innerText = cp.Content.ToString();
                            }
                        }
                    }
                }
                else if (wpfStatusBarItem.Content != null)
                {
                    innerText = wpfStatusBarItem.Content.ToString();

                    if (wpfStatusBarItem.Content is System.Windows.FrameworkElement)
                    {
                        innerText = WPFElement.CalculateTextOfFrameworkElement(wpfStatusBarItem.Content as System.Windows.FrameworkElement);
                    }
                }

                this.AddProperty("Text", false, innerText); 
                #endregion

                this.AddProperty("Selected", false, false);

                #region determine index
                ItemsControl itemsControl = WPFElement.FindFirstVisualAncestorOfType<ItemsControl>(wpfStatusBarItem);
                int primitiveIndex = -1;
                if (itemsControl != null)
                {
                    // Stays -1 when there is no ancestor ItemsControl or the item is not in its
                    // Items, for example when it holds a generated container.
                    primitiveIndex = itemsControl.Items.IndexOf(wpfStatusBarItem);
                }

                this.Index = primitiveIndex; 
                #endregion
            }

            return result;
        }

        protected override int DoPostCollectFiltering()
        {
            int result = base.DoPostCollectFiltering();

            if (result == 0)
            {
                #region rearrange the grandchildren for items that house their text inside a ContentPresenter or TextBlock within the tree...
                this.AdoptGrandChildrenOfAllChildrenByArchetype("Label");
                #endregion
            }

            return result;
        }

        /// <summary>
        /// Sets the index of the item.  This is an alternative to the index that's set upon collection.
        /// </summary>
        /// <param name="wpfParentElement">Parent wpfelement, needed to correctly resolve the path to the item.</param>
        /// <param name="index">the 0-based index of the item within the parent.</param>
        public void SetItemIndex(WPFElement wpfParentElement, int index)
        {
            this.Index = index;
            if (wpfParentElement != null)
            {
                // The path uses a 1-based index while Index stays 0-based: index 0 gives "<parent
                // ID>/<archetype>[1]".
                this.controlID = string.Format("{0}/{1}[{2}]", wpfParentElement.ElementInfo.ControlId, this.GetArchetype(), index + 1);
            }
        }

        /// <summary>
        /// Gets or sets the index of the item.  This fields actual goal is to be used to provide context around where the
        /// item should be properly placed in its parent's child item collection, so that it can be easily searched for with a 
        /// .Items[iX] call.
        /// </summary>
        public int Index
        {
            get
            {
                return this.itemIndex;
            }

            // Every assignment also records the value as the "Index" property.
            private set
            {
                this.itemIndex = value;
                this.AddProperty("Index", false, this.itemIndex);
            }
        }
    }
}
