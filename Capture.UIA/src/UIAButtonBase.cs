using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;


namespace Capture.UIA
{
    /// <summary>
    /// This type contains much of the basic button element details that are needed to compare and 
    ///   recognize button elements in both .net user controls and in straight winforms applications.
    /// </summary>
    internal abstract class UIAButtonBase : UIAElement
    {
        /// <summary>
        /// Error codes that are returned directly as command results; IgnoreAllAfter marks success
        /// and ends command processing.
        /// </summary>
        private const int UIAControlCommandUnsupported = DNET11.ErrorCodes.ERROR_CCMD_CLICK_UNKNOWN;
        private const int UIAControlCommandSetUnsupported = DNET11.ErrorCodes.ERROR_CCMD_SET_UNKNOWN;
        private const int UIAControlCommandClearUnsupported = DNET11.ErrorCodes.ERROR_CCMD_CLEAR_UNKNOWN;
        private const int IgnoreAllAfter = SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS;

        /// <summary>
        /// This creates the basic button element details for the derived button types.
        /// </summary>
        /// <param name="elementInfo">This is information about the element the UIASnapshotGenerator
        ///   class gathered about this object.</param>
        /// <param name="archetype">This is the concrete archetype that represents this element in the user
        ///   view.</param>
        public UIAButtonBase(UIAElementInfo elementInfo, string archetype)
            : base(elementInfo, archetype)
        {
        }

        /// <summary>
        /// This interface member is responsible for gathering the initial information about the
        ///   button type element. Most of these elements hezzle available UIA details that will
        ///   make subsequent analysis (like if it can be invokable) work properly. So, this is
        ///   more-or-less thin helper function.
        /// </summary>
        /// <param name="captureConfigHandle">This is a handle to the C++ based object that acts as the 
        ///   in-memory universal description of all properties the system knows about along with which
        ///   ones are requested to be populated for a given Capture invocation. This is the interface
        ///   where a configuration for a new type that derives from this one says what is internally
        ///   interesting for their implementation.
        /// </param>
        /// <returns>0 for success; greater than 0 for acceptable error; less than 0 for
        ///   serious error.</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnValue = base.CollectInformation(captureConfigHandle);
            if (returnValue == 0)
            {
                // This reads ElementInfo.Name, while DoPostCollectFiltering reads UIAName and
                // replaces this "Text" later.
                string rawButtonText = this.ElementInfo.Name;
                this.AddProperty("Text", false, rawButtonText);
            }
            return returnValue;
        }

