using Capture.Interop.UIAutomationCore;
using Interop.UIAutomationClient;


namespace Capture.UIA
{
    /// <summary>
    /// This type represents the two state checkbox button elements <see cref="System.Windows.Forms.CheckBox"/>.
    ///   This is one of a select number of pattern based types that can process, capture, and analyze details based on the gathered UIA 
    ///   properties and handle actions appropriately.
    /// </summary>
    internal class UIACheckBox : UIAToggleButton
    {
        /// <summary>
        /// This class represents a checkbox element. Check out the base class <see cref="UIAToggleButton"/>
        ///   to get details that are pertinent to both checkbox and tristate checkbox elements. This
        ///   class is what allows that.
        /// </summary>
        /// <param name="elementInfo">This is information about the element the UIASnapshotGenerator
        ///   class gathered about this object through the class/namespace-model of the Microsoft .net
        ///   runtime.</param>
        public UIACheckBox(UIAElementInfo elementInfo)
            : base(elementInfo, "CheckButton", true)
        {
        }
    }
}
