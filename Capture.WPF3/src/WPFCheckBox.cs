using Capture.DNET11;

namespace Capture.WPF3
{
    /// <summary>
    /// WPF Capture Check Box.
    /// </summary>
    public class WPFCheckBox : WPFToggleButton
    {
        /// <summary>
        /// Reuses the toggle button capture under the CheckButton archetype.
        /// </summary>
        public WPFCheckBox(WPFElementInfo elementInfo) : base(elementInfo, "CheckButton", true)
        {
        }
    }
}
