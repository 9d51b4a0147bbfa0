namespace Capture.DNET2
{
	/// <summary>
	/// Optional hooks that mirror the load-test lifecycle calls of IDNETCaptureModule; each returns
	/// a result code.
	/// </summary>
	public interface ILoadTestCaptureModule
	{
		/// <summary>
		/// Called after calling IDNETCaptureModule.StartLoadTestRecord.
		/// This method is typically used to hookup notification of property changes
		/// for controls is Capture controls.
		/// </summary>
		int StartLoadTestRecord();

		/// <summary>
		/// Called after calling IDNETCaptureModule.StopLoadTestRecord.
		/// This method is typically used to remove the notification hookup
		/// setup by the StartLoadTestRecord call.
		/// </summary>
		int StopLoadTestRecord();

		/// <summary>
		/// Called after calling IDNETCaptureModule.SuspendLoadTestRecord
		/// </summary>
		int SuspendLoadTestRecord();

		/// <summary>
		/// Called after calling IDNETCaptureModule.ResumeLoadTestRecord
		/// </summary>
		int ResumeLoadTestRecord();

	} // end of ILoadTestCaptureModule
} // end of namespace
