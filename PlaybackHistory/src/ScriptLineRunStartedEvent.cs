using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// An event that occurs when a script line has started.
    /// </summary>
    [Serializable()]
    public class ScriptLineRunStartedEvent : IdProvidingPlaybackEvent
    {
        /// <summary>
        /// The number of the script line in the associated script.
        /// </summary>
        readonly int lineNumber;

        /// <summary>
        /// The Playback Session being run, used as part of cache update.
        /// </summary>
        readonly long playbackSessionId;

        /// <summary>
        /// The unique database id for the stack frame that the script line run belongs to.
        /// </summary>
        readonly long stackFrameId = -1;

        /// <summary>
        /// The time at which the script line started.
        /// </summary>
        readonly DateTime startTime = DateTime.UtcNow;

        /// <summary>
        /// The script text from the line in the script.
        /// </summary>
        readonly string lineText = String.Empty;

        /// <summary>
        /// Extend this event to pass the data that indicates that a script line has started.
        /// </summary>
        /// <param name="playbackSessionId"> The Playback Session being run, used as part of cache update. </param>
        /// <param name="stackFrameId"> The unique database id for the stack frame that the script line run belongs to. </param>
        /// <param name="startTime"> The time at which the script line started. </param>
        /// <param name="lineNumber"> The number of the script line in the associated script. </param>
        /// <param name="lineText"> The script text from the line in the script. </param>
        public ScriptLineRunStartedEvent(long playbackSessionId, long stackFrameId, DateTime startTime, int lineNumber, string lineText)
        {
            // Start time and line text are kept in the order the caller gives; no run state is
            // stored, because a new row is always ACTIVE.
            this.stackFrameId = stackFrameId;
            this.startTime = startTime;
            this.lineNumber = lineNumber;
            this.lineText = lineText;
            this.playbackSessionId = playbackSessionId;
        }

        /// <summary>
        /// Store the data from the event fields in the database
        /// </summary>
        /// <param name="db">The database to store into.</param>
        /// <param name="transaction">The transaction for the store.</param>
        /// <returns>A result with the db unique id of the new script line, and the success of the db operation</returns>
        internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
        {
            bool succeeded = false;
            long scriptLineRunId = db.GetNextScriptLineRunId();

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.CommandText = db.FormatSql("INSERT INTO QAW_SCRIPT_LINE_RUN VALUES (@scriptLineRunId, @stackFrameId, @runState, @startTime, @endTime, @lineNumber, @lineText, @sequenceNumber)");
                command.Transaction = transaction;

                db.BindInt64ParamToCommand(command, "@scriptLineRunId", scriptLineRunId);
                db.BindInt64ParamToCommand(command, "@stackFrameId", this.stackFrameId);
                // A started line is always inserted as ACTIVE with a null end time;
                // ScriptLineRunEndedEvent fills in both later.
                db.BindInt16ParamToCommand(command, "@runState", (short)RunState.ACTIVE);
                db.BindDateTimeParamToCommand(command, "@startTime", this.startTime);
                db.BindNullDateTimeParamToCommand(command, "@endTime");
                db.BindInt32ParamToCommand(command, "@lineNumber", this.lineNumber);
                db.BindLongStringParamToCommand(command, "@lineText", this.lineText);
                db.BindInt64ParamToCommand(command, "@sequenceNumber", this.SequenceNumber);

                if (command.ExecuteNonQuery() == 1)
                {
                    succeeded = true;
                }
            }

            // The cache entry also starts as ACTIVE, so it matches the new row until the Ended
            // event updates it.
            var scriptLineRunDetails = new ScriptLineRunDetails(stackFrameId, scriptLineRunId, this.SequenceNumber, this.lineNumber,
                this.lineText, this.startTime, RunState.ACTIVE);
            db.CacheScriptLineRun(playbackSessionId, scriptLineRunDetails, transaction);

            long? lineRunId = null;
            if (succeeded)
            {
                lineRunId = scriptLineRunId;
            }
            return new ScriptLineRunStartedStorageResult(lineRunId);
        }
    }
}
