/*
 * Captures a WPF Track under the Slider archetype. CollectInformation adds its value, range and
 * orientation after base collection. PerformControlCommands advertises SetValue and applies the
 * first SetValue command found in the configuration, publishing it on success.
 * DoPostCollectFiltering calls AdoptGrandChildrenOfAllChildrenByType for repeat-button and thumb
 * children. Each step runs only when the base call reports no error.
 */
using System;
using System.Collections;
using Capture.DNET11;

namespace Capture.WPF3 
{
    /// <summary>
    /// WPF Capture System.Windows.Controls.Primitives.Track Slider control.
    /// </summary>
    public class WPFTrack : WPFElement
    {
        public WPFTrack(WPFElementInfo elementInfo) : base(elementInfo, "Slider")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int captureErrorCode = base.CollectInformation(captureConfigHandle);
            if(captureErrorCode == CaptureEvents.NO_ERROR)
            {
                System.Windows.Controls.Primitives.Track msTracker = elementInfo.FrameworkElement as System.Windows.Controls.Primitives.Track;
                double value = msTracker.Value;
                double max = msTracker.Maximum;
                double min = msTracker.Minimum;
                // Orientation is reported by its enum name, such as Horizontal or Vertical; the
                // numeric values are reported as doubles unchanged.
                string orient = msTracker.Orientation.ToString();
                
                AddProperty("Value", false, value);
                AddProperty("Maximum Value", false, max);
                AddProperty("Minimum Value", false, min);
                AddProperty("Orientation", false, orient);
            }
            return captureErrorCode;
        }

        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int captureErrorCode = base.PerformControlCommands(captureConfigHandle);
            if(captureErrorCode == CaptureEvents.NO_ERROR)
            {
                System.Windows.Controls.Primitives.Track msTracker = elementInfo.FrameworkElement as System.Windows.Controls.Primitives.Track;
                AddSupportedControlCommand("SetValue");

                ArrayList commands = CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);
                if(commands.Count > 0)
                {
                    // Commands other than SetValue are ignored, and every path through a SetValue
                    // entry breaks the loop, so only the first one is applied; with none, the
                    // method returns NO_ERROR.
                    foreach(ControlCommandInfo ci in commands)
                    {
                        if(ci.Name == "SetValue")
                        {
                            string valueText = ci.Value.ToString();
                            double newValue = -1;

                            try
                            {
                                // The value is taken as text and parsed with double.Parse, which
                                // uses the current culture, so a value like abc fails with
                                // FormatException and yields INVALID_SETSCROLLBAR_VALUE without
                                // touching the control.
                                newValue = double.Parse(valueText.ToString());
                            }
                            catch(System.ArgumentNullException)
                            {
                                captureErrorCode = CaptureErrorCodes.INVALID_SETSCROLLBAR_VALUE;
                            }
                            catch(System.FormatException)
                            {
                                captureErrorCode = CaptureErrorCodes.INVALID_SETSCROLLBAR_VALUE;
                            }
                            catch(System.OverflowException)
                            {
                                captureErrorCode = CaptureErrorCodes.INVALID_SETSCROLLBAR_VALUE;
                            }
                            // A parse failure stops here, so the control keeps its value and the
                            // command is not published.
                            if(captureErrorCode != CaptureEvents.NO_ERROR)
                            {
                                break;
                            }
                            try
                            {
                                // The command is handed to UpdateControlCommand with NoOp, and
                                // CONTROL_COMMAND_PUBLISHED is returned, only after the new value
                                // is assigned without an exception.
                                msTracker.Value = newValue;
                                    
                                CaptureConfiguration.UpdateControlCommand(captureConfigHandle, ci, "NoOp", "SetValue", "STRING");
                                captureErrorCode = CaptureErrorCodes.CONTROL_COMMAND_PUBLISHED;
                                break;
                            }
                            catch(System.ArgumentException)
                            {
                                // An ArgumentException from the setter is reported as
                                // READ_ONLY_SETSCROLLBAR, and any other exception as
                                // UNKNOWN_EXCEPTION_SETSCROLLBAR.
                                captureErrorCode = CaptureErrorCodes.READ_ONLY_SETSCROLLBAR;
                                break;
                            }
                            catch(Exception)
                            {
                                captureErrorCode = CaptureErrorCodes.UNKNOWN_EXCEPTION_SETSCROLLBAR;
                                break;
                            }
                        }
                    }
                }
            }
            return captureErrorCode;
        }

        protected override int DoPostCollectFiltering()
        {
            int captureErrorCode = base.DoPostCollectFiltering();
            if(captureErrorCode == CaptureErrorCodes.NO_ERROR)
            { 
                // Runs only when base filtering reports NO_ERROR; repeat-button children are
                // passed before thumb children.
                AdoptGrandChildrenOfAllChildrenByType(typeof(WPFRepeatButton));
                AdoptGrandChildrenOfAllChildrenByType(typeof(WPFThumb));
            }
            return captureErrorCode;
        }
    }
}
