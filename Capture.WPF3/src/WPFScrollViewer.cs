using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Capture.DNET11;

namespace Capture.WPF3
{
    /// <summary>
    /// A WPF ScrollViewer. Its viewport is the client area and its two scroll bars are read from
    /// its template; an element whose template holds a ScrollViewer takes both from it (see
    /// WPFElement.GetCorrespondingScrollViewer).
    /// </summary>
    public class WPFScrollViewer : WPFContentControl
    {
        private Rectangle scrollViewerClientRectangle = Rectangle.Empty;
        private System.Drawing.Point[] scrollViewerClientPolygon = new System.Drawing.Point[0];

        public WPFScrollViewer(WPFElementInfo elementInfo)
            : base(elementInfo, "GenericControl")
        {
        }

        /// <summary>
        /// Whether the content of this viewer holds the items host panel of the control whose
        /// template the viewer belongs to, as in a ListBox, a menu or a ComboBox drop-down.
        /// </summary>
        public bool ContainsItemsHostPanel
        {
            get
            {
                DependencyObject templatedParent = elementInfo.FrameworkElement.TemplatedParent;
                DependencyObject itemsHostPanel = FindFirstInVisualTreeByFunc(elementInfo.FrameworkElement, delegate(DependencyObject candidate)
                {
                    Panel panel = candidate as Panel;
                    return panel != null && panel.IsItemsHost && templatedParent != null && ItemsControl.GetItemsOwner(panel) == templatedParent;
                });
                return itemsHostPanel != null;
            }
        }

        /// <summary>
        /// The screen rectangle of the viewport, without the scroll bars.
        /// </summary>
        public Rectangle ScrollViewerClientRectangle
        {
            get { return scrollViewerClientRectangle; }
        }

        public System.Drawing.Point[] ScrollViewerClientPolygon
        {
            get { return scrollViewerClientPolygon; }
        }

        /// <summary>
        /// The viewer is its own corresponding scroll viewer: the viewport and the scroll bars are
        /// read here, when the base collection asks for them.
        /// </summary>
        protected override WPFScrollViewer GetCorrespondingScrollViewer(IntPtr captureConfigHandle)
        {
            ScrollViewer scrollViewer = elementInfo.FrameworkElement as ScrollViewer;

            scrollViewerClientRectangle = Rectangle.Empty;
            scrollViewerClientPolygon = new System.Drawing.Point[0];
            FrameworkElement scrollContentPresenter = FindTemplatePart(scrollViewer, "PART_ScrollContentPresenter");
            if (scrollContentPresenter == null)
            {
                scrollContentPresenter = FindFirstInVisualTree<ScrollContentPresenter>(scrollViewer);
            }
            if (scrollContentPresenter != null)
            {
                scrollViewerClientRectangle = GetScreenRelativeRectangleAndPolygon(scrollContentPresenter, elementInfo.WindowFrameworkElement, ref scrollViewerClientPolygon);
            }

            VerticalScrollBar = CollectScrollBar(scrollViewer, ScrollBarMixin.Orientation.Vertical);
            HorizontalScrollBar = CollectScrollBar(scrollViewer, ScrollBarMixin.Orientation.Horizontal);

            return this;
        }

