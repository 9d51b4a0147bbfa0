using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

using Capture.DNET11;

namespace Capture.WPF3
{
	/// <summary>
	/// Class definition for a WPF InkCanvas
	/// </summary>
    public class WPFInkCanvas : WPFElement
	{
		/// <summary>
		/// Constructor for the WPF InkCanvas control wrapper class.
		/// </summary>
		/// <param name="elementInfo">an AutomationElementInfo object that wraps the AutomationElement
		/// for the inkcanvas control</param>
		public WPFInkCanvas(WPFElementInfo elementInfo): base(elementInfo, "GenericControl")
		{
		}
	}
}
