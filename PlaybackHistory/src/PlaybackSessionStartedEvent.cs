/*
 * Creates the database row for a new playback session. Store takes the next session id from the
 * database and inserts one row with the captured start details inside the caller's transaction. On
 * success it records the session in the database's cache and returns the id; on failure it returns
 * no id.
 */
using System;
using System.Data.Common;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class PlaybackSessionStartedEvent : IdProvidingPlaybackEvent
	{
		#region Fields

		private readonly string userName = String.Empty;
		private readonly string sessionName;
		private readonly PlaybackSessionType sessionType;
		/// <summary>
		/// This initializer is overwritten by the constructor's startTime.
		/// </summary>
		private readonly DateTime startTime = DateTime.UtcNow;
		private readonly bool lsAuthenticated;
		private readonly string containerName;
		private readonly string containerFileName;
		private readonly string hostName;
		private readonly bool? isRemote;

        private readonly String helixALMProjectUuid;
        private readonly Int32? helixALMTestCaseId;
        private readonly Int32? helixALMTestRunId;


		#endregion Fields

		#region Methods

        public PlaybackSessionStartedEvent(string sessionName, PlaybackSessionType sessionType, string userName, bool authenticatedWithLicenseServer, string containerName, string containerFileName, string hostName, DateTime startTime, bool? isRemote, String helixALMProjectUuid, Int32? helixALMTestCaseId, Int32? helixALMTestRunId)
		{
			this.sessionName = sessionName;
            this.sessionType = sessionType;
            this.userName = userName;
			this.lsAuthenticated = authenticatedWithLicenseServer;
			this.containerName = containerName;
			this.containerFileName = containerFileName;
			this.hostName = hostName;
			this.startTime = startTime;

			this.isRemote = isRemote;
            this.helixALMProjectUuid = helixALMProjectUuid;
            this.helixALMTestCaseId = helixALMTestCaseId;
            this.helixALMTestRunId = helixALMTestRunId;
		}

		internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
		{
			bool succeeded = false;
			// The id is taken before the insert and used as the row's key.
			long playbackSessionId = db.GetNextPlaybackSessionId();

			using( DbCommand cmd = transaction.Connection.CreateCommand() )
			{
				// VALUES names no columns, so the parameter order must match the table's column
				// order exactly; a new column needs a parameter in its matching place.
				cmd.CommandText = db.FormatSql("INSERT INTO QAW_PLAYBACK_SESSION VALUES (@playbackSessionId, @sessionName, @sessionType, @protocolVersion, @startTime, @endTime, @userName, @lsAuthenticated, @containerName, @runState, @containerFileName, @hostName, @isRemote, @ttProjectUuid, @ttTestCaseId, @ttTestRunId, @markedForRemoval)");
				cmd.Transaction = transaction;

				db.BindInt64ParamToCommand(cmd, "@playbackSessionId", playbackSessionId);
				db.BindLongStringParamToCommand(cmd, "@sessionName", this.sessionName);
				db.BindInt16ParamToCommand(cmd, "@sessionType", (short)sessionType);
				// A fixed protocol version is written with each new row.
				db.BindInt32ParamToCommand(cmd, "@protocolVersion", 4);
				db.BindDateTimeParamToCommand(cmd, "@startTime", startTime);
				// A new session has no end time yet, and it is ACTIVE until the ended event updates
				// its run state.
				db.BindNullDateTimeParamToCommand(cmd, "@endTime");
				db.BindShortStringParamToCommand(cmd, "@userName", this.userName);
				db.BindBoolParamToCommand(cmd, "@lsAuthenticated", lsAuthenticated);
				db.BindLongStringParamToCommand(cmd, "@containerName", containerName);
				db.BindInt16ParamToCommand(cmd, "@runState", (short)RunState.ACTIVE);
				db.BindLongStringParamToCommand(cmd, "@containerFileName", containerFileName);
				db.BindShortStringParamToCommand(cmd, "@hostName", hostName);
				db.BindNullableBoolParamToCommand(cmd, "@isRemote", isRemote);
				// The project UUID and the two record ids come straight from the session's TT
				// fields.
				db.BindHelixALMGuidToCommand(cmd, "@ttProjectUuid", helixALMProjectUuid);
				db.BindNullableHelixALMRecordIdToCommand(cmd, "@ttTestCaseId", helixALMTestCaseId);
				db.BindNullableHelixALMRecordIdToCommand(cmd, "@ttTestRunId", helixALMTestRunId);
				// New sessions start out not marked for removal.
				db.BindBoolParamToCommand(cmd, "@markedForRemoval", false);

				int numRowsChanged = cmd.ExecuteNonQuery();
				// Exactly one inserted row counts as success.
				if( numRowsChanged == 1 )
				{
					succeeded = true;
				}
			}

			long? sessionId = null;

			// Only a stored row yields an id and a cache entry; otherwise the result carries null.
			if (succeeded == true)
			{
				sessionId = playbackSessionId;
				db.CachePlaybackSessionStarted(sessionId.Value);
			}

			return new PlaybackSessionStartedStorageResult(sessionId);
		}

		#endregion Methods
	}
}
#pragma warning restore 665
