using System;
using System.Windows.Automation;
using System.Windows.Documents;
using System.Windows;
using System.Linq;

using System.Windows.Controls;

using Capture.DNET11;
using Capture.WPF3;

namespace Capture.WPF3
{
	/// <summary>
	/// The AutomationElementEditBox class is the WPF implementation for WPF controls which are
	/// identified as being the EditBox archetype control based on the control's UI Automation
	/// framework identification.
	/// </summary>
	public abstract class WPFEditBoxControl: WPFControl
	{
        #region Protected Constants
        protected const string FULLCLASSNAME_TEXTBOXVIEW = "System.Windows.Controls.TextBoxView";
        protected const string FULLCLASSNAME_FLOWDOCUMENTVIEW = "MS.Internal.Documents.FlowDocumentView";
        #endregion

        #region Protected Abstract Methods

        /// <summary>
        /// Method that returns the full class name of text view item of the following text editing wpf control.
        /// </summary>
        /// <returns>the full class name of text view item of the text editing wpf control</returns>
        protected abstract string GetTextViewFullClassName();

        #endregion

        /// <summary>
        /// The constructor for the wrapper class.
        /// </summary>
        /// <param name="elementInfo">the element info object</param>
		public WPFEditBoxControl( WPFElementInfo elementInfo ) : base( elementInfo, "EditBox" )
		{
		}

		/// <summary>
		/// This method performs any filtering to get rid of unnecessary captured information 
		/// after all controls have been captured.
		/// </summary>
		/// <returns>0 on success or a negative number on failure</returns>
		protected override int DoPostCollectFiltering()
		{
			int result = base.DoPostCollectFiltering();

			if (result == 0)
			{
				// Lifts content out of the inner ScrollViewer, so that the text view becomes a
				// direct child and can be removed next.
				this.AdoptGrandChildrenOfAllChildrenByType(typeof(WPFScrollViewer));

              string className = GetTextViewFullClassName();
              // Removes only immediate children whose .NET class name matches the text view class
              // of the subclass.
              this.RemoveAllDescendantsByCapturedProperty("Dot NET Class Name", new string[] { className }, false,
                    (int)TreeDescendant.IMMEDIATE_DESCENDANTS);
			}

			return result;
		}

    }

    /// <summary>
    /// Class definition for a WPF custom text editing controls that inherit from TextBoxBase
    /// </summary>
    public abstract class WPFTextBoxBase : WPFEditBoxControl
    {
        /// <summary>
        /// Constructor for the WPF text editing control wrapper class.
        /// </summary>
        /// <param name="elementInfo">an AutomationElementInfo object that wraps the AutomationElement
        /// for the following text editing UI item</param>
        public WPFTextBoxBase(WPFElementInfo elementInfo) : base(elementInfo)
        {
        }
    }

    /// <summary>
    /// Class definition for a WPF rich text box
    /// </summary>
    public class WPFRichTextBox : WPFTextBoxBase
    {
        /// <summary>
        /// Constructor for the WPF RichTextBox control wrapper class.
        /// </summary>
        /// <param name="elementInfo">an AutomationElementInfo object that wraps the AutomationElement
        /// for the rich text box UI item</param>
        public WPFRichTextBox(WPFElementInfo elementInfo) : base(elementInfo)
        {
        }

        /// <summary>
        /// Method to collect information on the rich text box control
        /// </summary>
        /// <param name="captureConfigHandle">the capture configuration object</param>
        /// <returns>0 on success or a negative number on failure</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int result = base.CollectInformation(captureConfigHandle);

            if (result == 0)
            {
                RichTextBox wpfRichTextBox = this.elementInfo.FrameworkElement as RichTextBox;

                FlowDocument richTextDocument = wpfRichTextBox.Document;
                // The range covers the whole document, so "Text" includes the paragraph breaks and
                // the trailing newline that TextRange adds.
                TextRange textRange = new TextRange(richTextDocument.ContentStart, richTextDocument.ContentEnd);

                // Property TextRange - Gets the text of the range represented by TextRange.
                string text = textRange.Text;
                base.AddProperty("Text", false, text);

                // TextPointer.ContentStart and (.ContentEnd) gets the first and (last) position of the document.
                TextPointer beginningTextPointer = richTextDocument.ContentStart.GetNextInsertionPosition(LogicalDirection.Forward);
                int beginningPosition = GetInsertionPointOffset(beginningTextPointer, wpfRichTextBox.Selection.Start);
                base.AddProperty("Selection Begin Position", false, beginningPosition);

                // The end is the start plus the number of insertion positions inside the
                // selection; an empty selection gives begin equal to end.
                int endPosition = beginningPosition + GetInsertionPointOffset(wpfRichTextBox.Selection.Start, wpfRichTextBox.Selection.End);
                base.AddProperty("Selection End Position", false, endPosition);

                bool isMultiLine = wpfRichTextBox.AcceptsReturn;
                base.AddProperty("Multiple Lines", false, isMultiLine);

                // RichTextBox does not support Password.
                bool isPassword = false;
                base.AddProperty("Password", false, isPassword);

                bool isReadOnly = wpfRichTextBox.IsReadOnly;
                base.AddProperty("Read Only", false, isReadOnly);
            }

            return result;
        }

        /// <summary>
        /// Method that returns the full class name of text view item of the following text editing wpf control.
        /// </summary>
        /// <returns>the full class name of text view item of the text editing wpf control</returns>
        protected override string GetTextViewFullClassName()
        {
            return WPFRichTextBox.FULLCLASSNAME_FLOWDOCUMENTVIEW;
        }

        /// <summary>
        /// Method to get the insertion position offset between the following two text pointers
        /// </summary>
        /// <param name="first">the first text pointer</param>
        /// <param name="second">the second text pointer</param>
        /// <returns>the distance between the text pointers as an integer</returns>
        private int GetInsertionPointOffset(TextPointer first, TextPointer second)
        {
            int offset = 0;

            if (first != null && second != null)
            {
                // Pointers that are not at an insertion position are moved forward to one, or
                // backward when there is none ahead.
                if (!first.IsAtInsertionPosition)
                {
                    TextPointer tp = first.GetNextInsertionPosition(LogicalDirection.Forward);

                    if (tp == null)
                    {
                        tp = first.GetNextInsertionPosition(LogicalDirection.Backward);
                    }

                    first = tp;
                }

                if (!second.IsAtInsertionPosition)
                {
                    TextPointer tp = second.GetNextInsertionPosition(LogicalDirection.Forward);

                    if (tp == null)
                    {
                        tp = second.GetNextInsertionPosition(LogicalDirection.Backward);
                    }

                    second = tp;
                }

                // Either pointer may become null after the adjustment; the offset then stays 0.
                if (first != null && second != null)
                {
                    LogicalDirection d = LogicalDirection.Forward;
                    // The walk runs toward the second pointer, and the offset is always counted as
                    // a positive number of steps.
                    if (first.CompareTo(second) > 0)
                    {
                        d = LogicalDirection.Backward;
                    }

                    TextPointer current = first;
                    while (current.CompareTo(second) != 0)
                    {
                        current = current.GetNextInsertionPosition(d);
                        offset++;
                    }
                }
            }

            return offset;
        }

    }

}
