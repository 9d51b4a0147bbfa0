namespace Capture.WPF3
{
    /// <summary>
    /// Class which represents a DocumentViewer in the WPF auto test framework.
    /// </summary>
    public class WPFDocumentViewerBase : WPFControl
    {
        /// <summary>
        /// Initializes a new instance of the WPFDocumentViewerBase class.
        /// </summary>
        /// <param name="elementInfo">Element info is a utility class used in the construction of WPFElements.</param>
        public WPFDocumentViewerBase(WPFElementInfo elementInfo) : base(elementInfo, "GenericControl")
        {
        }
    }
}
