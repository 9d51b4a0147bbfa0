/*
 * Captures a Windows Forms TrackBar as a "Slider" element and supports one control command,
 * SetValue. PerformControlCommands runs before CollectInformation and applies the first SetValue
 * command configured for this control ID to the track bar's Value. CollectInformation then records
 * Value, Minimum, Maximum and Orientation, so the captured value reflects any command just
 * applied.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// CaptureTrackBar documents the state of  the System.Windows.Forms.TrackBar and inherited 
    /// classes.
    /// </summary>
    [ComVisible(false)]
    public class CaptureTrackBar : CaptureControl
    {
        // ------------------
        // Constructors
        // ------------------
        public CaptureTrackBar(Control trackBar) : base(trackBar, "Slider")
        {
        }

        #region CaptureControl Members
        // ------------------
        // CaptureControl Members
        // ------------------
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int retVal = base.CollectInformation(captureConfigHandle);
            if (retVal == 0)
            {
                // Precondition: the wrapped control must be a TrackBar, since the result of 'as'
                // is dereferenced without a null test.
                TrackBar track = control as TrackBar;

                int trackValue = track.Value;
                int trackMaximum = track.Maximum;
                int trackMinimum = track.Minimum;

                // Orientation is stored as the enum name, for example "Horizontal".
                string trackOrientation = track.Orientation.ToString();
                this.AddProperty("Value", false, trackValue);
                this.AddProperty("Maximum Value", false, trackMaximum);
                this.AddProperty("Minimum Value", false, trackMinimum);
                this.AddProperty("Orientation", false, trackOrientation);
            }
            return retVal;
        }

        // ------------------
        // PerformControlCommands
        // ------------------
        // Controls have override behavior, performed BEFORE the other CaptureElements get
        // their CollectInformation called. This is so elements can have behavior to influence
        // their properties that they capture. For example, CaptureTabControl performs TabPage
        // selection behavior.
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int retVal = base.PerformControlCommands(captureConfigHandle);
            if (retVal == 0)
            {
                TrackBar track = this.control as TrackBar; // Verification Type using the 'as' operator.

                // SetValue is registered as supported even when no command is configured.
                this.AddSupportedControlCommand("SetValue");

                ArrayList availableControlCommands =
                    CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);
                // Only the first command named SetValue is processed, because every path through
                // its handling breaks out of the loop. Commands with other names are passed over.
                if (availableControlCommands.Count > 0)
                {
                    foreach (ControlCommandInfo ctlCmd in availableControlCommands)
                    {

                        if (ctlCmd.Name == "SetValue")
                        {
                            string trackBarValue = ctlCmd.Value.ToString();

                            int iTrackBarValue = -1;
                            try
                            {
                                // Example: "7" parses to 7, while "seven" throws FormatException
                                // and "99999999999" throws OverflowException. Both map to the
                                // SETVALUE_ARGS code.
                                iTrackBarValue = int.Parse(trackBarValue.ToString());

                            }
                            catch (ArgumentNullException)
                            {
                                retVal = ErrorCodes.ERROR_CCMD_SETVALUE_ARGS; // Invalid
                            }
                            catch (FormatException)
                            {
                                retVal = ErrorCodes.ERROR_CCMD_SETVALUE_ARGS; // Wrong format
                            }
                            catch (OverflowException)
                            {
                                retVal = ErrorCodes.ERROR_CCMD_SETVALUE_ARGS; // Number out of range
                            }

                            // Exit out if there was an issue with the SetValue value.
                            if (retVal != 0)
                            {
                                break; // out of the ctlCmd loop.
                            }

                            try
                            {
                                // TrackBar.Value throws ArgumentOutOfRangeException, which is an
                                // ArgumentException, for values outside Minimum..Maximum. With a
                                // range of 0..10, 7 succeeds and 15 yields the SETVALUE_RANGE
                                // code.
                                track.Value = iTrackBarValue;
                                // Once the value is set, the configured command is rewritten
                                // through UpdateControlCommand with "NoOp" as its new name.
                                CaptureConfiguration.UpdateControlCommand(captureConfigHandle,
                                    ctlCmd, "NoOp", "SetValue", "STRING");
                                // A successful change returns this nonzero code rather than 0.
                                // Callers that continue only on 0, such as the toolbar button
                                // loop, therefore stop here and receive the restart signal.
                                retVal = ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT;
                                break;
                            }
                            catch (ArgumentException)
                            {
                                retVal = ErrorCodes.ERROR_CCMD_SETVALUE_RANGE;
                                break;
                            }
                            catch (Exception)
                            {
                                // Any other failure while setting the value maps to the
                                // SETVALUE_UNKNOWN code.
                                retVal = ErrorCodes.ERROR_CCMD_SETVALUE_UNKNOWN;
                                break;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        #endregion
    }
}
