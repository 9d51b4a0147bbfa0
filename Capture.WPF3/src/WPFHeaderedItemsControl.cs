using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

using Capture.DNET11;
using System.Collections.Generic;

namespace Capture.WPF3
{
	public class WPFHeaderedItemsControl : WPFItemsControl
	{
        protected string headerText = string.Empty;

        public WPFHeaderedItemsControl( WPFElementInfo elementInfo ) : base( elementInfo )
		{
		}

        public WPFHeaderedItemsControl(WPFElementInfo elementInfo, string archeType)
			: base( elementInfo, archeType )
		{
		}

		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			int result = 0;

            HeaderedItemsControl wpfHeaderedItemsControl = this.ElementInfo.FrameworkElement as HeaderedItemsControl;

			// HasHeader: Gets a value that indicates whether a Header content has been set. True if Header is set and not null.
			if (wpfHeaderedItemsControl != null && wpfHeaderedItemsControl.HasHeader)
			{
				// Value types and strings are turned into text directly; other header objects are
				// handled by the branches below.
				if (wpfHeaderedItemsControl.Header.GetType().IsValueType || wpfHeaderedItemsControl.Header is string)
				{
					this.headerText = wpfHeaderedItemsControl.Header.ToString();
				}
				// Looking for TextBlock that is in the header.		
				else if (wpfHeaderedItemsControl.Header is FrameworkElement)
				{
					this.headerText = WPFElement.CalculateTextOfFrameworkElement(wpfHeaderedItemsControl.Header as FrameworkElement);
				}
				else
				{
					TextBlock textBlock = WPFElement.FindFirstInVisualTree<TextBlock>(wpfHeaderedItemsControl);
					if (textBlock != null)
					{
						this.headerText = textBlock.Text;
					}
				}
			}

			// "Text" is added even without a header, as an empty string. It is added before the
			// base call, so it comes first in the property list.
			AddProperty("Text", false, this.headerText);

			// Call the parent's implementation last so that all the properties defined for a CaptureControl will be output first in the list.
			if (result == 0)
			{
				result = base.CollectInformation(captureConfigHandle);
			}

			return result;
		}

        /// <summary>
        /// This method must be overridden by derived items control classes in order
        /// to wrap individual items(ListBoxItem, TreeViewItem) captured from the related items control
        /// into the wrapper class defined for the individual items.
        /// </summary>
        protected override void WrapGenericItemsControlsItems()
        {
            HeaderedItemsControl wpfHeaderedItemsControl = this.ElementInfo.FrameworkElement as HeaderedItemsControl;

            List<CaptureElement> itemsToMove = new List<CaptureElement>();
            int index = 0;

            // childControls can be removed as we go forward, we cannot use foreach.
            while (index < this.childControls.Count)
            {
                WPFElement element = this.childControls[index] as WPFElement;

                if (element != null)
                {
                    // Items source items are filtered. But when/if we change the type of resulting wpf element based on the item type, this is needed.
                    FrameworkElement frameworkElementItem = element.ElementInfo.FrameworkElement;
                    // A child that the generator does not know as a container, giving -1, is not
                    // an item of this control.
                    int itemIndex = wpfHeaderedItemsControl.ItemContainerGenerator.IndexFromContainer(frameworkElementItem);

                    // If it doesn't have item index, we don't consider the element an actual item. That is moved to itemsSiblings.
                    if (itemIndex == -1)
                    {
                        itemsToMove.Add(element);
                        this.childControls.Remove(element);
                    }
                    // Is an item that is left in the childControls list and index is incremented.
                    else
                    {
                        index++;
                    }
                }
                else
                {
                    itemsToMove.Add(this.childControls[index] as CaptureElement);
                    this.childControls.RemoveAt(index);
                }
            }

            // The base wrapping sees only the real item containers; the other children are added
            // back after it.
            base.WrapGenericItemsControlsItems();

            // Add all items that weren't added as item controls.
            this.childControls.AddRange(itemsToMove);

        }

	}
}
