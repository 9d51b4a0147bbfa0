using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// An event that occurs when a script line has ended.
    /// </summary>
    [Serializable()]
    public class ScriptLineRunEndedEvent : PlaybackEvent
    {
        /// <summary>
        /// The unique database id for the script line that has ended.
        /// </summary>
        readonly long scriptLineRunId = -1;

        /// <summary>
        /// The time at which the script line ended.
        /// </summary>
        readonly DateTime endTime = DateTime.UtcNow;

        /// <summary>
        /// The state in which the script line execution resulted.
        /// </summary>
        readonly RunState finalRunState = RunState.FAILED;

        /// <summary>
        /// The Playback Session being run, used as part of cache update.
        /// </summary>
        readonly long playbackSessionId = -1;

        /// <summary>
        /// Extend this event to pass the data that indicates that a script line has ended.
        /// </summary>
        /// <param name="playbackSessionId"> The Playback Session being run, used as part of cache update. </param>
        /// <param name="scriptLineRunId"> The unique database id for the script line that has ended. </param>
        /// <param name="endTime"> The time at which the script line ended. </param>
        /// <param name="finalRunState"> The state in which the script line execution resulted. </param>
        public ScriptLineRunEndedEvent(long playbackSessionId, long scriptLineRunId, DateTime endTime, RunState finalRunState)
        {
            // The session id is used only for the cache update; the database row is keyed by
            // scriptLineRunId alone.
            this.scriptLineRunId = scriptLineRunId;
            this.endTime = endTime;
            this.finalRunState = finalRunState;
            this.playbackSessionId = playbackSessionId;
        }

        /// <summary>
        /// Store the data from the event fields in the database
        /// </summary>
        /// <param name="db">The database to store into.</param>
        /// <param name="transaction">The transaction for the store.</param>
        /// <returns>A ScriptLineRunEndedStorageResult containing the success of connecting to the database
        /// and storing the finish time and RunState, in the QAW_SCRIPT_LINE_RUN table.</returns>
        internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
        {
            bool succeeded = false;

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.CommandText = db.FormatSql("UPDATE QAW_SCRIPT_LINE_RUN SET END_TIME = @endTime, RUN_STATE = @runState WHERE SCRIPT_LINE_RUN_ID = @scriptLineRunId");
                command.Transaction = transaction;

                db.BindDateTimeParamToCommand(command, "@endTime", this.endTime);
                db.BindInt16ParamToCommand(command, "@runState", (short)this.finalRunState);
                db.BindInt64ParamToCommand(command, "@scriptLineRunId", this.scriptLineRunId);

                // Success requires exactly one row updated; zero rows, for example when the id is
                // unknown, reports failure.
                if (command.ExecuteNonQuery() == 1)
                {
                    succeeded = true;
                }
            }

            // The cache is updated even when the database update failed, so the two can differ.
            db.CacheUpdatedRunState(playbackSessionId, scriptLineRunId, finalRunState);

            return new ScriptLineRunEndedStorageResult(succeeded);
        }
    }
}
