/*
 * Builds a ScrollBarMixin from a UI Automation scroll bar and stores it as this element's
 * horizontal or vertical scroll bar. DoPostCollectFiltering adopts the RepeatButton and Thumb
 * grandchildren and chooses the orientation from the bar's shape or from the parts' automation
 * ids. It then maps the range values into integer scroll positions and assigns the rectangles of
 * the arrows, thumb and page regions. TouchesBorder reads the stored bar afterwards, so it depends
 * on filtering having run.
 */
using System.Collections.Generic;
using System.Drawing;
using Capture.DNET11;

namespace Capture.UIA
{
	class UIAScrollBar : UIARangeBase
	{
		/// <summary>
		/// Written only in DoPostCollectFiltering and read through IsVertical.
		/// </summary>
		private ScrollBarMixin.Orientation orientation;

        public UIAScrollBar(UIAElementInfo elementInfo)
			: base(elementInfo, "ScrollBar", false)
		{
		}

		public bool IsVertical
		{
			get
			{
				return (orientation == ScrollBarMixin.Orientation.Vertical);
			}
		}

		/// <summary>
		/// Returns true when the rectangle's matching edges come within 10 pixels of the bar's
		/// edges, excluding exactly 10. For a vertical bar with Right 300, a rectangle with Right
		/// 305 matches and one with Right 310 does not. An empty rectangle always returns false.
		/// </summary>
		public bool TouchesBorder(Rectangle rectangle)
		{
			bool returnValue = false;
			if (rectangle.Width > 0 && rectangle.Height > 0)
			{
				if (IsVertical)
				{
					returnValue = ((rectangle.Right > VerticalScrollBar.ScrollBarRectangle.Right - 10 &&
							 rectangle.Right < VerticalScrollBar.ScrollBarRectangle.Right + 10) ||
							 (rectangle.Left > VerticalScrollBar.ScrollBarRectangle.Left - 10 &&
							  rectangle.Left < VerticalScrollBar.ScrollBarRectangle.Left + 10));
				}
				else
				{
					// A horizontal bar compares the Bottom and Top edges in the same way.
					returnValue = ((rectangle.Bottom > HorizontalScrollBar.ScrollBarRectangle.Bottom - 10 &&
									 rectangle.Bottom < HorizontalScrollBar.ScrollBarRectangle.Bottom + 10) ||
									 (rectangle.Top > HorizontalScrollBar.ScrollBarRectangle.Top - 10 &&
									  rectangle.Top < HorizontalScrollBar.ScrollBarRectangle.Top + 10));
				}
            }
            return returnValue;
		}

