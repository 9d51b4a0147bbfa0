using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// An event that occurs when a line of script was not able to start before the SRE started,
    /// such as a syntax error on the previous line causes the SRE to not be able to start, for example.
    /// </summary>
    [Serializable()]
    public class ScriptLineRunOccurredEvent : IdProvidingPlaybackEvent
    {
        /// <summary>
        /// The number of the script line in the associated script.
        /// </summary>
        readonly int lineNumber;
        /// <summary>
        /// The unique database id for the stack frame that the script line run belongs to.
        /// </summary>
        readonly long stackFrameId = -1;
        /// <summary>
        /// The state in which the script line execution resulted.
        /// </summary>
        readonly RunState finalRunState = RunState.FAILED;
        /// <summary>
        /// The time at which the script line started.
        /// </summary>
        readonly DateTime startTime = DateTime.UtcNow;
        /// <summary>
        /// The time at which the script line ended.
        /// </summary>
        readonly DateTime endTime = DateTime.UtcNow;
        /// <summary>
        /// The script text from the line in the script.
        /// </summary>
        readonly string lineText = String.Empty;

        /// <summary>
        /// The Playback Session being run, used as part of cache update.
        /// </summary>
        readonly long playbackSessionId = -1;

        /// <summary>
        /// Extend this event to pass the data that indicates that a script line has occurred without running.
        /// </summary>
        /// <param name="playbackSessionId"> The Playback Session being run, used as part of cache update. </param>
        /// <param name="stackFrameId"> The unique database id for the stack frame that the script line run belongs to. </param>
        /// <param name="finalRunState"> The state in which the script line execution resulted. </param>
        /// <param name="startTime"> The time at which the script line started. </param>
        /// <param name="endTime"> The time at which the script line ended. </param>
        /// <param name="lineNumber"> The number of the script line in the associated script. </param>
        /// <param name="lineText"> The script text from the line in the script. </param>
        public ScriptLineRunOccurredEvent(long playbackSessionId, long stackFrameId, RunState finalRunState,
            DateTime startTime, DateTime endTime, int lineNumber, string lineText)
        {
            // This event inserts a finished row in one step, so both start and end times and the
            // final state are given.
            this.stackFrameId = stackFrameId;
            this.finalRunState = finalRunState;
            this.startTime = startTime;
            this.endTime = endTime;
            this.lineNumber = lineNumber;
            this.lineText = lineText;
            this.playbackSessionId = playbackSessionId;
        }

        /// <summary>
        /// Store the data from the event fields in the database
        /// </summary>
        /// <param name="db">The database to store into.</param>
        /// <param name="transaction">The transaction for the store.</param>
        /// <returns>A result with the db unique id of the new script line run, and the success of the db operation</returns>
        internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
        {
            bool succeeded = false;
            // A fresh line run id is taken even if the insert later fails.
            long scriptLineRunId = db.GetNextScriptLineRunId();

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                // This uses the same insert as the Started event, but with real end time and state
                // instead of null and ACTIVE.
                command.CommandText = db.FormatSql("INSERT INTO QAW_SCRIPT_LINE_RUN VALUES (@scriptLineRunId, @stackFrameId, @runState, @startTime, @endTime, @lineNumber, @lineText, @sequenceNumber)");
                command.Transaction = transaction;

                db.BindInt64ParamToCommand(command, "@scriptLineRunId", scriptLineRunId);
                db.BindInt64ParamToCommand(command, "@stackFrameId", this.stackFrameId);
                db.BindInt16ParamToCommand(command, "@runState", (short)this.finalRunState);
                db.BindDateTimeParamToCommand(command, "@startTime", this.startTime);
                db.BindDateTimeParamToCommand(command, "@endTime", this.endTime);
                db.BindInt32ParamToCommand(command, "@lineNumber", this.lineNumber);
                db.BindLongStringParamToCommand(command, "@lineText", this.lineText);
                db.BindInt64ParamToCommand(command, "@sequenceNumber", this.SequenceNumber);

                if (command.ExecuteNonQuery() == 1)
                {
                    succeeded = true;
                }
            }

            // The cache gets start time and final state but no end time.
            var scriptLineRunDetails = new ScriptLineRunDetails(this.stackFrameId, scriptLineRunId, this.SequenceNumber, this.lineNumber,
                this.lineText, this.startTime, this.finalRunState);
            // Unlike the message cache, this cache call receives the transaction.
            db.CacheScriptLineRun(this.playbackSessionId, scriptLineRunDetails, transaction);

            // A null id marks a failed insert, so no later event uses an id that has no row.
            long? lineRunId = null;
            if (succeeded)
            {
                lineRunId = scriptLineRunId;
            }
            return new ScriptLineRunOccurredStorageResult(lineRunId);
        }
    }
}
