/*
 * Gathers the result codes and names used by the WPF capture code. Several classes and enums give
 * the same numbers under different names. Zero means success, and the core's ErrorCodes values
 * mark a command that was performed and rewritten to NoOp, or a failed SetValue, Select or
 * ScrollIntoView command. Property holds the names under which window properties are recorded; for
 * example, TEXT matches the "Text" that the WPF controls pass to AddProperty.
 */
using Capture.DNET11;

namespace Capture.WPF3
{
    /// <summary>
    /// Success code of CollectInformation and PerformControlCommands.
    /// </summary>
    public static class CaptureEvents
    {
        /// <summary>
        /// Same value as Constants.CAPTUREERR_OK and CaptureErrorCodes.NO_ERROR, so a check against
        /// any of them treats the same results as success.
        /// </summary>
        public const int NO_ERROR = 0;
    }

    public static class Constants
    {
        public const int CAPTUREERR_OK = 0;
    }

    /// <summary>
    /// Result codes of the control commands, taken from the core's error table.
    /// </summary>
    public static class CaptureErrorCodes
    {
        public const int NO_ERROR = 0;
        /// <summary>
        /// The core's restart-full-snapshot code, returned when a command changed the control: the
        /// snapshot is taken again instead of the result being reported as an error.
        /// </summary>
        public const int CONTROL_COMMAND_PUBLISHED = ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT;
        /// <summary>
        /// Each failure reuses a core ErrorCodes value, so the core reports it as its own SetValue,
        /// Select or ScrollIntoView error.
        /// </summary>
        public const int INVALID_SETSCROLLBAR_VALUE = ErrorCodes.ERROR_CCMD_SETVALUE_ARGS;
        public const int READ_ONLY_SETSCROLLBAR = ErrorCodes.ERROR_CCMD_SETVALUE_RANGE;
        public const int UNKNOWN_EXCEPTION_SETSCROLLBAR = ErrorCodes.ERROR_CCMD_SETVALUE_UNKNOWN;
        public const int INVALID_WPF_LB_SELECTION = ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN;
        public const int INVALID_WPF_LB_SCROLL_INDEX = ErrorCodes.ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN;
    }

    public enum CaptureReturnTypes
    {
        Success = 0,
        /// <summary>
        /// The same numbers as the SetValue entries of CaptureErrorCodes, typed as an enum, which
        /// has to be cast to int where a method returns an int.
        /// </summary>
        SetValueInvalid = ErrorCodes.ERROR_CCMD_SETVALUE_ARGS,
        SetValueOutOfRange = ErrorCodes.ERROR_CCMD_SETVALUE_RANGE,
        ValueNotSettable = ErrorCodes.ERROR_CCMD_SETVALUE_UNKNOWN
    }

    /// <summary>
    /// Finished is returned after a command was performed and rewritten to "NoOp".
    /// </summary>
    public enum CommandReturnTypes
    {
        Success = 0,
        /// <summary>
        /// Equal to CommandStatus.NOOP_PROCESSED and CaptureErrorCodes.CONTROL_COMMAND_PUBLISHED.
        /// </summary>
        Finished = ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT,
        NoValidChoice = ErrorCodes.ERROR_CCMD_SELECT_ARGS,
        NotSettable = ErrorCodes.ERROR_CCMD_SELECT_UNKNOWN
    }

    public static class CommandStatus
    {
        public const int SUCCESS = 0;
        public const int NOOP_PROCESSED = ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT;
    }

    /// <summary>
    /// Depths for the maxDepth argument of the WPFElement tree helpers.
    /// </summary>
    public enum TreeDescendant
    {
        /// <summary>
        /// A depth of 1 limits a tree walk to direct children.
        /// </summary>
        IMMEDIATE_DESCENDANTS = 1
    }

    /// <summary>
    /// Names of the window properties.
    /// </summary>
    public static class Property
    {
        public const string TEXT = "Text";
        public const string ISBROWSER = "Is Browser";
        /// <summary>
        /// Three separate flags, one for each window state.
        /// </summary>
        public const string ISMAXIMIZED = "Window Is Maximized";
        public const string ISMINIMIZED = "Window Is Minimized";
        public const string ISRESTORED = "Window Is Restored";
        public const string CANRESIZE = "Can Resize";
        public const string BORDER_HEIGHT = "Border Height";
        public const string BORDER_WIDTH = "Border Width";
        public const string MDI = "MDI";

        /// <summary>
        /// Named after the TitleBarMixin properties, with MAXIMIZE standing for its MaximizeRestore
        /// button.
        /// </summary>
        public const string TITLEBAR_VISIBLE = "Title Bar Visible";
        public const string TITLEBAR_RECTANGLE = "Title Bar Rectangle";
        public const string TITLEBAR_HAS_MINIMIZE_BUTTON = "Title Bar Has Minimize Button";
        public const string TITLEBAR_MINIMIZE_BUTTON_ENABLED = "Title Bar Minimize Button Enabled";
        public const string TITLEBAR_MINIMIZE_BUTTON_RECTANGLE = "Title Bar Minimize Button Rectangle";
        public const string TITLEBAR_HAS_MAXIMIZE_BUTTON = "Title Bar Has Maximize Button";
        public const string TITLEBAR_MAXIMIZE_BUTTON_ENABLED = "Title Bar Maximize Button Enabled";
        public const string TITLEBAR_MAXIMIZE_BUTTON_RECTANGLE = "Title Bar Maximize Button Rectangle";
        public const string TITLEBAR_HAS_HELP_BUTTON = "Title Bar Has Help Button";
        public const string TITLEBAR_HELP_BUTTON_ENABLED = "Title Bar Help Button Enabled";
        public const string TITLEBAR_HELP_BUTTON_RECTANGLE = "Title Bar Help Button Rectangle";
        public const string TITLEBAR_HAS_CLOSE_BUTTON = "Title Bar Has Close Button";
        public const string TITLEBAR_CLOSE_BUTTON_ENABLED = "Title Bar Close Button Enabled";
        public const string TITLEBAR_CLOSE_BUTTON_RECTANGLE = "Title Bar Close Button Rectangle";

        /// <summary>
        /// These describe a window embedded from another process: its own ids and the ids of its
        /// parent and top-level parent.
        /// </summary>
        public const string EMBEDDED_PROCESS_PREV_SIBLING_ID = "Embedded Process Prev Sibling Id";
        public const string EMBEDDED_PROCESS_CONTROL = "Embedded Process Control";
        public const string EMBEDDED_PROCESS_PROCESS_ID = "Embedded Process Process Id";
        public const string EMBEDDED_PROCESS_PARENT_ID = "Embedded Process Parent Id";
        public const string EMBEDDED_PROCESS_PARENT_PROCESS_ID = "Embedded Process Parent Process Id";
        public const string EMBEDDED_PROCESS_TOP_LEVEL_PARENT_ID = "Embedded Process Top Level Parent Id";
        public const string EMBEDDED_PROCESS_APPLET = "Embedded Process Applet";
    }
}
