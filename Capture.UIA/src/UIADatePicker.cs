using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;

namespace Capture.UIA
{
    // Represents a control capturer for the "Date Picker" control.
    internal class UIADatePicker : UIAElement
    {
        // Result code telling that a control command was carried out as a NoOp.
        private const int ControlCommandNoOpCode = SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;

        public UIADatePicker(UIAElementInfo elementInfo)
            : base(elementInfo, @"DateTimePicker")
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int nErrorCode = base.CollectInformation(captureConfigHandle);
            if (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS)
            {
                // Parse DateTime from name
                DateTime currentDate = DateTime.Today;
                string itemControlDate = string.Empty;
                string itemControlTime = string.Empty;
                string itemControlText = UIAName;
                // The minimum and maximum dates are always the DateTime limits, formatted in the
                // current culture.
                string itemControlMinimumDate = DateTime.MinValue.ToShortDateString();
                string itemControlMaximumDate = DateTime.MaxValue.ToShortDateString();
                if (UIAName.Length > 0)
                {
                    try
                    {
                        // Parsing follows the current culture; on failure Date and Time stay empty
                        // while Text keeps the raw name.
                        currentDate = DateTime.Parse(UIAName);
                        itemControlDate = currentDate.ToShortDateString();
                        itemControlTime = currentDate.ToLongTimeString();
                    }
                    catch (System.ArgumentException) { }
                    catch (System.FormatException) { }
                }

                AddProperty("Date", false, itemControlDate);
                AddProperty("Time", false, itemControlTime);
                AddProperty("Text", false, itemControlText);
                AddProperty("Minimum Date", false, itemControlMinimumDate);
                AddProperty("Maximum Date", false, itemControlMaximumDate);
            }

            return nErrorCode;
        }

        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int nErrorCode = base.PerformControlCommands(captureConfigHandle);
            if (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS)
            {
                AddSupportedControlCommand(@"SetDate");
                AddSupportedControlCommand(@"SetTime");
                AddSupportedControlCommand(@"SetDateTime");

                // Commands are run in configuration order, and the first result other than success
                // stops the rest.
                ArrayList matchingControlCommands = CaptureConfiguration.GetControlCommandInfo(controlID, captureConfigHandle);
                foreach (ControlCommandInfo controlCommandInfo in matchingControlCommands)
                {
                    bool isSetDate = controlCommandInfo.Name == "SetDate";
                    bool isSetDateTime = controlCommandInfo.Name == "SetDateTime";
                    bool isSetTime = controlCommandInfo.Name == "SetTime";

                    if (isSetDate || isSetDateTime)
                    {
                        DateTime dateToSet = DateTime.Now;
                        int invalidArgumentCode = (int)ErrorCodes.ERROR_INVALID_SETDATEARG;
                        // Both codes are the same for SetDate and for SetDateTime; they only
                        // differ between the two commands.
                        int commandNotSupportedCode = (int)ErrorCodes.ERROR_INVALID_SETDATEARG;
                        if (isSetDate)
                        {
                            nErrorCode = controlCommandInfo.ParseSetDateArgs(ref dateToSet); // Set file takes String *3/4/1981*
                            invalidArgumentCode = (int)ErrorCodes.ERROR_INVALID_SETDATEARG;
                            commandNotSupportedCode = (int)ErrorCodes.ERROR_INVALID_SETDATEARG;
                        }
                        else
                        {
                            nErrorCode = controlCommandInfo.ParseSetDateTimeArgs(ref dateToSet); // ** Set takes String *3/4/82 08:00 PM* **
                            invalidArgumentCode = (int)ErrorCodes.ERROR_INVALID_SETDATETIMEARG;
                            commandNotSupportedCode = (int)ErrorCodes.ERROR_INVALID_SETDATETIMEARG;
                        }

                        if (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS)
                        {
                            nErrorCode = SetDateImpl(dateToSet, invalidArgumentCode, commandNotSupportedCode);
                        }
                    }
                    else if (isSetTime)
                    {
                        DateTime timeToSet = DateTime.Now;
                        nErrorCode = controlCommandInfo.ParseSetTimeArgs(ref timeToSet); // ** Set takes String *08:00 PM* **
                        if (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS)
                        {
                            // SetTime never changes the control; once its arguments parse it is
                            // always recorded as a no-op.
                            nErrorCode = ControlCommandNoOpCode;
                        }
                    }

                    // A successful SetDate also returns this code, so every applied date command
                    // is rewritten as NoOp.
                    if (nErrorCode == ControlCommandNoOpCode)
                    {
                        // This control type is not supported by UIA, these commands should resolve to nops.
                        // Update the control command to show that a nop was performed, otherwise the command would show
                        // as SetDate or SetDateTime, even though the Date field was not updated.
                        CaptureConfiguration.UpdateControlCommand(captureConfigHandle,
                                                                  controlCommandInfo,
                                                                  @"NoOp",
                                                                  controlCommandInfo.Name,
                                                                  @"STRING");
                    }

                    // The no-op code is not success either, so the loop also stops after the first
                    // command that was carried out.
                    if (nErrorCode != (int)ErrorCodes.ERROR_SUCCESS)
                    {
                        break;
                    }
                }
            }

