using System;
using System.Windows.Controls;

namespace Capture.WPF3
{
    /// <summary>
    /// Class definition for a WPF text box
    /// </summary>
    public class WPFTextBox : WPFTextBoxBase
    {
        public WPFTextBox(WPFElementInfo elementInfo) : base(elementInfo)
        {
        }

        /// <summary>
        /// The selection end is its start plus its length, so an empty selection gives begin equal
        /// to end.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int result = base.CollectInformation(captureConfigHandle);

            if (result == 0)
            {
                TextBox wpfTextBox = this.elementInfo.FrameworkElement as TextBox;

                base.AddProperty("Text", false, wpfTextBox.Text);
                base.AddProperty("Selection Begin Position", false, wpfTextBox.SelectionStart);
                base.AddProperty("Selection End Position", false, wpfTextBox.SelectionStart + wpfTextBox.SelectionLength);
                base.AddProperty("Multiple Lines", false, wpfTextBox.AcceptsReturn);
                base.AddProperty("Password", false, false);
                base.AddProperty("Read Only", false, wpfTextBox.IsReadOnly);
            }

            return result;
        }

        protected override string GetTextViewFullClassName()
        {
            return WPFTextBox.FULLCLASSNAME_TEXTBOXVIEW;
        }
    }

    /// <summary>
    /// Class definition for a WPF password box
    /// </summary>
    public class WPFPasswordBox : WPFEditBoxControl
    {
        public WPFPasswordBox(WPFElementInfo elementInfo) : base(elementInfo)
        {
        }

        /// <summary>
        /// The text is recorded as it is shown, one password character for each character typed.
        /// A PasswordBox offers no selection or read-only state, so the selection is -1 and it is
        /// never read-only.
        /// </summary>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int result = base.CollectInformation(captureConfigHandle);

            if (result == 0)
            {
                PasswordBox wpfPasswordBox = this.elementInfo.FrameworkElement as PasswordBox;

                base.AddProperty("Text", false, new string(wpfPasswordBox.PasswordChar, wpfPasswordBox.SecurePassword.Length));
                base.AddProperty("Selection Begin Position", false, -1);
                base.AddProperty("Selection End Position", false, -1);
                base.AddProperty("Multiple Lines", false, false);
                base.AddProperty("Password", false, true);
                base.AddProperty("Read Only", false, false);
            }

            return result;
        }

        protected override string GetTextViewFullClassName()
        {
            return WPFPasswordBox.FULLCLASSNAME_TEXTBOXVIEW;
        }
    }
}
