namespace Capture.WPF3
{
    /// <summary>
    /// Represents Thumb in the WPF auto test framework
    /// </summary>
    public class WPFThumb : WPFControl
    {
        /// <summary>
        /// Initializes a new instance of the WPFThumb class.
        /// </summary>
        /// <param name="elementInfo">An instance of WPFElementInfo</param>
        public WPFThumb(WPFElementInfo elementInfo) : base(elementInfo, "GenericControl")
        {
        }
    }
}
