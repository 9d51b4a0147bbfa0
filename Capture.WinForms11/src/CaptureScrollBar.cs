/*
 * Captures a standalone WinForms scroll bar by loading its visibility, enabled state, screen
 * bounds, range and position into the base's horizontal or vertical scroll-bar state, which is
 * then published as properties.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using Capture.DNET11;

namespace Capture.WinForms11
{
	/// <summary>
	/// Summary description for CaptureScrollBar.
	/// </summary>
    [ComVisible(false)]
	public class CaptureScrollBar : CaptureControl
    {
        public CaptureScrollBar(Control scrollBar)
			:	base(scrollBar, "ScrollBar")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // The base result is not checked: the scroll-bar state is filled and published even
            // when the base fails, and the base code is still returned.
            int retVal = base.CollectInformation(captureConfigHandle);
                        
            ScrollBar scrollBar = this.control as ScrollBar;
            ScrollBarMixin scrollBarMixin = null;
            
            // An HScrollBar uses the horizontal state; any other ScrollBar, such as a VScrollBar,
            // uses the vertical one.
            if(scrollBar as HScrollBar != null)
            {
                scrollBarMixin = this.HorizontalScrollBar;
            }
            else
            {
                scrollBarMixin = this.VerticalScrollBar;
            }

			// Bounds are relative to the parent, so they are converted through the parent into
			// screen coordinates. Without a parent, they stay relative.
			Rectangle screenCoordinate = scrollBar.Bounds;
			if(scrollBar.Parent != null) {
				screenCoordinate = scrollBar.Parent.RectangleToScreen(screenCoordinate);
			}

            scrollBarMixin.SetPropertiesFromState(scrollBar.Visible,
                                                  scrollBar.Enabled,
                                                  screenCoordinate,
                                                  scrollBar.Minimum,
                                                  scrollBar.Maximum,
                                                  scrollBar.Value);
            // Marks the state as belonging to this control rather than to a scroll bar embedded in
            // another control.
            scrollBarMixin.IsStandaloneControl = true;

            // Must run after SetPropertiesFromState so the published properties reflect the values
            // just set.
            this.AddUpdateScrollBarProperties();

            return retVal;
        }
    }
}