        /// <summary>
        /// Positions are the viewer's offsets, from 0 to its scrollable extent, with the viewport
        /// as page size; they count items where the content scrolls by items. Parts of a hidden
        /// scroll bar are not read.
        /// </summary>
        private ScrollBarMixin CollectScrollBar(ScrollViewer scrollViewer, ScrollBarMixin.Orientation orientation)
        {
            bool isVertical = orientation == ScrollBarMixin.Orientation.Vertical;
            ScrollBarMixin scrollBarMixin = new ScrollBarMixin(orientation, false);

            ScrollBar scrollBar = FindTemplatePart(scrollViewer, isVertical ? "PART_VerticalScrollBar" : "PART_HorizontalScrollBar") as ScrollBar;
            Visibility visibility = isVertical ? scrollViewer.ComputedVerticalScrollBarVisibility : scrollViewer.ComputedHorizontalScrollBarVisibility;
            if (scrollBar != null && visibility == Visibility.Visible)
            {
                System.Drawing.Point[] polygon = new System.Drawing.Point[0];
                scrollBarMixin.ScrollBarVisible = true;
                scrollBarMixin.ScrollBarEnabled = scrollBar.IsEnabled;
                scrollBarMixin.ScrollBarRectangle = GetScreenRelativeRectangleAndPolygon(scrollBar, elementInfo.WindowFrameworkElement, ref polygon);
                scrollBarMixin.MinScrollPos = 0;
                scrollBarMixin.MaxScrollPos = (int)(isVertical ? scrollViewer.ScrollableHeight : scrollViewer.ScrollableWidth);
                scrollBarMixin.PageSize = (int)(isVertical ? scrollViewer.ViewportHeight : scrollViewer.ViewportWidth);
                scrollBarMixin.ScrollPos = (int)(isVertical ? scrollViewer.VerticalOffset : scrollViewer.HorizontalOffset);
                scrollBarMixin.ScrollTrackPos = scrollBarMixin.ScrollPos;
                scrollBarMixin.ScrollBarPolygon = polygon;

                FrameworkElement part = FindLineButton(scrollBar, isVertical ? ScrollBar.LineUpCommand : ScrollBar.LineLeftCommand);
                scrollBarMixin.TopLeftArrowVisible = IsPartVisible(part);
                scrollBarMixin.TopLeftArrowEnabled = part != null && part.IsEnabled;
                scrollBarMixin.TopLeftArrowRectangle = GetPartRectangle(part, ref polygon);
                scrollBarMixin.TopLeftArrowPolygon = polygon;

                part = FindLineButton(scrollBar, isVertical ? ScrollBar.LineDownCommand : ScrollBar.LineRightCommand);
                scrollBarMixin.BottomRightArrowVisible = IsPartVisible(part);
                scrollBarMixin.BottomRightArrowEnabled = part != null && part.IsEnabled;
                scrollBarMixin.BottomRightArrowRectangle = GetPartRectangle(part, ref polygon);
                scrollBarMixin.BottomRightArrowPolygon = polygon;

                Track track = scrollBar.Track;

                part = track != null ? track.DecreaseRepeatButton : null;
                scrollBarMixin.PageUpLeftRegionVisible = IsPartVisible(part);
                scrollBarMixin.PageUpLeftRegionEnabled = part != null && part.IsEnabled;
                scrollBarMixin.PageUpLeftRegionRectangle = GetPartRectangle(part, ref polygon);
                scrollBarMixin.PageUpLeftRegionPolygon = polygon;

                part = track != null ? track.Thumb : null;
                scrollBarMixin.ThumbVisible = IsPartVisible(part);
                scrollBarMixin.ThumbEnabled = part != null && part.IsEnabled;
                scrollBarMixin.ThumbRectangle = GetPartRectangle(part, ref polygon);
                scrollBarMixin.ThumbPolygon = polygon;

                part = track != null ? track.IncreaseRepeatButton : null;
                scrollBarMixin.PageDownRightRegionVisible = IsPartVisible(part);
                scrollBarMixin.PageDownRightRegionEnabled = part != null && part.IsEnabled;
                scrollBarMixin.PageDownRightRegionRectangle = GetPartRectangle(part, ref polygon);
                scrollBarMixin.PageDownRightRegionPolygon = polygon;
            }

            return scrollBarMixin;
        }

        private static FrameworkElement FindTemplatePart(Control control, string partName)
        {
            FrameworkElement part = null;
            if (control.Template != null)
            {
                part = control.Template.FindName(partName, control) as FrameworkElement;
            }

            return part;
        }

        /// <summary>
        /// The arrow buttons of a scroll bar template are the repeat buttons bound to its line
        /// commands.
        /// </summary>
        private static RepeatButton FindLineButton(ScrollBar scrollBar, RoutedCommand lineCommand)
        {
            return FindFirstInVisualTreeByFunc(scrollBar, delegate(DependencyObject candidate)
            {
                RepeatButton repeatButton = candidate as RepeatButton;
                return repeatButton != null && repeatButton.Command == lineCommand;
            }) as RepeatButton;
        }

        /// <summary>
        /// A page region shrinks to nothing when the thumb reaches its end, and then counts as not
        /// visible.
        /// </summary>
        private static bool IsPartVisible(FrameworkElement part)
        {
            return part != null && part.IsVisible && part.ActualWidth > 0 && part.ActualHeight > 0;
        }

        private Rectangle GetPartRectangle(FrameworkElement part, ref System.Drawing.Point[] polygon)
        {
            Rectangle rectangle = Rectangle.Empty;
            polygon = new System.Drawing.Point[0];
            if (part != null)
            {
                rectangle = GetScreenRelativeRectangleAndPolygon(part, elementInfo.WindowFrameworkElement, ref polygon);
            }

            return rectangle;
        }
    }
}
