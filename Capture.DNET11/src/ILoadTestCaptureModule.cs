namespace Capture.DNET11
{
	/// <summary>
	/// Exposes a contract on methods for attaching to a targeted application and running while suspending the speified applications
	/// functions. This can only be done for applications that use .NET.
	/// </summary>
	public interface ILoadTestCaptureModule
	{
		#region Methods

		/// <summary>
		/// Start intercepting subsequent function calls for load testing purposes.
		/// </summary>
		int StartLoadTestRecord();

		/// <summary>
		/// Complete intercepting function calls for load testing purposes.
		/// </summary>
		int StopLoadTestRecord();

		/// <summary>
		/// Pause intercepting function calls for load testing purposes.
		/// </summary>
		int SuspendLoadTestRecord();

		/// <summary>
		/// Resume intercepting function calls for load testing purposes.
		/// </summary>
		int ResumeLoadTestRecord();
 
		#endregion
	}
}
