using System.Windows;
using System.Windows.Controls;

using Capture.DNET2;
using Capture.WPF3;

namespace Capture.WPF3
{
	/// <summary>
	/// Class definition for a WPF Slider
	/// </summary>
    public class WPFSlider : WPFRangeBase
	{
		/// <summary>
		/// Constructor for the WPF Slider control wrapper class.
		/// </summary>
		/// <param name="elementInfo">an AutomationElementInfo object that wraps the AutomationElement
		/// for the slider control</param>
		public WPFSlider(WPFElementInfo elementInfo): base (elementInfo, "Slider")
		{
		}
	}
}
