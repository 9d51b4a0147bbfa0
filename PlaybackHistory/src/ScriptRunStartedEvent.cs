using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// An event that occurs when a script has started.
    /// </summary>
    [Serializable()]
    public class ScriptRunStartedEvent : IdProvidingPlaybackEvent
    {
        /// <summary>
        /// The number of the datasheet iteration the script run is associated with.
        /// </summary>
        readonly int datasheetIteration;
        /// <summary>
        /// The unique database id for the playback session that contains the script run.
        /// </summary>
        readonly long playbackSessionId = -1;
        /// <summary>
        /// The unique database id for the script that run.
        /// </summary>
        readonly long scriptId = -1;
        /// <summary>
        /// The time at which the script run started.
        /// </summary>
        readonly DateTime startTime = DateTime.UtcNow;
        /// <summary>
        /// The number of the currently running script recognition iteration.
        /// </summary>
        readonly int runNumber = 1;

        /// <summary>
        /// Extend this event to pass the data that indicates that a Script has started.
        /// </summary>
        /// <param name="playbackSessionId"> The unique database id for the playback session that contains the script run. </param>
        /// <param name="scriptId"> The unique database id for the script that ran. </param>
        /// <param name="startTime"> The time at which the script run started. </param>
        /// <param name="datasheetIteration"> The number of the datasheet iteration that the script is run on. </param>
        /// <param name="runNumber"> The number of the currently running script recognition iteration. </param>
        public ScriptRunStartedEvent(long playbackSessionId, long scriptId, DateTime startTime, int datasheetIteration, int runNumber)
        {
            this.playbackSessionId = playbackSessionId;
            this.scriptId = scriptId;
            this.startTime = startTime;
            this.datasheetIteration = datasheetIteration;
            this.runNumber = runNumber;
        }

        /// <summary>
        /// Store the data from the event fields in the database
        /// </summary>
        /// <param name="db">The database to store into.</param>
        /// <param name="transaction">The transaction for the store.</param>
        /// <returns>A result with the db unique id of the new script run, and the success of the db operation</returns>
        internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
        {
            bool succeeded = false;
            // The id is reserved before the insert whether or not the insert succeeds.
            long scriptRunId = db.GetNextScriptRunId();

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.CommandText = db.FormatSql("INSERT INTO QAW_SCRIPT_RUN VALUES (@scriptRunId, @playbackSessionId, @scriptId, @startTime, @endTime, @runState, @datasheetIteration, @runNumber, @sequenceNumber)");
                command.Transaction = transaction;

                db.BindInt64ParamToCommand(command, "@scriptRunId", scriptRunId);
                db.BindInt64ParamToCommand(command, "@playbackSessionId", this.playbackSessionId);
                db.BindInt64ParamToCommand(command, "@scriptId", this.scriptId);
                db.BindDateTimeParamToCommand(command, "@startTime", this.startTime);
                // A new run is inserted with a null end time and ACTIVE state; ScriptRunEndedEvent
                // fills both in later.
                db.BindNullDateTimeParamToCommand(command, "@endTime");
                db.BindInt16ParamToCommand(command, "@runState", (short)RunState.ACTIVE);
                db.BindInt32ParamToCommand(command, "@datasheetIteration", this.datasheetIteration);
                db.BindInt32ParamToCommand(command, "@runNumber", this.runNumber);
                db.BindInt64ParamToCommand(command, "@sequenceNumber", this.SequenceNumber);

                if (command.ExecuteNonQuery() == 1)
                {
                    succeeded = true;
                }
            }

            // A null id tells the caller the insert failed.
            long? runId = null;
            if (succeeded)
            {
                runId = scriptRunId;
            }
            return new ScriptRunStartedStorageResult(runId);
        }
    }
}
