using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Capture.DNET11;

namespace Capture.WPF3
{
    /// <summary>
    /// A WPF ToolBar. Its items become its direct children as menu items: menu items stay as they
    /// are, and any other control is wrapped in a menu item (see WrapChild).
    /// </summary>
    public class WPFToolBar : WPFHeaderedItemsControl
    {
        public WPFToolBar(WPFElementInfo elementInfo)
            : base(elementInfo, "ToolBar")
        {
        }

        protected override string GetItemArchetype()
        {
            return "MenuItem";
        }

        protected override Type[] GetItemTypes()
        {
            return new Type[] { typeof(WPFMenuItem) };
        }

        /// <summary>
        /// The items lie below the panels of the toolbar's template; they are taken out from any
        /// depth and added back as direct children, in order. The items in the overflow panel are
        /// captured with the overflow popup's window.
        /// </summary>
        protected override int DoPostCollectFiltering()
        {
            int returnCode = base.DoPostCollectFiltering();
            if (returnCode == 0)
            {
                ToolBar toolBar = elementInfo.FrameworkElement as ToolBar;
                Predicate<WPFElement> isToolBarItem = delegate(WPFElement descendantWpfElement)
                {
                    return ItemsControl.ItemsControlFromItemContainer(descendantWpfElement.ElementInfo.FrameworkElement) == toolBar;
                };

                List<WPFElement> toolBarItems = new List<WPFElement>(RemoveAllDescendantsByCriteria(isToolBarItem, -1));
                foreach (WPFElement toolBarItem in toolBarItems)
                {
                    if (toolBarItem is WPFMenuItem)
                    {
                        AddChildControl(toolBarItem);
                    }
                    else
                    {
                        AddChildControl(WrapChild(toolBarItem, elementInfo));
                    }
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Wraps a child of a toolbar, menu or submenu in a menu item, as these will not let
        /// anything else be clicked. The menu item holds the child and takes its place, state,
        /// rectangle and text; a Separator gives a separator menu item, a button a command and any
        /// other control a control menu item. The container's element info supplies the snapshot
        /// and window the menu item belongs to.
        /// </summary>
        public static WPFElement WrapChild(CaptureElement child, WPFElementInfo containerElementInfo)
        {
            WPFElement wpfChild = child as WPFElement;
            FrameworkElement childFrameworkElement = wpfChild != null ? wpfChild.ElementInfo.FrameworkElement : containerElementInfo.FrameworkElement;

            WPFElementInfo wrapperElementInfo = new WPFElementInfo(
                containerElementInfo.SnapshotGenerator,
                childFrameworkElement,
                containerElementInfo.WindowFrameworkElement,
                containerElementInfo.WindowHandleInfo,
                child.ControlID + ":MenuItem",
                false);

            WPFWrappedMenuItem wrapper = new WPFWrappedMenuItem(wrapperElementInfo, child);
            wrapper.CollectInformation(IntPtr.Zero);
            return wrapper;
        }

        /// <summary>
        /// The menu item made by WrapChild. It is made after the capture walk, so it fills its
        /// properties from the child's captured ones and not from the target application.
        /// </summary>
        private class WPFWrappedMenuItem : WPFElement
        {
            private readonly CaptureElement child;

            public WPFWrappedMenuItem(WPFElementInfo elementInfo, CaptureElement child)
                : base(elementInfo, "MenuItem")
            {
                this.child = child;
            }

            public override int CollectInformation(IntPtr captureConfigHandle)
            {
                AddChildControl(child);

                string menuItemType = "Control";
                if (child is WPFSeparator)
                {
                    menuItemType = "Separator";
                }
                else if (child is WPFButtonBase)
                {
                    menuItemType = "Command";
                }

                string text = string.Empty;
                CapturedProperty textProperty = child.GetProperty("Text");
                if (textProperty != null && textProperty.PropertyValue != null)
                {
                    text = textProperty.PropertyValue.ToString();
                }

                Rectangle screenRelativeRect = child.GetRectanglePropertyValue("Screen Relative Rectangle", Rectangle.Empty);
                base.AddBaseProperties(
                    child.GetBoolPropertyValue("Enabled", true),
                    child.GetBoolPropertyValue("Visible", false),
                    child.GetBoolPropertyValue("Focused", false),
                    false,
                    screenRelativeRect,
                    screenRelativeRect,
                    false,
                    false);

                AddProperty("Text", false, text);
                AddProperty("MenuItem Type", false, menuItemType);
                AddProperty("Checked", false, child.GetBoolPropertyValue("Checked", false));

                return 0;
            }
        }
    }
}
