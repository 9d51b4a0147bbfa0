using Capture.DNET11;
using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;
using System;

namespace Capture.UIA
{
    /// <summary>
    /// This is an implementation class that represents a hosted or custom UI Automation element that is a Radio Button.
    /// </summary>
    /// <remarks>
    /// This implementation class is accessible via U3E Hosted UI Automation, or a custom Hosted UI Automation Server
    /// a server can provide this implementation class instead of UIAElement. This class is less generic
    /// and implements specific transmutation code.
    /// </remarks>
    internal class UIARadioButton : UIAToggleButton
    {
        /// <summary>
        /// Constructs a UIARadioButton intialized by supplying an existing <see cref="UIAElementInfo"/> and Subtype.
        /// </summary>
        /// <param name="elementInfo">An initialized <see cref="UIAElementInfo"/> object to base this element
        /// information on. You can also provide a "processed" <see cref="UIAElementInfo"/> that has been
        /// pushed through a "CachRequest" method.</param>
        public UIARadioButton(UIAElementInfo elementInfo)
            : base(elementInfo, "RadioButton", false)
        {
        }
        /// <summary>
        /// Transmutation derived child class can inherit CollectInformation and override this method to 
        /// add additional controls that might not be accessible via GetFirstChild/GetNextSibling
        /// etc.
        /// </summary>
        /// <param name="captureConfigHandle"></param>
        /// <returns>0 on success, an error code otherwise.</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            // "Checked" is added only when the toggle button base collection succeeded.
            int retVal = base.CollectInformation(captureConfigHandle);

            if (retVal == Constants.SUCCESS)
            {
                bool isSelected = false;
                IUIAutomationSelectionItemPattern selectionItemPattern = this.GetSelectionItemPattern(true);
                if (selectionItemPattern != null)
                {
                    // A radio button reports its state through the selection item pattern. A
                    // nonzero cached value means checked, and a missing pattern records false.
                    isSelected = selectionItemPattern.CachedIsSelected != 0;
                }

                this.AddProperty("Checked", false, isSelected);
            }

            return retVal;
        }
    }
}
