namespace Capture.WPF3
{
    /// <summary>
    /// A WPF HwndHost. The native window it hosts is captured on its own, as a separate window.
    /// </summary>
    public class WPFHwndHost : WPFElement
    {
        public WPFHwndHost(WPFElementInfo elementInfo)
            : base(elementInfo, "GenericControl")
        {
        }
    }
}
