/*
 * Captures a spin box from its range value pattern and from its first edit child. SetValue
 * commands set the live value through the range value pattern. Post-collection filtering copies
 * the edit child's text and flags onto the spinner and marks the edit as a constituent. The
 * current, minimum and maximum values are recorded by UIARangeBase, which this class tells to do
 * so.
 */
using System.Collections;
using System.Collections.Generic;

namespace Capture.UIA
{
    internal class UIASpinner : UIARangeBase
    {
        /// <summary>
        /// The true argument has the base class record Value, Maximum Value and Minimum Value
        /// during collection.
        /// </summary>
        public UIASpinner(UIAElementInfo elementInfo) : base(elementInfo, "SpinBox", true) { }

        /// <inheritdoc/>
        public override int PerformControlCommands(System.IntPtr captureConfigHandle)
        {
            int errorCode = base.PerformControlCommands(captureConfigHandle);
            if (SUCCESS == errorCode)
            {
                AddSupportedControlCommand("SetValue");

                ArrayList supportedCommandInfo = DNET11.CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                if (supportedCommandInfo.Count > 0)
                {
                    // Commands run in configuration order. The first SetValue that succeeds ends
                    // the loop, and so does the first failure, which keeps its error code.
                    foreach (DNET11.ControlCommandInfo commandInfo in supportedCommandInfo)
                    {
                        if ("SetValue" == commandInfo.Name)
                        {
                            string stringText = commandInfo.Value.ToString();
                            // Parsing uses the current culture, so "1,5" and "1.5" can read
                            // differently from one machine to another. A value that cannot be
                            // parsed gives ResultCode.ERROR_MISSING_VALUE_COMMAND.
                            double value = -1;
                            try
                            {
                                // When parsing fails, the value stays at -1 and the error code is
                                // set, and the SUCCESS check below then skips the set.
                                value = double.Parse(stringText.ToString());
                            }
                            catch (System.ArgumentNullException)
                            {
                                errorCode = ResultCode.ERROR_MISSING_VALUE_COMMAND;
                            }
                            catch (System.FormatException)
                            {
                                errorCode = ResultCode.ERROR_MISSING_VALUE_COMMAND;
                            }
                            catch (System.OverflowException)
                            {
                                errorCode = ResultCode.ERROR_MISSING_VALUE_COMMAND;
                            }

                            if (SUCCESS == errorCode)
                            {
                                // The pattern is fetched again when the command runs rather than
                                // reusing the values read at construction.
                                global::Interop.UIAutomationClient.IUIAutomationRangeValuePattern rangeValuePattern = this.GetRangeValuePattern(false);
                                if (null != rangeValuePattern)
                                {
                                    try
                                    {
                                        // SetValue acts on the live control, and only after it
                                        // succeeds is the command turned into a NoOp and the loop
                                        // ended.
                                        rangeValuePattern.SetValue(value);
                                        DNET11.CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo, DNET11.SupportedControlCommandNames.NoOp, "SetValue", "STRING");
                                        errorCode = SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;
                                        break;
                                    }
                                    catch (System.ArgumentOutOfRangeException)
                                    {
                                        // Only ArgumentOutOfRangeException maps to the
                                        // out-of-range error; every other exception, COM errors
                                        // included, gives the generic failure.
                                        errorCode = ResultCode.ERROR_SETVALUE_OUT_OF_RANGE;
                                    }
                                    catch (System.Exception)
                                    {
                                        errorCode = ResultCode.ERROR_SETVALUE_FAILED;
                                    }
                                }
                                else
                                {
                                    errorCode = ResultCode.ERROR_SETVALUE_FAILED;
                                }
                            }
                        }

                        if (SUCCESS != errorCode)
                        {
                            break;
                        }
                    }
                }
            }
            return errorCode;
        }

        protected override int DoPostCollectFiltering(System.IntPtr captureConfigHandle)
        {

            int errorCode = base.DoPostCollectFiltering(captureConfigHandle);
            if (SUCCESS == errorCode)
            {
                // These defaults stand when there is no edit child: empty text and all three flags
                // false.
                string text = "";
                bool multiLine = false;
                bool readOnly = false;
                bool password = false;

                // Only the first UIAEdit child is read, because the loop breaks after it.
                foreach (DNET11.CaptureElement childControl in this.childControls)
                {
                    UIAEdit edit = childControl as UIAEdit;
                    if (null != edit)
                    {
                        DNET11.CapturedProperty textProperty = edit.GetProperty("Text");
                        if (null != textProperty)
                        {
                            // Each value is cast directly, so a Text value that is not a string,
                            // or a flag that is not a bool, throws here.
                            text = (string)textProperty.PropertyValue;
                        }
                        DNET11.CapturedProperty multilineProperty = edit.GetProperty("Multiple Lines");
                        if (null != multilineProperty)
                        {
                            multiLine = (bool)multilineProperty.PropertyValue;
                        }
                        DNET11.CapturedProperty readOnlyProperty = edit.GetProperty("Read Only");
                        if (null != readOnlyProperty)
                        {
                            readOnly = (bool)readOnlyProperty.PropertyValue;
                        }
                        DNET11.CapturedProperty passwordProperty = edit.GetProperty("Password");
                        if (null != passwordProperty)
                        {
                            password = (bool)passwordProperty.PropertyValue;
                        }

                        // The edit is marked as a constituent because its text and flags now also
                        // appear on the spinner.
                        edit.AddProperty("Constituent", constituent: true, value: true);

                        break;
                    }
                }

                AddProperty("Text", false, text);
                AddProperty("Multiple Lines", false, multiLine);
                AddProperty("Read Only", false, readOnly);
                AddProperty("Password", false, password);

                // Button, toggle button and text children are passed to
                // AdoptGrandChildrenOfAllChildrenByType only after the edit's values have been
                // copied.
                List<System.Type> typesToFilter = new List<System.Type>();
                typesToFilter.Add(typeof(UIAButton));
                typesToFilter.Add(typeof(UIAToggleButton));
                typesToFilter.Add(typeof(UIAText));
                AdoptGrandChildrenOfAllChildrenByType(typesToFilter);
            }
            return errorCode;
        }
    }

}
