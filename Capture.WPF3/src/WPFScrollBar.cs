using Capture.DNET11;
using Capture.WPF3;

namespace Capture.WPF3
{
	/// <summary>
	/// Class definition for a WFP ScrollBar
	/// </summary>
    public class WPFScrollBar : WPFRangeBase
	{
		/// <summary>
		/// Constructor for the WPF ScrollBar control wrapper class.
		/// </summary>
		/// <param name="elementInfo">an AutomationElementInfo object that wraps the AutomationElement
		/// for the slider control</param>
		public WPFScrollBar(WPFElementInfo elementInfo): base (elementInfo, "ScrollBar")
		{
		}
	}
}
