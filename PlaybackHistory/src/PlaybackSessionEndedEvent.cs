/*
 * Marks a stored playback session as finished. Store updates the session's end time and run state
 * inside the caller's transaction, then records the end in the database's session cache.
 */
using System;
using System.Data.Common;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class PlaybackSessionEndedEvent : PlaybackEvent
	{
		#region Fields

		/// <summary>
		/// These initial values are overwritten by the only constructor.
		/// </summary>
		private readonly long playbackSessionId = -1;
		private readonly DateTime endTime = DateTime.UtcNow;
		private readonly RunState finalRunState = RunState.FAILED;

		#endregion Fields

		#region Methods

		public PlaybackSessionEndedEvent(long playbackSessionId, DateTime endTime, RunState finalRunState)
		{
			this.playbackSessionId = playbackSessionId;
			this.endTime = endTime;
			this.finalRunState = finalRunState;
		}

		internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
		{
			bool succeeded = false;

			using( DbCommand cmd = transaction.Connection.CreateCommand() )
			{
				cmd.CommandText = db.FormatSql("UPDATE QAW_PLAYBACK_SESSION SET END_TIME = @endTime, RUN_STATE = @runState WHERE PLAYBACK_SESSION_ID = @playbackSessionId");
				cmd.Transaction = transaction;

				db.BindDateTimeParamToCommand(cmd, "@endTime", endTime);
				db.BindInt16ParamToCommand(cmd, "@runState", (short)finalRunState);
				db.BindInt64ParamToCommand(cmd, "@playbackSessionId", playbackSessionId);

				int numRowsChanged = cmd.ExecuteNonQuery();
				// Success means exactly one row matched the id; zero rows, as for an unknown id,
				// gives false.
				if( numRowsChanged == 1 )
				{
					succeeded = true;
				}
			}

			// Runs whether or not the update matched a row.
			db.CachePlaybackSessionEnded(playbackSessionId, finalRunState);
			
			return new PlaybackSessionEndedStorageResult(succeeded);
		}

		#endregion Methods
	}
}
#pragma warning restore 665
