/*
 * Records a WinForms DateTimePicker for capture: its value as date, time and text, and its allowed
 * range. It also adds a synthetic check-box child when the check box is shown, and the native
 * up-down window found among its child windows. Base collection must succeed before any of this is
 * added, and the up-down child's own error code becomes the method's result.
 * PerformControlCommands applies date, time and combined date-time commands by assigning Value,
 * filling the part not supplied from the picker's current value. A command that succeeds is
 * rewritten as a no-op so it is not replayed, and child windows are not written again by the
 * generic path.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Capture DateTimePicker.
    /// </summary>
    [ComVisible(false)]
    public class CaptureDateTimePicker : CaptureControl
    {
        /// <summary>
        /// Passes the control and the "DateTimePicker" type name to the base; the control must be a
        /// DateTimePicker, since CollectInformation casts it.
        /// </summary>
        public CaptureDateTimePicker(System.Windows.Forms.Control dateTimePicker)
            : base(dateTimePicker, "DateTimePicker")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int nError = base.CollectInformation(captureConfigHandle);
            // Nothing below runs when base collection failed, so the base error is returned
            // unchanged.
            if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
            {
                DateTimePicker dateTimePicker = (DateTimePicker)control;

                // Date, minimum and maximum use the short date format and time uses the long time
                // format, all from the current culture, so the captured strings vary with regional
                // settings.
                string date = dateTimePicker.Value.ToShortDateString();
                string time = dateTimePicker.Value.ToLongTimeString();
                string dateTime = dateTimePicker.Value.ToString();
                string text = dateTimePicker.Text;
                string minDate = dateTimePicker.MinDate.ToShortDateString();
                string maxDate = dateTimePicker.MaxDate.ToShortDateString();

                base.AddProperty(Constants.PROPERTY_DATE, false, date);
                base.AddProperty(Constants.PROPERTY_TIME, false, time);
                base.AddProperty(Constants.PROPERTY_TEXT, false, text);
                base.AddProperty(Constants.PROPERTY_MINIMUM_DATE, false, minDate);
                base.AddProperty(Constants.PROPERTY_MAXIMUM_DATE, false, maxDate);

                // Collect the CheckButton child control (1).
                CaptureDateTimePickerCheckBox childControl1 = new CaptureDateTimePickerCheckBox(dateTimePicker, base.ControlID);
                // The check box element is built every time but is only added when visible; it
                // needs no CollectInformation call because its constructor fills in all its
                // properties.
                if (childControl1.Visible)
                {
                    AddChildControl(childControl1);
                }

                // Collect the UpDown child control (2).
                IntPtr childWindowHandle = WindowHandleInfo.FindFirstChildWithWindowClass(this.control.Handle, Constants.WC_WIN32_UPDOWN_CLASS);
                // When no child window of the up-down class exists, this step is skipped and
                // nError stays as the base result.
                if (childWindowHandle != IntPtr.Zero)
                {
                    UpDownWindowHandleInfo childHandleInfo = new UpDownWindowHandleInfo(childWindowHandle);
                    if (childHandleInfo.IsVisible)
                    {
                        CaptureDateTimePickerUpDown childControl2 = new CaptureDateTimePickerUpDown(childHandleInfo);
                        // A failure here becomes the whole method's result, even though the
                        // picker's own properties and the check box have already been added.
                        nError = childControl2.CollectInformation(captureConfigHandle);
                        if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
                        {
                            AddChildControl(childControl2);
                        }
                    }
                }
            }
            return nError;
        }

        /// <summary>
        /// Advertises the three commands, then walks this control's commands in order. Unknown
        /// names are passed over. The loop stops at the first failure or the first success, so at
        /// most one command is applied per call, and a success is reported as
        /// CAPTURE_CONTROL_COMMANDS_PROCESSED.
        /// </summary>
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int nError = base.PerformControlCommands(captureConfigHandle);
            if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
            {
                base.AddSupportedControlCommand(Constants.DATETIMEPICKER_COMMAND_SETDATE_NAME);
                base.AddSupportedControlCommand(Constants.DATETIMEPICKER_COMMAND_SETTIME_NAME);
                base.AddSupportedControlCommand(Constants.DATETIMEPICKER_COMMAND_SETDATETIME_NAME);

                DateTimePicker dateTimePicker = this.control as DateTimePicker;
                ArrayList controlCommands = CaptureConfiguration.GetControlCommandInfo(base.ControlID, captureConfigHandle);

                foreach (ControlCommandInfo controlCommand in controlCommands)
                {
                    bool commandSucceeded = false;
                    if (controlCommand.Name == Constants.DATETIMEPICKER_COMMAND_SETDATE_NAME)
                    {
                        // Seeded with the current time before being passed by reference to the
                        // parser. Only the date part of the parsed value is used: if the picker
                        // currently holds 14:30:05.250, the result is the parsed day at
                        // 14:30:05.250.
                        DateTime date = DateTime.Now;
                        nError = controlCommand.ParseSetDateArgs(ref date);

                        if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
                        {
                            DateTime mergedDateTime = MergeDateTime(date, dateTimePicker.Value);
                            // Range and unknown error codes are chosen per command, so the result
                            // shows which kind of command failed.
                            nError = SetDateTime(dateTimePicker, mergedDateTime, (int)CaptureResult.CAPTURE_SETDATE_DATERANGE_ERR, (int)CaptureResult.CAPTURE_SETDATE_UNKNOWN_ERR);
                            commandSucceeded = nError == (int)CaptureResult.CAPTURE_NO_ERROR;
                        }
                    }
                    else if (controlCommand.Name == Constants.DATETIMEPICKER_COMMAND_SETTIME_NAME)
                    {
                        DateTime time = DateTime.Now;
                        nError = controlCommand.ParseSetTimeArgs(ref time);
                        if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
                        {
                            // The opposite merge: the picker keeps its current day and takes hour,
                            // minute, second and millisecond from the parsed time, so a parsed
                            // 09:15:00 gives the current day at 09:15:00.000.
                            DateTime mergedDateTime = MergeDateTime(dateTimePicker.Value, time);
                            nError = SetDateTime(dateTimePicker, mergedDateTime, (int)CaptureResult.CAPTURE_SETTIME_TIMERANGE_ERR, (int)CaptureResult.CAPTURE_SETTIME_UNKNOWN_ERR);
                            commandSucceeded = nError == (int)CaptureResult.CAPTURE_NO_ERROR;
                        }
                    }
                    else if (controlCommand.Name == Constants.DATETIMEPICKER_COMMAND_SETDATETIME_NAME)
                    {
                        DateTime dateTime = DateTime.Now;
                        nError = controlCommand.ParseSetDateTimeArgs(ref dateTime);
                        if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
                        {
                            // The combined command assigns the parsed value as it is, with no
                            // merge.
                            nError = SetDateTime(dateTimePicker, dateTime, (int)CaptureResult.CAPTURE_SETDATETIME_RANGE_ERR, (int)CaptureResult.CAPTURE_SETDATETIME_UNKNOWN_ERR);
                            commandSucceeded = nError == (int)CaptureResult.CAPTURE_NO_ERROR;
                        }
                    }

                    // Only a successful command is rewritten, so a failed one stays in the
                    // configuration under its original name.
                    if (commandSucceeded)
                    {
                        // no need to process the control command again
                        CaptureConfiguration.UpdateControlCommand(captureConfigHandle, controlCommand, Constants.INTERNAL_COMMAND_NOOP_NAME, controlCommand.Name, Constants.INTERNAL_COMMAND_STRING);
                        nError = (int)CaptureResult.CAPTURE_CONTROL_COMMANDS_PROCESSED;
                    }

                    // Both a failure and CAPTURE_CONTROL_COMMANDS_PROCESSED end the loop.
                    if (nError != (int)CaptureResult.CAPTURE_NO_ERROR)
                    {
                        break;
                    }
                }
            }
            return nError;
        }

        /// <summary>
        /// The UpDown control is always collected seperately as a child of the DateTimePicker, so there is no need
        /// for us to capture the UpDown children again.
        /// </summary>
        public override bool WriteWinAPIChildren()
        {
            return false;
        }

        /// <summary>
        /// Given the date and time portions of DateTime structs, merges the portions into a single DateTime.
        /// </summary>
        private DateTime MergeDateTime(DateTime date, DateTime time)
        {
            // The components are read in the Gregorian calendar and rebuilt in the Gregorian
            // calendar, so the current culture's calendar does not affect the result.
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
        }

        /// <summary>
        /// Assigns Value and maps exceptions to caller-supplied codes. ArgumentOutOfRangeException,
        /// which the setter raises for values outside MinDate to MaxDate, becomes rangeErrorCode,
        /// and any other exception becomes unknownErrorCode. A successful assignment returns 0.
        /// </summary>
        private int SetDateTime(DateTimePicker dateTimePicker, DateTime dateTime, int rangeErrorCode, int unknownErrorCode)
        {
            int nError = 0;
            try
            {
                dateTimePicker.Value = dateTime;
            }
            catch (System.ArgumentOutOfRangeException)
            {
                nError = rangeErrorCode;
            }
            catch (Exception)
            {
                nError = unknownErrorCode;
            }
            return nError;
        }

        /// <summary>
        /// A captured object representing the checkbox when the .ShowCheckBox property of
        /// the DateTimePicker control is true.
        /// </summary>
        protected class CaptureDateTimePickerCheckBox : CaptureElement
        {
            /// <summary>
            /// Fixed 13x13 pixel size used to build the check box's rectangle.
            /// </summary>
            static private Size CHECKBOXSIZE = new Size(13, 13);

            private bool visible = false;
            /// <summary>
            /// The element ID is the picker's ID with ":1" appended, and the element type is
            /// "CheckButton".
            /// </summary>
            public CaptureDateTimePickerCheckBox(DateTimePicker dateTimePicker, string dateTimePickerControlId)
                : base(dateTimePickerControlId + ":1", "CheckButton")
            {
                this.hidden = false;

                // Visible only when the picker itself is visible and ShowCheckBox is set; when
                // false, only the constituent property is recorded.
                this.visible = dateTimePicker.Visible && dateTimePicker.ShowCheckBox;
                base.AddProperty(Constants.PROPERTY_CONSTITUENT, true, true);

                if (this.visible)
                {
                    bool isChecked = dateTimePicker.Checked;

                    Rectangle nonClientRect = dateTimePicker.Bounds;
                    if (dateTimePicker.Parent != null)
                    {
                        // Bounds are relative to the parent, so they are converted to screen
                        // coordinates; a picker without a parent keeps its raw Bounds.
                        nonClientRect = dateTimePicker.Parent.RectangleToScreen(nonClientRect);
                    }

                    // The box is centred vertically, and the same offset is used horizontally. For
                    // a 21-pixel-high picker the offset is (21 - 13) / 2 = 4, giving a 13x13
                    // rectangle 4 pixels in from the top-left corner. A picker shorter than 13
                    // pixels gets offset 0.
                    int offset = (nonClientRect.Height - CHECKBOXSIZE.Height) / 2;
                    if (offset < 0)
                    {
                        offset = 0;
                    }
                    nonClientRect = new Rectangle(nonClientRect.Left + offset, nonClientRect.Top + offset, CHECKBOXSIZE.Width, CHECKBOXSIZE.Height);

                    base.AddBaseProperties(dateTimePicker.Enabled, this.visible, false, false, nonClientRect, nonClientRect);
                    base.AddProperty(Constants.PROPERTY_CHECKED, false, isChecked);
                    // The check box is reported as a plain two-state box with no text.
                    base.AddProperty(Constants.PROPERTY_INDETERMINATE, false, false);
                    base.AddProperty(Constants.PROPERTY_TRISTATE, false, false);
                    base.AddProperty(Constants.PROPERTY_TEXT, false, String.Empty);
                }
            }

            public bool Visible
            {
                get
                {
                    return visible;
                }
            }

            /// <summary>
            /// Nothing to collect here, since the constructor already added every property.
            /// </summary>
            public override int CollectInformation(IntPtr captureConfigHandle)
            {
                return (int)CaptureResult.CAPTURE_NO_ERROR;
            }
        }

        /// <summary>
        /// The captured object representing the UpDown control present in the DateTimePicker control.
        /// </summary>
        protected class CaptureDateTimePickerUpDown : CaptureWinAPIControl
        {
            /// <summary>
            /// Wraps the native up-down window handle as a generic control and marks it as a
            /// constituent of the picker.
            /// </summary>
            public CaptureDateTimePickerUpDown(UpDownWindowHandleInfo windowHandleInfo) : base(windowHandleInfo, Constants.GENERIC_CONTROL)
            {
                base.AddProperty(Constants.PROPERTY_CONSTITUENT, true, true);
            }

            public override int CollectInformation(IntPtr captureConfigHandle)
            {
                int nError = base.CollectInformation(captureConfigHandle);
                if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
                {
                    // Hidden from checkpoints only after base collection succeeds.
                    base.AddProperty(Constants.PROPERTY_HIDEFROMCHECKPOINT, true, true);
                }
                return nError;
            }
        }

    }
}
