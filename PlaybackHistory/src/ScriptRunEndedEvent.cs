using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// An event that occurs when a script has ended.
    /// </summary>
    [Serializable()]
    public class ScriptRunEndedEvent : PlaybackEvent
    {
        /// <summary>
        /// The unique database id for the script run to finalize.
        /// </summary>
        readonly long scriptRunId = -1;
        /// <summary>
        /// The time at which the script run ended.
        /// </summary>
        readonly DateTime endTime = DateTime.UtcNow;
        /// <summary>
        /// The PlaybackStatus of the finished run.
        /// </summary>
        readonly RunState finalRunState = RunState.FAILED;

        /// <summary>
        /// Extend this event to pass the data that indicates that a script run has ended.
        /// </summary>
        /// <param name="scriptRunId"> The unique database id for the script run to finalize. </param>
        /// <param name="endTime"> The time at which the script run ended. </param>
        /// <param name="finalRunState"> The PlaybackStatus of the finished run. </param>
        public ScriptRunEndedEvent(long scriptRunId, DateTime endTime, RunState finalRunState)
        {
            this.scriptRunId = scriptRunId;
            this.endTime = endTime;
            this.finalRunState = finalRunState;
        }

        /// <summary>
        /// Store the data from the event fields in the database
        /// </summary>
        /// <param name="db">The database to store into.</param>
        /// <param name="transaction">The transaction for the store.</param>
        /// <returns>A ScriptRunEndedStorageResult containing the success of connecting to the database
        /// and storing the finish time and RunState, in the QAW_SCRIPT_RUN table.</returns>
        internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
        {
            bool succeeded = false;

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                // The script run row is found by its id only; exactly one changed row counts as
                // success.
                command.CommandText = db.FormatSql("UPDATE QAW_SCRIPT_RUN SET END_TIME = @endTime, RUN_STATE = @runState WHERE SCRIPT_RUN_ID = @scriptRunId");
                command.Transaction = transaction;

                db.BindDateTimeParamToCommand(command, "@endTime", this.endTime);
                db.BindInt16ParamToCommand(command, "@runState", (short)this.finalRunState);
                db.BindInt64ParamToCommand(command, "@scriptRunId", this.scriptRunId);

                if (command.ExecuteNonQuery() == 1)
                {
                    succeeded = true;
                }
            }
            
            // No cache is updated for a script run, unlike the line-run events.
            return new ScriptRunEndedStorageResult(succeeded);
        }
    }
}
