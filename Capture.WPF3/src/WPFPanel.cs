namespace Capture.WPF3
{
    using System.Windows.Controls;

    /// <summary>
    /// Represents Panel object in the WPF auto test framework.
    /// </summary>
    public class WPFPanel : WPFElement
    {
        /// <summary>
        /// Initializes a new instance of the WPFPanel class.
        /// </summary>
        /// <param name = "elementInfo">Element info is a utility class used in the construction of WPFElements.</param>
        public WPFPanel(WPFElementInfo elementInfo) :
            base(elementInfo, "GenericControl")
        {
        }

        /// <summary>
        /// Initializes a new instance of the WPFPanel class.
        /// </summary>
        /// <param name="elementInfo">
        /// Element info is a utility class used in the construction of WPFElements.
        /// </param>
        /// <param name="archetype">
        /// Element Type
        /// </param>
        public WPFPanel(WPFElementInfo elementInfo, string archetype)
            : base(elementInfo, archetype)
        {
        }

        /// <summary>
        /// Collects the necessary information for a WPFPanel from the target application.
        /// </summary>
        /// <param name="captureConfigHandle">Handle to the capture configuration.</param>
        /// <returns>0 if successful, non-zero otherwise.</returns>
        public override int CollectInformation(System.IntPtr captureConfigHandle)
        {
            int result = base.CollectInformation(captureConfigHandle);
            if (result == 0)
            {
                bool clickThrough = true;

                // The cast assumes this element wraps a Panel; any other type would throw here.
                this.AddProperty("IsItemsHost", true, (this.ElementInfo.FrameworkElement as System.Windows.Controls.Panel).IsItemsHost);

                // WPF controls are not part of windows and do not have a HWND so the native window position is not required
                this.AddProperty("Click Through", true, clickThrough);
            }

            return result;
        }
    }
}
