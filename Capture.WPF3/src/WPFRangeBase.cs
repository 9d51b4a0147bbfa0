using System;
using System.Windows.Controls.Primitives;

namespace Capture.WPF3
{
	/// <summary>
	/// Class definition for a WFP RangeBase
	/// </summary>
    public class WPFRangeBase : WPFControl
	{
		/// <summary>
		/// Constructor for the WPF RangeBase control wrapper class.
		/// </summary>
		/// <param name="elementInfo">an AutomationElementInfo object that wraps the AutomationElement
		/// for the control</param>
		public WPFRangeBase(WPFElementInfo elementInfo, string archeType)
			: base(elementInfo, archeType)
		{
		}

		/// <summary>
		/// Method to collect information on the control.
		/// This method captures as much data as is possible to gather
		/// on this element and stores off that information for later logging.
		/// </summary>
		/// <param name="captureConfigHandle">the capture configuration object</param>
		/// <returns>0 on success or a negative number on failure</returns>
		public override int CollectInformation(IntPtr captureConfigHandle)
		{
			int result = base.CollectInformation(captureConfigHandle);

			if (result == 0)
            {
                // Casts with as and does not check for null, so this wrapper assumes the element
                // is a RangeBase.
                RangeBase wpfRangeBase = this.elementInfo.FrameworkElement as RangeBase;

                // Values are recorded as the control reports them; no clamping to the range is
                // applied.
                AddProperty("Value", false, wpfRangeBase.Value);
                AddProperty("Maximum Value", false, wpfRangeBase.Maximum);
                AddProperty("Minimum Value", false, wpfRangeBase.Minimum);
			}

			return result;
		}
	}
}
