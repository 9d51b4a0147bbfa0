namespace Capture.WPF3
{
    using System;
    using System.Windows;
    using System.Windows.Navigation;

    /// <summary>
    /// Class which represents an navigation window in the WPF auto test framework.
    /// </summary>
    public class WPFNavigationWindow : WPFWindow
    {
        /// <summary>
        /// Initializes a new instance of the WPFNavigationWindow class.
        /// </summary>
        /// <param name="info">Element info is a utility class used in the construction of WPFElements.</param>
        public WPFNavigationWindow(WPFElementInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Collects the necessary information for a WPFNavigationWindow from the target application.
        /// </summary>
        /// <param name="captureConfigHandle">Handle to the capture configuration.</param>
        /// <returns>0 if successful, non-zero otherwise.</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int result = base.CollectInformation(captureConfigHandle);
            if (result == 0)
            {
                // The cast assumes a NavigationWindow. Before any navigation CurrentSource is null
                // and URL is recorded as empty.
                NavigationWindow navWindow = this.elementInfo.FrameworkElement as NavigationWindow;

                string url = string.Empty;
                Uri source = navWindow.CurrentSource;
                if (source != null)
                {
                    url = source.ToString();
                }

                this.AddProperty("URL", false, url);
            }

            return result;
        }
    }
}
