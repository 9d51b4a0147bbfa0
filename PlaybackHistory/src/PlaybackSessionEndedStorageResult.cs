/*
 * Storage result returned after ending a session, holding only whether the update succeeded.
 */
using System;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class PlaybackSessionEndedStorageResult : StorageResult
	{
		#region Methods

		public PlaybackSessionEndedStorageResult(bool succeeded)
			: base(succeeded)
		{
		}

		#endregion Methods
	}
}
#pragma warning restore 665
