/*
 * Renames a stored playback session. Store updates the name column for the session id within the
 * caller's transaction and reports success as a plain storage result.
 */
using System;
using System.Data.Common;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class PlaybackSessionNameChangedEvent : PlaybackEvent
	{
		#region Fields

		private readonly long playbackSessionId;
		private readonly string playbackSessionName;

		#endregion Fields

		#region Methods

		public PlaybackSessionNameChangedEvent(long playbackSessionId, string playbackSessionName)
		{
			this.playbackSessionId = playbackSessionId;
			this.playbackSessionName = playbackSessionName;
		}

		internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
		{
			bool succeeded = false;

			using( DbCommand cmd = transaction.Connection.CreateCommand() )
			{
				cmd.CommandText = db.FormatSql("UPDATE QAW_PLAYBACK_SESSION SET PLAYBACK_SESSION_NAME = @playbackSessionName WHERE PLAYBACK_SESSION_ID = @playbackSessionId");
				cmd.Transaction = transaction;

				// The name may be null, since the session stores empty names as null.
				db.BindLongStringParamToCommand(cmd, "@playbackSessionName", playbackSessionName);
				db.BindInt64ParamToCommand(cmd, "@playbackSessionId", playbackSessionId);

				int numRowsChanged = cmd.ExecuteNonQuery();
				// Succeeds only when exactly one row matched; an unknown id changes nothing and
				// reports false.
				if( numRowsChanged == 1 )
				{
					succeeded = true;
				}
			}

			return new StorageResult(succeeded);
		}

		#endregion Methods
	}
}
#pragma warning restore 665