		protected override int DoPostCollectFiltering(System.IntPtr captureConfigHandle)
		{
			int rc = base.DoPostCollectFiltering(captureConfigHandle);
			if (rc == 0)
			{
				// The parts are adopted in child order. The slicing below relies on that order.
				List<UIAElement> components = new List<UIAElement>(AdoptGrandChildrenOfAllChildrenByType(
				  new System.Type[]{typeof(UIARepeatButton), typeof(UIAThumb)}));

				// Vertical is the default. A visible bar wider than it is tall becomes horizontal,
				// so a 200 by 17 bar is horizontal.
				orientation = ScrollBarMixin.Orientation.Vertical;
				bool visible = (IsVisible && ScreenRelativeRectangle.Width > 0 && ScreenRelativeRectangle.Height > 0);
				if (visible)
				{
					if (ScreenRelativeRectangle.Width > ScreenRelativeRectangle.Height)
					{
						orientation = ScrollBarMixin.Orientation.Horizontal;
					}
				}
				else
				{
					// empty scroll bar, look at the buttons to decide the orientation of the scrollbar
					bool isHorizontal = (components.FindIndex(delegate(UIAElement se)
					{
						// A hidden or empty bar is horizontal if any part's AutomationId contains
						// "Horizontal", ignoring case.
						return (se.AutomationId.IndexOf("Horizontal", System.StringComparison.OrdinalIgnoreCase) != -1);
					}) != -1);

					if (isHorizontal)
					{
						orientation = ScrollBarMixin.Orientation.Horizontal;
					}
				}

                // create our scroll bar object
                ScrollBarMixin scrollBar = new ScrollBarMixin(orientation, true);

                if (visible)
				{
					int scrollPos = 0;
					int maxScrollPos = 0;
					int minScrollPos = 0;
					int pageSize = 0;
					// A fractional range (max in (0,1], min about 0 or more) is scaled to 0..100.
					// For example, max 1, current 0.25 and large change 0.1 give position 25 and
					// page 10. Any other range is truncated to ints.
					if (maxValue > 0 && maxValue <= 1 && minValue >= -double.Epsilon)
					{
						minScrollPos = 0;
						maxScrollPos = 100;
						scrollPos = (int)((currentValue / maxValue) * 100);
						pageSize = (int)((largeChange / maxValue) * 100);
					}
					else
					{
						scrollPos = (int)currentValue;
						maxScrollPos = (int)maxValue;
						minScrollPos = (int)minValue;
						pageSize = (int)largeChange;
					}

					// With fewer than two parts there is no pair of arrows, so only the bar's
					// overall state is set. The last argument is the range span, max minus min.
					if (components.Count < 2)
					{
						// no child components, just take what is there
						scrollBar.SetPropertiesFromState(visible, IsEnabled, ScreenRelativeRectangle,
														 minScrollPos, maxScrollPos, pageSize, scrollPos,
														 maxScrollPos - minScrollPos);
					}
					else
					{
						// check children list for components we can use.
						// the first and last items will be the two arrow buttons
						// the second item is the page up (left/down) region
						// the second to last item is the page down (right/down) region
						UIAElement topLeftArrow = components[0];
						// The first and last parts are taken as the arrows. The thumb is then
						// picked out by type, and the first two parts left over become the page-up
						// and page-down regions.
						components.RemoveAt(0);
						UIAElement bottomRightArrow = components[components.Count - 1];
						components.RemoveAt(components.Count - 1);

						UIAElement thumb = null;
						int nIndex = components.FindIndex(delegate(UIAElement se)
							{
								return (se is UIAThumb);
							});
						if (nIndex != -1)
						{
							thumb = components[nIndex];
							components.RemoveAt(nIndex);
						}

						UIAElement pageUpLeftRegion = null;
						if (components.Count > 0)
						{
							pageUpLeftRegion = components[0];
							components.RemoveAt(0);
						}
						UIAElement pageDownRightRegion = null;
						if (components.Count > 0)
						{
							pageDownRightRegion = components[0];
							components.RemoveAt(0);
						}

                        scrollBar.ScrollBarRectangle = ScreenRelativeRectangle;
                        scrollBar.ScrollBarVisible = visible;
                        scrollBar.ScrollBarEnabled = IsEnabled;
                        scrollBar.ScrollPos = scrollPos;
                        // The track position is set to the scroll position, since no drag in
                        // progress is captured.
                        scrollBar.ScrollTrackPos = scrollPos;
                        scrollBar.MinScrollPos = minScrollPos;
                        scrollBar.MaxScrollPos = maxScrollPos;
                        scrollBar.PageSize = pageSize;

                        scrollBar.TopLeftArrowRectangle = topLeftArrow.ScreenRelativeRectangle;
						// A part counts as visible only if it reports visible and has a non-empty
						// rectangle. The thumb and page regions follow the same rule.
						scrollBar.TopLeftArrowVisible = (topLeftArrow.IsVisible &&
													 topLeftArrow.ScreenRelativeRectangle.Width > 0 &&
													 topLeftArrow.ScreenRelativeRectangle.Height > 0);
						scrollBar.TopLeftArrowEnabled = topLeftArrow.IsEnabled;

						scrollBar.BottomRightArrowRectangle = bottomRightArrow.ScreenRelativeRectangle;
						scrollBar.BottomRightArrowVisible = (bottomRightArrow.IsVisible &&
															 bottomRightArrow.ScreenRelativeRectangle.Width > 0 &&
															 bottomRightArrow.ScreenRelativeRectangle.Height > 0);
						scrollBar.BottomRightArrowEnabled = bottomRightArrow.IsEnabled;

                        if (thumb != null)
						{
							scrollBar.ThumbRectangle = thumb.ScreenRelativeRectangle;
							scrollBar.ThumbVisible = (thumb.IsVisible &&
													  thumb.ScreenRelativeRectangle.Width > 0 &&
													  thumb.ScreenRelativeRectangle.Height > 0);
							scrollBar.ThumbEnabled = thumb.IsEnabled;
						}
						else
						{
							// A missing thumb or page region is recorded as an empty, hidden and
							// disabled rectangle.
							scrollBar.ThumbRectangle = Rectangle.Empty;
							scrollBar.ThumbVisible = false;
							scrollBar.ThumbEnabled = false;
						}

						if (pageUpLeftRegion != null)
						{
							scrollBar.PageUpLeftRegionRectangle = pageUpLeftRegion.ScreenRelativeRectangle;
							scrollBar.PageUpLeftRegionVisible = (pageUpLeftRegion.IsVisible &&
																 pageUpLeftRegion.ScreenRelativeRectangle.Width > 0 &&
																 pageUpLeftRegion.ScreenRelativeRectangle.Height > 0);
							scrollBar.PageUpLeftRegionEnabled = pageUpLeftRegion.IsEnabled;
						}
						else
						{
							scrollBar.PageUpLeftRegionRectangle = Rectangle.Empty;
							scrollBar.PageUpLeftRegionVisible = false;
							scrollBar.PageUpLeftRegionEnabled = false;
						}

						if (pageDownRightRegion != null)
						{
							scrollBar.PageDownRightRegionRectangle = pageDownRightRegion.ScreenRelativeRectangle;
							scrollBar.PageDownRightRegionVisible = (pageDownRightRegion.IsVisible &&
																 pageDownRightRegion.ScreenRelativeRectangle.Width > 0 &&
																 pageDownRightRegion.ScreenRelativeRectangle.Height > 0);
							scrollBar.PageDownRightRegionEnabled = pageDownRightRegion.IsEnabled;
						}
						else
						{
							scrollBar.PageDownRightRegionRectangle = Rectangle.Empty;
							scrollBar.PageDownRightRegionVisible = false;
							scrollBar.PageDownRightRegionEnabled = false;
						}
					}
				}
				// A hidden bar is still stored in the slot for its orientation, but none of its
				// scroll state is filled in.
				if (scrollBar.IsHorizontal)
				{
					HorizontalScrollBar = scrollBar;
				}
				else
				{
					VerticalScrollBar = scrollBar;
				}

				AddUpdateScrollBarProperties();
			}
			return rc;
		}
	}
}
