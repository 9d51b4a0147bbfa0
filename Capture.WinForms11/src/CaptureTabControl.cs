#region Description
/********************************************************
* CaptureTabControl                                     *
*                                                       *
* Encapsulation of the .NET winforms TabControl widget  *
* to work with Capture.                                 *
*********************************************************/
#endregion
#region Using Directives

using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Capture.DNET11;

#endregion

namespace Capture.WinForms11
{
	/// <summary>
	/// Summary description for CaptureTabControl.
	/// </summary>
	[ComVisible(false)]
    public class CaptureTabControl : CaptureControl
    {
		/// <summary>
		/// Cleared and filled again on every CollectInformation call.
		/// </summary>
		protected ArrayList tabItems  = new ArrayList();

		/// <summary>
		/// Reports a tab control as a "TabBar" element.
		/// </summary>
		public CaptureTabControl(Control tabBar)
            :   base(tabBar, "TabBar")
		{
		}

        /// <summary>
        /// Builds one tab item per tab whose native rectangle can be read, and unions those
        /// rectangles into the item area. The area is clipped to the client rectangle and, when a
        /// visible scroll up-down child exists, trimmed away from it; the up-down is also published
        /// as scroll-bar state.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
        	int nRetVal = base.CollectInformation(captureConfigHandle);

			if(nRetVal == CaptureApi.kNoCaptureAgentError)
			{
				TabControl tabControl	= control as TabControl;

				// SelectedIndex is -1 when no tab is selected, so no tab item is marked checked.
				int selectedIndex		= tabControl.SelectedIndex;
				string selectedText		= string.Empty;
                TabPage tabPage         = tabControl.SelectedTab;
                if(tabPage != null)
                {
				    selectedText = tabPage.Text;
                }

				bool clickThrough		= false;
				// A fixed string, reported under "UseFabricatedAsProperty".
				string searchPath		= "Tab List" ;

				// Starts Empty; stays Empty if no tab rectangle can be read.
				Rectangle itemAreaRectangle = Rectangle.Empty;
				// Clearing before the rebuild keeps repeated calls from writing the same tabs
				// twice.
				this.tabItems.Clear();

                // We need to enumerate from tabcontrol specific info.
                int tabCount				= tabControl.TabCount;
				for(int i = 0; i < tabCount; i ++)
                {
                    TabPage currentTabPage	= tabControl.TabPages[i];

					if(currentTabPage != null)
					{
						Rectangle tabRectangle = Rectangle.Empty;
						// Tabs whose rectangle the native call cannot return are left out of both
						// the item list and the item area.
						if(NativeUtils.TabCtrlGetItemRect(tabControl.Handle, i, ref tabRectangle))
						{
							tabRectangle	= tabControl.RectangleToScreen(tabRectangle);
							// The first rectangle is taken as is, because Rectangle.Union with
							// Empty would stretch the area to include (0,0). Example: tabs at
							// (100,50,60,20) and (160,50,60,20) give (100,50,120,20).
							itemAreaRectangle	= itemAreaRectangle.IsEmpty ? tabRectangle : Rectangle.Union(itemAreaRectangle, tabRectangle); 
							// A tab is reported as checked when its index equals SelectedIndex.
							CaptureTabItem tabItem = new CaptureTabItem(this.controlID,
							                                            currentTabPage.Text,
							                                            i,
							                                            tabRectangle,
							                                            i == selectedIndex, // checked
							                                            currentTabPage.Focused);
							this.tabItems.Add(tabItem);
						}
					}
                }

				// Clip the itemAreaRectangle to the client rectangle of the control		
				Rectangle clientRectangle = tabControl.RectangleToScreen(tabControl.ClientRectangle);
				// Intersect returns Empty when the union lies completely outside the client
				// rectangle.
				itemAreaRectangle		= Rectangle.Intersect(itemAreaRectangle, clientRectangle);

				// Use the "msctls_updown32" window class to find the increment/decrement buttons - if they exist
				IntPtr upDownWindowHandle = WindowHandleInfo.FindFirstChildWithWindowClass(tabControl.Handle, "msctls_updown32");
				// The up-down child is found by window class only; without one, the area is
				// neither trimmed nor given scroll-bar state.
				if(upDownWindowHandle != IntPtr.Zero)
				{
					UpDownWindowHandleInfo wi = new UpDownWindowHandleInfo(upDownWindowHandle);
					if(wi.IsVisible)
					{
						// A zero-sized up-down is ignored, just like a hidden one.
						if(wi.ScreenRelativeCoordinates.Width > 0 && wi.ScreenRelativeCoordinates.Height > 0)
						{
							// The trim runs before the scroll-bar state is set and uses the same
							// up-down rectangle.
							itemAreaRectangle = this.TrimItemAreaRectangle(itemAreaRectangle, wi.IsHorizontal, wi.ScreenRelativeCoordinates);
							
							ScrollBarMixin scrollBarMixin = null;
							// The up-down's orientation selects which of the two scroll-bar states
							// receives its range and position.
							if(wi.IsHorizontal)
							{
								scrollBarMixin = this.HorizontalScrollBar;
							}
							else
							{
								scrollBarMixin = this.VerticalScrollBar;
							}

							scrollBarMixin.SetPropertiesFromState(wi.IsVisible,
							                                      wi.Enabled,
							                                      wi.ScreenRelativeCoordinates,
							                                      wi.MinValue,
							                                      wi.MaxValue,
							                                      wi.Value);
							// Publishes the scroll-bar state only after it has been filled from
							// the up-down.
							this.AddUpdateScrollBarProperties();
						}
					}
				}

                this.AddProperty("Selected Index", false, selectedIndex);
                this.AddProperty("Text", false, selectedText);
				this.AddProperty("Click Through", true, clickThrough);
				this.AddProperty("UseFabricatedAsProperty", true, searchPath);
                this.AddProperty("Item Area Rectangle", false, itemAreaRectangle);
            }

