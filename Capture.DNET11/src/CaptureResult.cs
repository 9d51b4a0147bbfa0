using System;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// Capture and control command results, with the values of ErrorCodes.
	/// </summary>
	[ComVisible(false)]
	public enum CaptureResult
	{
		CAPTURE_NO_ERROR = 0,
		CAPTURE_SETDATE_DATERANGE_ERR = ErrorCodes.ERROR_CCMD_SETDATE_RANGE,
		CAPTURE_SETDATE_UNKNOWN_ERR = ErrorCodes.ERROR_CCMD_SETDATE_UNKNOWN,
		CAPTURE_SETDATETIME_RANGE_ERR = ErrorCodes.ERROR_CCMD_SETDATETIME_RANGE,
		CAPTURE_SETDATETIME_UNKNOWN_ERR = ErrorCodes.ERROR_CCMD_SETDATETIME_UNKNOWN,
		CAPTURE_SETTIME_TIMERANGE_ERR = ErrorCodes.ERROR_CCMD_SETTIME_RANGE,
		CAPTURE_SETTIME_UNKNOWN_ERR = ErrorCodes.ERROR_CCMD_SETTIME_UNKNOWN,
		CAPTURE_SETVALUE_UNKNOWN_ERR = ErrorCodes.ERROR_CCMD_SETVALUE_UNKNOWN,
		CAPTURE_SETVALUE_INVALIDVALUE_ERR = ErrorCodes.ERROR_CCMD_SETVALUE_ARGS,
		/// <summary>
		/// A control command was carried out and rewritten as NoOp, so the snapshot is taken again.
		/// </summary>
		CAPTURE_CONTROL_COMMANDS_PROCESSED = ErrorCodes.ERROR_COREMODULE_RESTART_FULLSNAPSHOT
	}
}
