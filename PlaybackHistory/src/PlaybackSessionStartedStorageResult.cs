/*
 * Storage result for a new session, carrying its database id, or null when the insert failed.
 */
using System;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class PlaybackSessionStartedStorageResult : IdStorageResult
	{
		#region Methods

		public PlaybackSessionStartedStorageResult(long? playbackSessionId)
			: base(playbackSessionId)
		{
		}

		#endregion Methods
	}
}
#pragma warning restore 665
