using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
    /// <summary>
    /// State of one scroll bar and its parts: the whole bar, the two arrows, the two page regions
    /// and the thumb. The top/left members stand for the left parts of a horizontal bar, the
    /// bottom/right members for its right parts.
    /// </summary>
    [ComVisible(false)]
    public class ScrollBarMixin
    {
        public enum Orientation
        {
            Horizontal,
            Vertical
        }

        private Orientation scrollBarOrientation;

        public ScrollBarMixin(Orientation orientation, bool isStandaloneControl)
        {
            this.scrollBarOrientation = orientation;
            this.IsStandaloneControl = isStandaloneControl;
        }

        public Orientation ScrollBarOrientation
        {
            get { return this.scrollBarOrientation; }
        }

        public bool IsHorizontal
        {
            get { return this.scrollBarOrientation == Orientation.Horizontal; }
        }

        /// <summary>
        /// A stand-alone scroll bar control shows its scroll positions; a control's own bars keep
        /// them hidden.
        /// </summary>
        public bool IsStandaloneControl { get; set; }

        public bool ScrollBarVisible { get; set; }
        public bool ScrollBarEnabled { get; set; }
        public Rectangle ScrollBarRectangle { get; set; }
        public Point[] ScrollBarPolygon { get; set; }

        public int MinScrollPos { get; set; }
        public int MaxScrollPos { get; set; }
        public int PageSize { get; set; }
        public int ScrollPos { get; set; }
        public int ScrollTrackPos { get; set; }

        public bool TopLeftArrowVisible { get; set; }
        public bool TopLeftArrowEnabled { get; set; }
        public Rectangle TopLeftArrowRectangle { get; set; }
        public Point[] TopLeftArrowPolygon { get; set; }

        public bool PageUpLeftRegionVisible { get; set; }
        public bool PageUpLeftRegionEnabled { get; set; }
        public Rectangle PageUpLeftRegionRectangle { get; set; }
        public Point[] PageUpLeftRegionPolygon { get; set; }

        public bool ThumbVisible { get; set; }
        public bool ThumbEnabled { get; set; }
        public Rectangle ThumbRectangle { get; set; }
        public Point[] ThumbPolygon { get; set; }

        public bool PageDownRightRegionVisible { get; set; }
        public bool PageDownRightRegionEnabled { get; set; }
        public Rectangle PageDownRightRegionRectangle { get; set; }
        public Point[] PageDownRightRegionPolygon { get; set; }

        public bool BottomRightArrowVisible { get; set; }
        public bool BottomRightArrowEnabled { get; set; }
        public Rectangle BottomRightArrowRectangle { get; set; }
        public Point[] BottomRightArrowPolygon { get; set; }

        /// <summary>
        /// Sets the state of a bar that has no page size, such as a scroll bar control or an
        /// up-down control; the tracking position is the scroll position.
        /// </summary>
        public void SetPropertiesFromState(bool visible, bool enabled, Rectangle rect, int minScrollPos, int maxScrollPos, int scrollPos)
        {
            SetPropertiesFromState(visible, enabled, rect, minScrollPos, maxScrollPos, 0, scrollPos, scrollPos);
        }

        /// <summary>
        /// Sets the state from the scroll values (as in a SCROLLINFO) and derives the rectangles of
        /// the arrows, page regions and thumb from the bar rectangle. The arrows are square, the
        /// thumb is as long as the page's share of the track, or as an arrow when there is no page
        /// size.
        /// </summary>
        public void SetPropertiesFromState(bool visible, bool enabled, Rectangle rect, int minScrollPos, int maxScrollPos, int pageSize, int scrollPos, int scrollTrackPos)
        {
            this.ScrollBarVisible = visible;
            this.ScrollBarEnabled = enabled;
            this.ScrollBarRectangle = rect;
            this.MinScrollPos = minScrollPos;
            this.MaxScrollPos = maxScrollPos;
            this.PageSize = pageSize;
            this.ScrollPos = scrollPos;
            this.ScrollTrackPos = scrollTrackPos;

            bool horizontal = this.IsHorizontal;
            int length = horizontal ? rect.Width : rect.Height;
            int thickness = horizontal ? rect.Height : rect.Width;
            int arrowLength = Math.Max(0, Math.Min(thickness, length / 2));
            int trackLength = Math.Max(0, length - 2 * arrowLength);

            int range = maxScrollPos - minScrollPos + 1;
            int thumbLength = arrowLength;
            if (pageSize > 0 && range > 0)
            {
                thumbLength = (int)((long)trackLength * pageSize / range);
            }
            thumbLength = Math.Min(trackLength, Math.Max(thumbLength, Math.Min(arrowLength / 2, trackLength)));

            int travel = range - Math.Max(pageSize, 1);
            int thumbOffset = 0;
            if (travel > 0)
            {
                int position = Math.Max(0, Math.Min(travel, scrollPos - minScrollPos));
                thumbOffset = (int)((long)(trackLength - thumbLength) * position / travel);
            }

            int trackStart = arrowLength;
            int thumbStart = trackStart + thumbOffset;
            int thumbEnd = thumbStart + thumbLength;
            int trackEnd = length - arrowLength;

            this.TopLeftArrowRectangle = Part(rect, 0, arrowLength);
            this.PageUpLeftRegionRectangle = Part(rect, trackStart, thumbStart);
            this.ThumbRectangle = Part(rect, thumbStart, thumbEnd);
            this.PageDownRightRegionRectangle = Part(rect, thumbEnd, trackEnd);
            this.BottomRightArrowRectangle = Part(rect, trackEnd, length);

            bool scrollable = enabled && travel > 0;
            this.TopLeftArrowVisible = visible && arrowLength > 0;
            this.TopLeftArrowEnabled = enabled;
            this.BottomRightArrowVisible = visible && arrowLength > 0;
            this.BottomRightArrowEnabled = enabled;
            this.ThumbVisible = visible && scrollable && thumbLength > 0;
            this.ThumbEnabled = scrollable;
            this.PageUpLeftRegionVisible = visible && scrollable && thumbStart > trackStart;
            this.PageUpLeftRegionEnabled = scrollable;
            this.PageDownRightRegionVisible = visible && scrollable && trackEnd > thumbEnd;
            this.PageDownRightRegionEnabled = scrollable;
        }

        /// <summary>
        /// The part of the bar between two offsets along its length.
        /// </summary>
        private Rectangle Part(Rectangle rect, int start, int end)
        {
            if (this.IsHorizontal)
            {
                return Rectangle.FromLTRB(rect.Left + start, rect.Top, rect.Left + end, rect.Bottom);
            }
            return Rectangle.FromLTRB(rect.Left, rect.Top + start, rect.Right, rect.Top + end);
        }
    }
}
