/*
 * Captures a WPF ToggleButton's check state and carries out recorded commands on it. Both
 * overrides run the base step first and add their own work only when it returns 0, so any base
 * error code is passed back unchanged. The canBeReset flag, fixed at construction, decides whether
 * "Clear" is both advertised and performed.
 */
using System;
using System.Collections;
using System.Windows.Controls.Primitives;
using Capture.DNET11;

namespace Capture.WPF3
{
    /// <summary>
    /// A WPF ToggleButton: records its checked state and offers "Set", and "Clear" when the button
    /// can be reset to unchecked.
    /// </summary>
    public class WPFToggleButton : WPFButtonBase
    {
        /// <summary>
        /// When false, "Clear" is never advertised, and a recorded "Clear" does not match the
        /// loop's test, so this class leaves it alone.
        /// </summary>
        private readonly bool canBeReset;

        public WPFToggleButton(WPFElementInfo elementInfo, string archetype, bool canBeReset)
            : base(elementInfo, archetype)
        {
            this.canBeReset = canBeReset;
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnCode = base.CollectInformation(captureConfigHandle);
            if (returnCode == 0)
            {
                ToggleButton toggleButton = elementInfo.FrameworkElement as ToggleButton;
                // IsChecked is a nullable bool, so the three states map to two flags: true gives
                // Checked true and Indeterminate false, null gives Checked false and Indeterminate
                // true, and false gives both false.
                AddProperty("Checked", false, toggleButton.IsChecked == true);
                AddProperty("Indeterminate", false, toggleButton.IsChecked == null);
            }

            return returnCode;
        }

        /// <summary>
        /// Only the first "Set" or "Clear" is performed; it is then rewritten to "NoOp" and
        /// CONTROL_COMMAND_PUBLISHED is returned. Other commands, "Click" among them, are left to
        /// the subclasses.
        /// </summary>
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int returnCode = base.PerformControlCommands(captureConfigHandle);
            if (returnCode == 0)
            {
                ToggleButton toggleButton = elementInfo.FrameworkElement as ToggleButton;

                // The supported commands are registered before the recorded ones are read, so
                // "Set" is listed even when no command was recorded.
                AddSupportedControlCommand("Set");
                if (canBeReset)
                {
                    AddSupportedControlCommand("Clear");
                }

                ArrayList commands = CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);
                foreach (ControlCommandInfo commandInfo in commands)
                {
                    // isSet is also the value written: "Set" assigns true and "Clear" assigns
                    // false, so a command never leaves the button indeterminate.
                    bool isSet = commandInfo.Name == "Set";
                    if (isSet || (canBeReset && commandInfo.Name == "Clear"))
                    {
                        try
                        {
                            toggleButton.IsChecked = isSet;
                            // The command is rewritten only after the assignment succeeds. If the
                            // setter throws, the command stays as recorded and the error code
                            // names whichever command failed.
                            CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo, "NoOp", commandInfo.Name, "STRING");
                            returnCode = CaptureErrorCodes.CONTROL_COMMAND_PUBLISHED;
                        }
                        catch (Exception)
                        {
                            returnCode = isSet ? ErrorCodes.ERROR_CCMD_SET_UNKNOWN : ErrorCodes.ERROR_CCMD_CLEAR_UNKNOWN;
                        }
                        // The loop stops at the first match, whether it succeeded or failed.
                        break;
                    }
                }
            }

            return returnCode;
        }
    }
}
