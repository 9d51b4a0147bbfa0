/*
 * Wraps a UI Automation progress bar as a ProgressBar range element.
 */
using Capture.DNET11;

namespace Capture.UIA
{
	class UIAProgressBar : UIARangeBase
	{
		public UIAProgressBar(UIAElementInfo elementInfo)
			: base(elementInfo, "ProgressBar", true)
		{
		}
	}
}
