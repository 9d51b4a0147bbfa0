/*
 * Captures any TextBoxBase-derived edit control: text, multiline and read-only flags, selection
 * range, a password flag, and the legacy Win32 edit style bits read from the window handle. The
 * password flag and style bits are worked out only for TextBox instances. Other TextBoxBase types
 * report no password and no style bits.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Capture.DNET11;

namespace Capture.WinForms11
{
    /// <summary>
    /// Captures information we care about a TextBox.
    /// </summary>
    /// <remarks>
    /// WINFORMS CAPTURE LOGIC
    ///
    /// TextBoxBase
    /// + TextBox
    /// </remarks>
    [ComVisible(false)]
    public class CaptureTextBoxBase : CaptureControl
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editBox">The underlying Windows.Form.TextBox control</param>
        public CaptureTextBoxBase(Control editBox)
            : base(editBox, Constants.EDITBOX_CONTROL)
        {
        }

        #endregion

        #region CaptureControl Overrides

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int nError = base.CollectInformation(captureConfigHandle);
            if (nError == (int)CaptureResult.CAPTURE_NO_ERROR)
            {
                TextBoxBase textBoxBase = (TextBoxBase)control;

                string strText = textBoxBase.Text;
                bool bIsMultiline = textBoxBase.Multiline;
                bool bIsReadOnly = textBoxBase.ReadOnly;
                int nSelStart = textBoxBase.SelectionStart;
                // End is start plus length: a selection starting at 3 with length 4 gives begin 3
                // and end 7. With no selection, both equal the caret position.
                int nSelEnd = nSelStart + textBoxBase.SelectionLength;

                bool bIsPassword = false;

                // The .UseSystemPasswordChar property is checked first; otherwise it's a password if the password char is set.
                // This does imply however that anything that didn't set these properties, but set a callback enabling password chars is missed.
                bool isTextBox = textBoxBase is TextBox;
                if (isTextBox)
                {
                    TextBox textBox = (TextBox)textBoxBase;
                    Type type = textBox.GetType();
                    // UseSystemPasswordChar is looked up by reflection, so the code still runs
                    // where the property is absent. GetMember then returns an empty array and the
                    // check falls back to PasswordChar.
                    MemberInfo[] memberInfo = type.GetMember("UseSystemPasswordChar", MemberTypes.Property, 
                                                             BindingFlags.Instance | BindingFlags.Public);
                    if (memberInfo != null && memberInfo.Length > 0)
                    {
                        PropertyInfo property = (PropertyInfo)memberInfo[0];
                        if (property.CanRead)
                        {
                            bIsPassword = (bool)property.GetValue(textBox, null);
                        }
                    }
                    if (!bIsPassword)
                    {
                        // A PasswordChar of '\0' means no masking character, so any other
                        // character marks a password field.
                        bIsPassword = (textBox.PasswordChar == '\0') ? false : true;
                    }
                }

                // WindowHandleInfo
                WindowHandleInfo handleInfo = new WindowHandleInfo(textBoxBase.Handle);

                base.AddProperty(Constants.PROPERTY_TEXT, false, strText);
                base.AddProperty(Constants.PROPERTY_MULTIPLELINES, false, bIsMultiline);
                base.AddProperty(Constants.PROPERTY_READONLY, false, bIsReadOnly);
                base.AddProperty(Constants.PROPERTY_PASSWORD, false, bIsPassword);
                base.AddProperty(Constants.PROPERTY_SELECTIONBEGINPOSITION, false, nSelStart);
                base.AddProperty(Constants.PROPERTY_SELECTIONENDPOSITION, false, nSelEnd);
                
                // The style properties come from the native window style, read through the handle
                // taken above.
                if (isTextBox)
                {
                    CaptureWinAPIEdit.CollectLegacyWinAPIEditStyleProperties(this, handleInfo.Style);
                }
            }
            return nError;
        }
        #endregion
    }
}
