namespace Capture.WPF3 {
	/// <summary>
	/// A factory that creates specific kind of WPFElement instances
	/// </summary>
	public interface IWPFElementFactory {
		/// <summary>
		/// Create an instance of WPFElement from an element information instance
		/// </summary>
		/// <param name="elementInfo">The element information to find the created element off of</param>
		/// <returns>The created element if one can be made by this factory, otherwise null</returns>
		WPFElement CreateWPFElement(WPFElementInfo elementInfo);
	}
}
