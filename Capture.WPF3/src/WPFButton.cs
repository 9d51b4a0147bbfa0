namespace Capture.WPF3 {
	using System;
	using System.Collections;
	using System.Windows.Automation.Peers;
	using System.Windows.Automation.Provider;
	using System.Windows.Controls.Primitives;
	using Capture.DNET11;

	/// <summary>
	/// A WPF Button
	/// </summary>
	public class WPFButton : WPFButtonBase {
		/// <summary>
		/// Create the archetyped control using the element info
		/// </summary>
		/// <param name="elementInfo">Source element info</param>
		public WPFButton(WPFElementInfo elementInfo) 
			: base(elementInfo, "PushButton") {
		}

		/// <summary>
		/// Perform control commands
		/// </summary>
		/// <param name="captureConfigHandle">Capture configuration handle</param>
		/// <returns>0 = ok; otherwise error</returns>
		public override int PerformControlCommands(nint captureConfigHandle) {
			// A nonzero code from the base class skips this control's own commands and is passed
			// straight back.
			int returnCode = base.PerformControlCommands(captureConfigHandle);
			if (returnCode == 0) {
				// See if it supports IInvokeProvider (requires inclusion of UIAutomationProvider assembly)
				AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(elementInfo.FrameworkElement);
				// The peer can come back without an invoke pattern; then "Click" is neither
				// advertised nor performed.
				IInvokeProvider invokeProvider = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
				if (invokeProvider != null) {
					base.AddSupportedControlCommand("Click");
					ArrayList arrayCommands = CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);
					// Only the first "Click" entry is acted on; the loop stops after it whether
					// the invoke succeeds or throws.
					foreach (ControlCommandInfo commandInfo in arrayCommands) {
						// Based on the command, call the UIAutomation function to perform the action
						if (commandInfo.Name == "Click") {
							try {
								// Call the UI pattern method to do the action
								invokeProvider.Invoke();
								break;
							} catch (Exception) {
								// A failed invoke reports ERROR_CCMD_CLICK_UNKNOWN to the caller in place of the zero
								// from the base class.
								returnCode = ErrorCodes.ERROR_CCMD_CLICK_UNKNOWN;
								break;
							}
						}
					}
				}
			}
			return returnCode;
		}
	}
}
