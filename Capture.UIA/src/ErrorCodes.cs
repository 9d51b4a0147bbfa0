namespace Capture.UIA
{
    /// <summary>
    /// Result codes of the UIA snapshot and of the date picker's control commands.
    /// </summary>
    internal enum ErrorCodes
    {
        ERROR_SUCCESS = 0,

        /// <summary>
        /// The UI Automation element went away while the snapshot was being taken.
        /// </summary>
        WINDOW_NOT_AVAILABLE = DNET11.ErrorCodes.ERROR_UIACAPTURE_ELEMENTGONE,

        ERROR_INVALID_SETDATEARG = DNET11.ErrorCodes.ERROR_CCMD_SETDATE_ARGS,
        ERROR_INVALID_SETDATETIMEARG = DNET11.ErrorCodes.ERROR_CCMD_SETDATETIME_ARGS,
    }
}