        /// <summary>
        /// Called after <see cref="CollectInformation"/> has been invoked from the Capture context and it 
        ///   has picked up the values for any user-defined control commands and is ready to call through
        ///   to the gathered <see cref="PatternType"/>s to perform actions against.
        /// Currently supported actions are: Click on the normal type of buttons; Set and Clear on
        ///   toggle button supporting elements.
        /// </summary>
        /// <param name="captureConfigHandle">This is a handle to the C++ based object that acts as the 
        ///   in-memory universal description of all properties the system knows about along with which
        ///   ones are requested to be populated for a given Capture invocation. This is the interface
        ///   where a configuration for a new type that derives from this one says what is internally
        ///   interesting for their implementation.
        /// </param>
        /// <returns>0 for success; greater than 0 for acceptable error; less than 0 for
        ///   serious error.</returns>
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int returnValue = base.PerformControlCommands(captureConfigHandle);
            if (returnValue == 0)
            {
                // Support is checked against cached patterns; the commands fetch live patterns, so
                // support can change between the two.
                bool isInvokeSupported = this.GetInvokePattern(true) != null;
                bool isToggleSupported = this.GetTogglePattern(true) != null;
                bool isSelectionItemSupported = this.GetSelectionItemPattern(true) != null;

                // An element with only a toggle pattern is not offered "Click", yet
                // PerformClickControlCommand can still toggle it.
                if (isInvokeSupported || isSelectionItemSupported)
                {
                    this.AddSupportedControlCommand("Click");
                }

                if (isToggleSupported)
                {
                    this.AddSupportedControlCommand("Set");
                    this.AddSupportedControlCommand("Clear");
                }

                ArrayList commandInfoList = CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                // The loop stops at the first nonzero result. A successful command returns
                // IgnoreAllAfter, so at most one command ever runs.
                foreach (ControlCommandInfo commandInfo in commandInfoList)
                {
                    switch (commandInfo.Name)
                    {
                        case "Click":
                            returnValue = PerformClickControlCommand(commandInfo, captureConfigHandle, isInvokeSupported, isSelectionItemSupported, isToggleSupported);
                            break;
                        case "Set":
                            returnValue = PerformSetOrClearControlCommand(commandInfo, captureConfigHandle, ToggleState.ToggleState_On);
                            break;
                        case "Clear":
                            returnValue = PerformSetOrClearControlCommand(commandInfo, captureConfigHandle, ToggleState.ToggleState_Off);
                            break;
                        // Unknown command names keep the previous returnValue, which is 0 here, so
                        // the loop goes on.
                        default:
                            break;
                    }
                    if (returnValue != 0)
                        break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// This interface member is responsible for coelescing the important data from the UIA string
        ///   text this element maintains internally and populates a proper name value for it so it can
        ///   be used in a named object template.
        /// </summary>
        /// <param name="captureConfigHandle">This is a handle to the C++ based object that acts as the 
        ///   in-memory universal description of all properties the system knows about along with which
        ///   ones are requested to be populated for a given Capture invocation. This is the interface
        ///   where a configuration for a new type that derives from this one says what is internally
        ///   interesting for their implementation.
        /// </param>
        /// <returns>0 for success; greater than 0 for acceptable error; less than 0 for
        ///   serious error.</returns>
        protected override int DoPostCollectFiltering(IntPtr captureConfigHandle)
        {
            int returnValue = base.DoPostCollectFiltering(captureConfigHandle);
            if (returnValue == 0)
            {
                string buttonText = this.UIAName;

                // If we have button Label type childControls get rid of them and yank their text
                //   to glom onto us.
                // Need to do this because some .net buttons havezzle their text dribbled across
                //   the wire UIA in string chunks.
                IEnumerable<UIAElement> labelsToRemove = this.AdoptGrandChildrenOfAllChildrenByArchetype("Label");
                List<UIAElement> labelsList = new List<UIAElement>(labelsToRemove);
                if (labelsList.Count > 0)
                {
                    // Ok, we've got orphan childControls we need to adopt with the Text property
                    buttonText = string.Empty;
                    // Iterate through the children moving their name values to us.
                    foreach (UIAElement label in labelsList)
                    {
                        CapturedProperty property = label.GetProperty("Text");
                        if (property != null)
                        {
                            // Assumes every Label's Text value is non-null once the property
                            // exists.
                            string labelText = property.PropertyValue.ToString();
                            if (labelText.Length > 0)
                            {
                                buttonText += labelText;
                            }
                        }
                    }
                }

                this.AddProperty("Text", false, buttonText);
            }
            return returnValue;
        }

        /// <summary>
        /// This is a specialized function to send a single click control command to this UIA
        ///   button type element. Order of performing the click: If Invoke type is supported then
        ///   do that; else if SelectionItem is supported then do that; else if Toggle is supported
        ///   then do that; else fail the primary processing with an error.
        /// The return type of the call is an error if that is the case, otherwise this method
        ///   returns: <see cref="IgnoreAllAfter"/>.
        /// </summary>
        /// <param name="commandInfo">The command info object full of info the pertains to the
        ///   user's requested control command piece.</param>
        /// <param name="captureConfigHandle">This is a handle to the C++ based object that acts as the 
        ///   in-memory universal description of all properties the system knows about along with which
        ///   ones are requested to be populated for a given Capture invocation. This is the interface
        ///   where a configuration for a new type that derives from this one says what is internally
        ///   interesting for their implementation.
        /// </param>
        /// <param name="isInvokeSupported">The cached value to see whether this element can be invoked
        ///   for the click command.</param>
        /// <param name="isSelectionItemSupported">The cached value to see whether this element can be selected
        ///   for the click command.</param>
        /// <param name="isToggleSupported">The cached value to see whether this element can be toggled
        ///   for the click command.</param>
        /// <returns>An error code if the click could not be performed; 
        ///   <see cref="IgnoreAllAfter"/> means that processing control commands
        ///   needs to stop.</returns>
        protected int PerformClickControlCommand(ControlCommandInfo commandInfo, 
                                                 IntPtr captureConfigHandle,
                                                 bool isInvokeSupported,
                                                 bool isSelectionItemSupported,
                                                 bool isToggleSupported)
        {
            int returnValue = 0;
            try
            {
                // Priority is Invoke, then SelectionItem, then Toggle; only the first supported
                // pattern is tried, with no fallback when it fails.
                if (isInvokeSupported)
                {
                    IUIAutomationInvokePattern pattern = this.GetInvokePattern(false);
                    if (pattern != null)
                    {
                        pattern.Invoke();
                    }
                    else
                    {
                        returnValue = UIAControlCommandUnsupported;
                    }
                }
                else if (isSelectionItemSupported)
                {
                    IUIAutomationSelectionItemPattern pattern = this.GetSelectionItemPattern(false);
                    if (pattern != null)
                    {
                        pattern.Select();
                    }
                    else
                    {
                        returnValue = UIAControlCommandUnsupported;
                    }
                }
                else if (isToggleSupported)
                {
                    IUIAutomationTogglePattern pattern = this.GetTogglePattern(false);
                    if (pattern != null)
                    {
                        pattern.Toggle();
                    }
                    else
                    {
                        returnValue = UIAControlCommandUnsupported;
                    }
                }
                else
                {
                    returnValue = UIAControlCommandUnsupported;
                }

                if (returnValue == 0)
                {
                    // The command is rewritten to "NoOp" so it is not performed again on a later
                    // pass.
                    CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo, "NoOp", "Click", "STRING");
                    // This success value is negative, so PerformControlCommands treats it as
                    // nonzero and stops the command loop.
                    returnValue = IgnoreAllAfter;
                }
            }
            catch (InvalidOperationException)
            {
                // The "Click" command may fail with the InvalidOperationException in the case that
                // the element reports a pattern that is not actually supported by the provider.
                returnValue = UIAControlCommandUnsupported;
            }
            catch (COMException)
            {
                returnValue = UIAControlCommandUnsupported;
            }
            return returnValue;
        }

        /// <summary>
        /// This is a specialized function to send a single Set or Clear control command to this UIA
        ///   button type element.
        ///   The return type of the call is an error if that is the case, otherwise this method
        ///   returns: <see cref="IgnoreAllAfter"/>.
        /// </summary>
        /// <param name="commandInfo">The command info object full of info the pertains to the
        ///   user's requested control command piece.</param>
        /// <param name="captureConfigHandle">This is a handle to the C++ based object that acts as the 
        ///   in-memory universal description of all properties the system knows about along with which
        ///   ones are requested to be populated for a given Capture invocation. This is the interface
        ///   where a configuration for a new type that derives from this one says what is internally
        ///   interesting for their implementation.
        /// </param>
        /// <param name="desiredState">The state to seek out for this control command invocation.
        ///   The type is <see cref="Interop.UIAutomationClient.ToggleState.ToggleState_On"/>
        ///   for the "Set" command and <see cref="Interop.UIAutomationClient.ToggleState.ToggleState_Off"/>
        ///   for the "Clear" command.</param>
        /// <returns>An error code if the toggle could not be performed; 
        ///   <see cref="IgnoreAllAfter"/> means that processing control commands
        ///   needs to stop.</returns>
        protected int PerformSetOrClearControlCommand(ControlCommandInfo commandInfo, IntPtr captureConfigHandle, ToggleState desiredState)
        {
            int returnValue = 0;

            // Set and Clear report different failure codes so the caller can tell which command
            // failed.
            int toggleFailureStateExitCode = UIAControlCommandSetUnsupported;
            if (desiredState == ToggleState.ToggleState_Off)
                toggleFailureStateExitCode = UIAControlCommandClearUnsupported;

            try
            {
                IUIAutomationTogglePattern togglePattern = this.GetTogglePattern(false);
                if (togglePattern != null)
                {
                    // Try to Toggle the control three times tops.
                    for (int iter = 0; iter < 3; iter++)
                    {
                        // Reads the live state, not the cached one, because each Toggle changes
                        // it.
                        ToggleState toggleState = togglePattern.CurrentToggleState;
                        if (toggleState != desiredState)
                        {
                            togglePattern.Toggle();
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    returnValue = toggleFailureStateExitCode;
                }
                if (returnValue == 0)
                {
                    // "Set" is recorded for both Set and Clear.
                    CaptureConfiguration.UpdateControlCommand(captureConfigHandle, commandInfo, "NoOp", "Set", "STRING");
                    returnValue = IgnoreAllAfter;
                }
            }
            catch (InvalidOperationException)
            {
                // As with Click, a failed toggle call reports the command as unsupported.
                returnValue = toggleFailureStateExitCode;
            }
            catch (COMException)
            {
                returnValue = toggleFailureStateExitCode;
            }
            return returnValue;
        }
    }
}
