namespace Capture.WPF3
{
    /// <summary>
    /// Represents GridSplitter in the WPF auto test framework
    /// </summary>
    public class WPFGridSplitter : WPFThumb
    {
        /// <summary>
        /// Initializes a new instance of the WPFGridSplitter class.
        /// </summary>
        /// <param name="elementInfo">An instance of WPFElementInfo</param>
        public WPFGridSplitter(WPFElementInfo elementInfo) : base(elementInfo)
        {
        }
    }
}
