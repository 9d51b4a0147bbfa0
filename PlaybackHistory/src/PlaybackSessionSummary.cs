/*
 * Immutable summary of one stored playback session: id, name, type, host, start time, optional end
 * time and run state, all set once by the constructor.
 */
using System;
using System.Data.Common;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class PlaybackSessionSummary
	{
		#region Fields

		/// <summary>
		/// These initial values never survive, because the only constructor assigns every field.
		/// </summary>
		public readonly long DatabaseId = -1;
		public readonly string SessionName = String.Empty;
		public readonly PlaybackSessionType SessionType;
		public readonly string HostName = String.Empty;
		public readonly DateTime StartTime = DateTime.MinValue;
		public readonly DateTime? EndTime;
		public readonly RunState RunState;

		#endregion Fields

		#region Methods

		public PlaybackSessionSummary(long databaseId, string sessionName, PlaybackSessionType sessionType, string hostName, DateTime startTime, DateTime? endTime, RunState runState)
		{
			this.DatabaseId = databaseId;
			this.SessionName = sessionName;
			this.HostName = hostName;
			this.EndTime = endTime;
			this.StartTime = startTime;
			this.RunState = runState;
			this.SessionType = sessionType;
		}

		#endregion Methods
	}
}
#pragma warning restore 665