            return nErrorCode;
        }

        override protected int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int nErrorCode = base.DoPostCollectFiltering(captureConfigHandle);
            if (nErrorCode == (int)ErrorCodes.ERROR_SUCCESS)
            {
                // Grandchildren of these archetypes are adopted so their focus can be checked
                // below; only the first Calendar child is adjusted.
                List<UIAElement> spinnerButtons = new List<UIAElement>(AdoptGrandChildrenOfAllChildrenByArchetype(new string[] { @"EditBox", @"PushButton" }));
                List<UIAElement> labelTexts = new List<UIAElement>(AdoptGrandChildrenOfAllChildrenByArchetype(new string[] { @"Label" }));

                bool focusWasOnChildCalendar = false;
                foreach (CaptureElement child in childControls)
                {
                    if (child.GetArchetype() == @"Calendar")
                    {
                        CapturedProperty focused = child.GetProperty("Focused");
                        if (focused != null)
                        {
                            // This cast assumes Focused always holds a bool.
                            focusWasOnChildCalendar = (bool)focused.PropertyValue;
                            if (focusWasOnChildCalendar)
                            {
                                // By putting these properties on the calendar, the focused rule of the calendar control can be used, the control can
                                // transmute to an hidden calendar control that's useful.
                                child.RemoveProperty("Focused");
                                child.AddProperty("Focused", false, false);
                            }
                        }

                        child.RemoveProperty("Constituent");
                        // Marks the calendar as a constituent clipped by the root element,
                        // whatever values it had before.
                        child.AddProperty("Constituent", true, true);
                        child.RemoveProperty("Clipping Parent");
                        child.AddProperty("Clipping Parent", true, this.ElementInfo.RootUIAElementControlId);
                        break;
                    }
                }

                // Pull forward any indication that a child control is focused so that a test can detect focus state of this control with
                // Controls(0).
                Predicate<UIAElement> findFocusedChildItem = (UIAElement se) =>
                {
                    CapturedProperty cp = se.GetProperty("Focused");
                    return (cp != null) && ((bool)cp.PropertyValue);
                };

                int indexOfFocusedSpinner = spinnerButtons.FindIndex(findFocusedChildItem);
                int indexOfFocusedLabel = labelTexts.FindIndex(findFocusedChildItem);
                // The picker is marked focused if a spinner, label or calendar under it held
                // focus.
                if ((indexOfFocusedSpinner != -1) || (indexOfFocusedLabel != -1) || focusWasOnChildCalendar)
                {
                    // One or more of the childeren of interest has focus
                    // Clone this information to the parent
                    RemoveProperty("Focused");
                    AddProperty("Focused", false, true);
                }
            }

            return nErrorCode;
        }

        // Method to deal with a known issue. If a date picker control does not have focus, the automation element
        // doesn't respond to automation patterns such as ExpandCollapse, Invoke, Value. The time and date value isn't available.
        // To work around this, the control (or its first focusable edit child) is focused before the patterns are used.
        // If that fails, the value pattern is used with the date format shown by the control.
        private int SetDateImpl(DateTime dateToSet,
                                int rangeErrorCode,
                                int unknownErrorCode)
        {
            // Returns the no-op code on success, rangeErrorCode when the calendar rejects the
            // date, or unknownErrorCode on failure.
            int nErrorCode = (int)ErrorCodes.ERROR_SUCCESS;
            try
            {
                //
                // SET THE CONTROL FOCUSED, THIS CONTROL REQUIRES FOCUS FOR SETVALUEPATTERN/EXPANDCOLLAPSEPATTERN
                // When the marshalled accessibility object isn't focused, the instance doesn't support expandcollapsepattern
                //
                if (this.IsKeyboardFocusable)
                {
                    ElementInfo.AutomationElement.SetFocus();
                }
                else
                {
                    // Focus the first focusable edit child instead.
                    IUIAutomation automation = new CUIAutomation();
                    IUIAutomationCondition editCondition = automation.CreatePropertyCondition((int)PropertyIds.ControlType, (int)ControlType.Edit);
                    IUIAutomationCondition isKeyboardFocusableCondition = automation.CreatePropertyCondition((int)PropertyIds.IsKeyboardFocusable, true);
                    IUIAutomationCondition editsOfInterest = automation.CreateAndCondition(editCondition, isKeyboardFocusableCondition);
                    IUIAutomationElement firstEdit = ElementInfo.AutomationElement.FindFirst(TreeScope.TreeScope_Children, editsOfInterest);
                    if (firstEdit != null)
                    {
                        firstEdit.SetFocus();
                    }
                }

                //
                // USE EXPAND COLLAPSE AUTOMATION PATTERN TO OPEN/CLOSE THE DATE PICKER CALENDAR CONTROL, FIND AND SET DATE
                IUIAutomationExpandCollapsePattern expandCollapsePattern = GetExpandCollapsePattern(false);
                try
                {
                    // Avoid toggling the expanded state of the date picker if it's already expanded.
                    if (expandCollapsePattern.CurrentExpandCollapseState == ExpandCollapseState.ExpandCollapseState_Collapsed)
                    {
                        expandCollapsePattern.Expand();
                    }

                    //
                    // Date picker is now expanded.
                    //
                    // Set the actual date through the Calendar control below the date picker.
                    IUIAutomation automation = new CUIAutomation();
                    IUIAutomationCondition datePickerPaneCondition = automation.CreatePropertyCondition((int)PropertyIds.ControlType, (int)ControlType.Calendar);
                    IUIAutomationElement datePickerPane = ElementInfo.AutomationElement.FindFirst(TreeScope.TreeScope_Descendants, datePickerPaneCondition);
                    // A null calendar pane is passed on as is; whatever that call does with it
                    // decides the result.
                    if (UIACalendar.PerformSetDateControlCommandImpl(datePickerPane, dateToSet, false))
                    {
                        nErrorCode = ControlCommandNoOpCode;
                    }
                    else
                    {
                        nErrorCode = rangeErrorCode;
                    }
                }
                finally
                {
                    try
                    {
                        // Errors on collapse are ignored so they do not hide the result of setting
                        // the date.
                        expandCollapsePattern.Collapse();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
                nErrorCode = unknownErrorCode;
            }

            // The value pattern fallback runs only when the pattern path threw.
            if (nErrorCode == unknownErrorCode)
            {
                try
                {
                    IUIAutomationValuePattern valuePattern = GetValuePattern(false);
                    // Zero means writable.
                    if (valuePattern.CurrentIsReadOnly == 0)
                    {
                        IUIAutomation automation = new CUIAutomation();
                        IUIAutomationCondition editCondition = automation.CreatePropertyCondition((int)PropertyIds.ControlType, (int)ControlType.Edit);
                        IUIAutomationCondition isKeyboardFocusableCondition = automation.CreatePropertyCondition((int)PropertyIds.IsKeyboardFocusable, true);
                        IUIAutomationCondition editsOfInterest = automation.CreateAndCondition(editCondition, isKeyboardFocusableCondition);
                        IUIAutomationElement firstEdit = ElementInfo.AutomationElement.FindFirst(TreeScope.TreeScope_Children, editsOfInterest);
                        if (firstEdit != null)
                        {
                            IUIAutomationCondition textCondition = automation.CreatePropertyCondition((int)PropertyIds.ControlType, (int)ControlType.Text);
                            IUIAutomationElement dateText = firstEdit.FindFirst(TreeScope.TreeScope_Children, textCondition);
                            if (dateText != null)
                            {
                                string displayedDate = dateText.CurrentName;
                                // The shown text, with angle brackets trimmed, is used as a format
                                // string, so the new value copies the displayed layout.
                                string normalizedDateFormat = displayedDate.Trim(new char[] { '<', '>' });
                                if (normalizedDateFormat.Length > 0)
                                {
                                    // Use the displayed text as the format string for the new date.
                                    string newDate = dateToSet.ToString(normalizedDateFormat);
                                    valuePattern.SetValue(newDate);
                                    nErrorCode = ControlCommandNoOpCode;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // When the fallback fails it returns unknownErrorCode.
                    nErrorCode = unknownErrorCode;
                }
            }

            return nErrorCode;
        }
    }
}