            return nRetVal;
        }
        
        /// <summary>
        /// Writes the base's children first, then the tab items in tab order.
        /// </summary>
        public override void WriteChildren(IntPtr stream)
		{
            base.WriteChildren(stream);

	        foreach(CaptureTabItem tabItem in tabItems)
	        {
				tabItem.WriteObject(stream);
	        }
		}
        
        /// <summary>
        /// Keeps the part of the item area before the up-down (left of it, or above it when
        /// vertical), or else the part after it; if both overlap it or are empty, returns the area
        /// unchanged.
        /// </summary>
        private Rectangle TrimItemAreaRectangle(Rectangle itemAreaRectangle, bool isHorizontal, Rectangle upDownControlRectangle)
        {
            Rectangle testRectangle = Rectangle.Empty ;
            if(isHorizontal == true)
            {
                // Example: an item area from X=0 to 300 with an up-down from X=260 to 300 gives
                // the area from 0 to 259.
                testRectangle = Rectangle.FromLTRB(itemAreaRectangle.Left, // left
                                                   itemAreaRectangle.Top, // top
                                                   upDownControlRectangle.Left - 1, // right
                                                   itemAreaRectangle.Bottom) ; // bottom

                // This also rejects an up-down that sits at or before the area's left edge, where
                // the width becomes zero or negative.
                if(testRectangle.IntersectsWith(upDownControlRectangle) || testRectangle.Height <= 0 || testRectangle.Width <= 0)
                {
                    testRectangle = Rectangle.FromLTRB(upDownControlRectangle.Right + 1, // left
                                                       itemAreaRectangle.Top, // top
                                                       itemAreaRectangle.Right, // right
                                                       itemAreaRectangle.Bottom) ; // bottom
                }

                if(testRectangle.IntersectsWith(upDownControlRectangle) || testRectangle.Height <= 0 || testRectangle.Width <= 0)
                {
                    // When neither side is usable, the untrimmed area is returned.
                    testRectangle = itemAreaRectangle ;
                }
            }
            else
            {
                // For a vertical up-down, the area is cut off one pixel above its top.
                testRectangle = Rectangle.FromLTRB(itemAreaRectangle.Left, // left
                                                   itemAreaRectangle.Top, // top
                                                   itemAreaRectangle.Right, // right
                                                   upDownControlRectangle.Top - 1) ; // bottom

                if(testRectangle.IntersectsWith(upDownControlRectangle) || testRectangle.Height <= 0 || testRectangle.Width <= 0)
                {
                    testRectangle = Rectangle.FromLTRB(itemAreaRectangle.Left, // left
                                                       upDownControlRectangle.Bottom + 1, // top
                                                       itemAreaRectangle.Right, // right
                                                       itemAreaRectangle.Bottom) ; // bottom
                }

                if(testRectangle.IntersectsWith(upDownControlRectangle) || testRectangle.Height <= 0 || testRectangle.Width <= 0)
                {
                    // When neither side is usable, the untrimmed area is returned, as in the
                    // horizontal case.
                    testRectangle = itemAreaRectangle ;
                }
            }
            return testRectangle ;
        }
    }
}
