namespace Capture.WPF3 {
	using System.Windows.Controls;
	using Capture.DNET11;

	/// <summary>
	/// A WPF ProgressBar control
	/// </summary>
	public class WPFProgressBar : WPFRangeBase {
		/// <summary>
		/// Create the archetyped control using the element info
		/// </summary>
		/// <param name="elementInfo">Source element info</param>
		public WPFProgressBar(WPFElementInfo elementInfo)
			: base(elementInfo, "ProgressBar") {
		}
	}
}
