namespace Capture.WPF3 {
	/// <summary>
	/// Interface indicating the the WPF element "owns" a Popup within the UI - such as a submenu
	/// </summary>
	public interface IPopupOwner {
		/// <summary>
		/// Set the popup that is owned as the popup needed by the "owner"
		/// </summary>
		/// <param name="popup">The popup element</param>
		/// <returns>0 = OK; != 0 is error</returns>
		int SetPopup(WPFPopup popup);
	}
}
