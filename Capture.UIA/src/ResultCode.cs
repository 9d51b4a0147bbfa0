namespace Capture.UIA
{
    /// <summary>
    /// Result codes returned by the UIA controls' capture methods. The error codes are the
    /// recorder's control command codes.
    /// </summary>
    internal static class ResultCode
    {
        public const int SUCCESS = 0;

        /// <summary>
        /// A control command changed the control and was rewritten to NoOp: the snapshot is taken again.
        /// </summary>
        public const int SUCCESS_DO_NOT_PROCESS_CONTROL_COMMANDS = DNET11.ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT;

        public const int ERROR_SETVALUE_OUT_OF_RANGE = DNET11.ErrorCodes.ERROR_CCMD_SETVALUE_RANGE;
        public const int ERROR_SETVALUE_FAILED = DNET11.ErrorCodes.ERROR_CCMD_SETVALUE_UNKNOWN;
        public const int ERROR_MISSING_VALUE_COMMAND = DNET11.ErrorCodes.ERROR_CCMD_SETVALUE_ARGS;
        public const int ERROR_SET_TEXT_MISSING_VALUE = DNET11.ErrorCodes.ERROR_CCMD_SETTEXT_ARGS;
        public const int ERROR_SET_TEXT_FAILED = DNET11.ErrorCodes.ERROR_CCMD_SETTEXT_UNKNOWN;
    }
}
