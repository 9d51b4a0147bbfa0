namespace Capture.WPF3
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents a ContextMenu in the WPF auto test framework.
    /// </summary>
    public class WPFContextMenu : WPFMenuBase
    {
        /// <summary>
        /// Initializes a new instance of the WPFContextMenu class.
        /// </summary>
        /// <param name="elementInfo">Element info is a utility class used in the construction of WPFElements.</param>
        public WPFContextMenu(WPFElementInfo elementInfo) : base(elementInfo)
        {
        }

        /// <summary>
        /// Collects the necessary information for a WPFContextMenu from the target application.
        /// </summary>
        /// <param name="captureConfigHandle">Handle to the capture configuration.</param>
        /// <returns>0 if successful, non-zero otherwise.</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int result = base.CollectInformation(captureConfigHandle);
            if (result == 0)
            {
                // Looks only at the snapshot root, which is a WPFPopup when the menu was captured
                // from its popup window. Marks that popup as not a submenu.
                WPFPopup contextMenuPopup = this.elementInfo.SnapshotGenerator.RootWPFElement as WPFPopup;
                if (contextMenuPopup != null)
                {
                    result = contextMenuPopup.SetAsSubmenu(false);
                }
            }

            return result;
        }

        public override bool IsTransient()
        {
            return true;
        }

        protected override string GetMenuType()
        {
            return "Context";
        }

        protected override string GetMenuSubType()
        {
            return "ContextMenu";
        }
    }
}
