namespace Capture.WPF3
{
    /// <summary>
    /// A WPF Separator. Inside menus and toolbars it is wrapped as a separator menu item (see
    /// WPFToolBar.WrapChild).
    /// </summary>
    public class WPFSeparator : WPFControl
    {
        public WPFSeparator(WPFElementInfo elementInfo)
            : base(elementInfo, "GenericControl")
        {
        }
    }
}
