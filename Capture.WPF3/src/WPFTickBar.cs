using System;
using System.Windows;
using System.Windows.Controls.Primitives;

using Capture.DNET11;

namespace Capture.WPF3
{
	/// <summary>
	/// Class definition for a WPF TickBar
	/// </summary>
    public class WPFTickBar : WPFElement
	{
		/// <summary>
		/// Constructor for the WPF TickBar control wrapper class.
		/// </summary>
		/// <param name="elementInfo">an AutomationElementInfo object that wraps the AutomationElement
		/// for the slider control</param>
		public WPFTickBar(WPFElementInfo elementInfo): base(elementInfo, "GenericControl")
		{
		}

		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			int result = base.CollectInformation(captureConfigHandle);

			if (result == 0)
			{
                // Assumes the wrapped element is a TickBar; any other element type would throw
                // here.
                System.Windows.Controls.Primitives.TickBar wpfTickBar = this.elementInfo.FrameworkElement as TickBar;

                double maxValue = wpfTickBar.Maximum;
                double minValue = wpfTickBar.Minimum;

                AddProperty("Maximum Value", false, maxValue);
                AddProperty("Minimum Value", false, minValue);
			}

			return result;
		}
	}
}
