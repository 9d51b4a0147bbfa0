/*
 * Base capture for spin-box controls. It finds the embedded TextBox and the button child among the
 * control's children, collects each as a constituent child, and copies the edit box's text,
 * selection and read-only state onto the spin box itself. Subclasses supply SetValue, which
 * PerformControlCommands calls for the set-value command; the first such command ends the loop,
 * and a success is recorded as a no-op in the configuration. The children are written by hand
 * here, so generic child-window writing is switched off.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Captures information from an UpDown control; either a NumericUpDown or DomainUpDown control.
    /// </summary>
    [ComVisible(false)]
    public abstract class CaptureUpDownBase : CaptureControl
    {
        public CaptureUpDownBase(Control upDown)
            : base(upDown, Constants.SPINBOX_CONTROL)
        {
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int nError = base.CollectInformation(captureConfigHandle);
            if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
            {
                UpDownBase upDownBase = (UpDownBase)control;
                string strText = string.Empty;
                int nSelStart = 0, nSelEnd = 0;
                bool bReadOnly = false;

                // Iterate and find controls
                TextBox textBox = null;
                Control upDownButtons = null;
                // Children are matched by type: the last TextBox found wins, and the button child
                // is recognised only by its runtime type name "UpDownButtons", compared ignoring
                // case.
                foreach (Control child in this.control.Controls)
                {
                    if (child is TextBox)
                    {
                        textBox = (TextBox)child;
                    }
                    else if (string.Compare(child.GetType().Name, "UpDownButtons", true) == 0)
                    {
                        upDownButtons = child;
                    }
                }

                // UpDownButtons child
                if (upDownButtons != null)
                {
                    CaptureUpDownButtons childControl1 = new CaptureUpDownButtons(upDownButtons);
                    // A failure collecting the buttons skips the edit box, but the edit-box
                    // properties below are still added with their defaults.
                    nError = childControl1.CollectInformation(captureConfigHandle);
                    if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
                    {
                        AddChildControl(childControl1);
                    }
                }

                // TextBox child
                if (nError == (int)CaptureResult.CAPTURE_NO_ERROR && (textBox != null))
                {
                    CaptureUpDownEditbox childControl2 = new CaptureUpDownEditbox(textBox);
                    nError = childControl2.CollectInformation(captureConfigHandle);
                    if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
                    {
                        // Text, selection and read-only state are taken from the child TextBox
                        // only after it collected successfully. Otherwise the defaults are kept:
                        // empty text, selection 0 to 0, editable.
                        strText = textBox.Text;
                        bReadOnly = textBox.ReadOnly;
                        nSelStart = textBox.SelectionStart;
                        nSelEnd = nSelStart + textBox.SelectionLength;

                        AddChildControl(childControl2);
                    }
                }

                // Called whenever base collection succeeded, so every spin box carries the full
                // edit-box property set, with password and multiline always false.
                AddEditboxProperties(this, strText, nSelStart, nSelEnd, bReadOnly);
            }
            return nError;
        }

        /// <summary>
        /// Don't write the descendants to the checkpoint (since we did it by hand).
        /// </summary>
        public override bool WriteWinAPIChildren()
        {
            return false;
        }

        /// <summary>
        /// Adds the information similar to what is found in the edit boxes on Windows
        /// </summary>
        private static void AddEditboxProperties(CaptureElement element, string text, int selBeginPos, int selEndPos, bool isReadOnly)
        {
            element.AddProperty(Constants.PROPERTY_TEXT, false, text);
            element.AddProperty(Constants.PROPERTY_SELECTIONBEGINPOSITION, false, selBeginPos);
            element.AddProperty(Constants.PROPERTY_SELECTIONENDPOSITION, false, selEndPos);
            element.AddProperty(Constants.PROPERTY_READONLY, false, isReadOnly);
            element.AddProperty(Constants.PROPERTY_PASSWORD, false, false);
            element.AddProperty(Constants.PROPERTY_MULTIPLELINES, false, false);
        }

        /// <summary>
        /// Only the first set-value command is handled per call. An error ends the loop and is
        /// returned, while a success marks the command as a no-op and returns
        /// CAPTURE_CONTROL_COMMANDS_PROCESSED. Other command names are passed over.
        /// </summary>
        public override int PerformControlCommands(IntPtr captureConfigHandle)
        {
            int nError = base.PerformControlCommands(captureConfigHandle);
            if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
            {
                base.AddSupportedControlCommand(Constants.COMMANDNAME_SETVALUE);

                UpDownBase upDownBase = this.control as UpDownBase;

                // Handle our control commands
                ArrayList alControlCommands = CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
                if (alControlCommands.Count > 0)
                {
                    foreach (ControlCommandInfo currControlCommand in alControlCommands)
                    {
                        // Set Value
                        if (currControlCommand.Name == Constants.COMMANDNAME_SETVALUE)
                        {
                            nError = SetValue(upDownBase, currControlCommand.Value);
                            if (nError != (int)CaptureResult.CAPTURE_NO_ERROR)
                            {
                                break;
                            }
                            // no need to process the control command again
                            CaptureConfiguration.UpdateControlCommand(captureConfigHandle, currControlCommand, Constants.INTERNAL_COMMAND_NOOP_NAME, Constants.COMMANDNAME_SETVALUE, Constants.INTERNAL_COMMAND_STRING);

                            nError = (int)CaptureResult.CAPTURE_CONTROL_COMMANDS_PROCESSED;
                            break;
                        }
                    }
                }
            }
            return nError;
        }

        /// <summary>
        /// Implemented per control type; it returns CAPTURE_NO_ERROR on success, or an error code
        /// that PerformControlCommands passes back unchanged.
        /// </summary>
        protected abstract int SetValue(UpDownBase upDownBase, object valueToSet);

        /// <summary>
        /// A child element representing the UpDown buttons portion of the control.
        /// </summary>
        protected class CaptureUpDownButtons : CaptureControl
        {
            public CaptureUpDownButtons(Control upDownButtons)
                : base(upDownButtons, Constants.GENERIC_CONTROL)
            {
                // Marked not hidden but flagged to be left out of checkpoints, as a constituent of
                // the spin box; MSAA assistance is turned off for it.
                this.hidden = false;
                base.AddProperty(Constants.PROPERTY_CONSTITUENT, true, true);
                base.AddProperty(Constants.PROPERTY_HIDEFROMCHECKPOINT, true, true);
            }

            protected override bool UseMSAACaptureAssistance()
            {
                return false;
            }
        }

        /// <summary>
        /// Encapsulates capture information about the edit box portion of the UpDown control.
        /// </summary>
        protected class CaptureUpDownEditbox : CaptureTextBoxBase
        {
            public CaptureUpDownEditbox(TextBox txtBox)
                : base(txtBox)
            {
                // Reuses the full TextBoxBase capture for the inner edit box, with the same
                // constituent and checkpoint flags as the buttons.
                this.hidden = false;
                base.AddProperty(Constants.PROPERTY_CONSTITUENT, true, true);
                base.AddProperty(Constants.PROPERTY_HIDEFROMCHECKPOINT, true, true);
            }
        }
    }
}
