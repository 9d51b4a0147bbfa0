/*
 * Names the UI Automation control type ids, so an element's integer ControlType can be cast and
 * compared as an enum.
 */
namespace Capture.UIA
{
    /// <summary>
    /// UI Automation control type identifiers, as returned by the ControlType property of an element.
    /// </summary>
    internal enum ControlType
    {
        Button = 50000,
        Calendar = 50001,
        CheckBox = 50002,
        ComboBox = 50003,
        Edit = 50004,
        Hyperlink = 50005,
        Image = 50006,
        ListItem = 50007,
        List = 50008,
        Menu = 50009,
        MenuBar = 50010,
        MenuItem = 50011,
        ProgressBar = 50012,
        RadioButton = 50013,
        ScrollBar = 50014,
        Slider = 50015,
        Spinner = 50016,
        /// <summary>
        /// The ids are UIA's own and skip some numbers. An id read from an element that matches no
        /// member still casts to this enum, but it fails every named comparison.
        /// </summary>
        Tab = 50018,
        TabItem = 50019,
        Text = 50020,
        ToolTip = 50022,
        Tree = 50023,
        TreeItem = 50024,
        Custom = 50025,
        Group = 50026,
        Thumb = 50027,
        DataGrid = 50028,
        DataItem = 50029,
        Window = 50032,
        Pane = 50033,
        Header = 50034,
        HeaderItem = 50035,
    }
}
