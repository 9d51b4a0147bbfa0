namespace Capture.WPF3 {
	using System;
	using System.Collections;
	using System.Windows.Controls;
	using Capture.DNET11;

	/// <summary>
	///A WPF RadioButton instance
	/// </summary>
	public class WPFRadioButton : WPFToggleButton {
		/// <summary>
		/// Create the archetyped control using the element info
		/// </summary>
		/// <param name="elementInfo">Source element info</param>
		public WPFRadioButton(WPFElementInfo elementInfo)
			: base(elementInfo, "RadioButton", false /*Can the radio button be reset*/) {
		}

		/// <summary>
		/// Perform control commands
		/// </summary>
		/// <param name="captureConfigHandle">Capture configuration handle</param>
		/// <returns>0 = ok; otherwise error</returns>
		public override int PerformControlCommands(nint captureConfigHandle) {
			int returnCode = base.PerformControlCommands(captureConfigHandle);
			if (returnCode == 0) {
				RadioButton radioButton = elementInfo.FrameworkElement as RadioButton;

				// If a radio button is clicked, it transitions to a "checked" state
				// For support purposes, if it is already in the checked state, then
				// this message is essentially a no-op as there is no equivalent "unchecked" state
				// for the radio button.
				base.AddSupportedControlCommand("Click");
				ArrayList arrayCommands = CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);

				// Only the first "Click" entry is handled; the loop stops after it.
				foreach (ControlCommandInfo commandInfo in arrayCommands) {
					// Based on the command, perform the action
					if (commandInfo.Name == "Click") {
						try {
							// A null IsChecked counts as unchecked, so an indeterminate button is
							// also checked here.
							if (!radioButton.IsChecked.HasValue || !radioButton.IsChecked.Value) {
								radioButton.IsChecked = true;
								// The command is rewritten to "NoOp" only when the state actually
								// changed, so an already checked button leaves it unchanged.
								CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo, "NoOp", "Click", "STRING");
							}
							break;
						} catch (Exception) {
							// An exception while setting the state reports ERROR_CCMD_CLICK_UNKNOWN in place of zero.
							returnCode = ErrorCodes.ERROR_CCMD_CLICK_UNKNOWN;
							break;
						}
					}
				}
			}
			return returnCode;
		}
	}
}
