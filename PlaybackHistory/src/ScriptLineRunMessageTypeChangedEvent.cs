using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// An event that occurs when the type of a script message has changed.
    /// </summary>
    [Serializable()]
    public class ScriptLineRunMessageTypeChangedEvent : PlaybackEvent
    {
        /// <summary>
        /// The MessageType value representing if the message type is output, warning or error
        /// </summary>
        readonly MessageType newMessageType;
        /// <summary>
        /// The unique database id for the script line run message associated with the script line run.
        /// </summary>
        readonly long scriptLineRunMessageId = -1;
        /// <summary>
        /// The unique database id for the script line run associated with the script line run message.
        /// </summary>
        readonly long scriptLineRunId = -1;

        /// <summary>
        /// The Playback Session being run, used as part of cache update.
        /// </summary>
        readonly long playbackSessionId = -1;

        /// <summary>
        /// Extend this event to pass the data that indicates that the type of a script message has changed.
        /// </summary>
        /// <param name="playbackSessionId"> The Playback Session being run, used as part of cache update. </param>
        /// <param name="scriptLineRunId"> The unique database id for the script line run associated with the script line run message. </param>
        /// <param name="scriptLineRunMessageId">The unique database id for the script line run message.</param>
        /// <param name="newMessageType">The new message type assigned to the Script Run Message.</param>
        public ScriptLineRunMessageTypeChangedEvent(long playbackSessionId, long scriptLineRunId, long scriptLineRunMessageId, MessageType newMessageType)
        {
            // The line run and session ids are used only to find the cached message.
            this.scriptLineRunMessageId = scriptLineRunMessageId;
            this.newMessageType = newMessageType;
            this.scriptLineRunId = scriptLineRunId;
            this.playbackSessionId = playbackSessionId;
        }

        /// <summary>
        /// Store the data from the event fields in the database
        /// </summary>
        /// <param name="db">The database to store into.</param>
        /// <param name="transaction">The transaction for the store.</param>
        /// <returns>A ScriptLineRunMessageTypeChangedStorageResult containing the success of connecting to the database
        /// and storing the new message type, in the QAW_SCRIPT_LINE_RUN_MESSAGE table.</returns>
        internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
        {
            bool succeeded = false;

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                // Only the message id is used to find the row; the line run id does not narrow the
                // update.
                command.CommandText = db.FormatSql("UPDATE QAW_SCRIPT_LINE_RUN_MESSAGE SET SCRIPT_LINE_RUN_MESSAGE_TYPE = @messageType WHERE SCRIPT_LINE_RUN_MESSAGE_ID = @scriptLineRunMessageId");
                command.Transaction = transaction;

                db.BindInt16ParamToCommand(command, "@messageType", (short)this.newMessageType);
                db.BindInt64ParamToCommand(command, "@scriptLineRunMessageId", this.scriptLineRunMessageId);

                // Exactly one changed row counts as success.
                if (command.ExecuteNonQuery() == 1)
                {
                    succeeded = true;
                }
            }

            // The cache is updated whatever the result of the database update.
            db.CacheUpdatedMessageType(playbackSessionId, scriptLineRunId, scriptLineRunMessageId, newMessageType);

            return new ScriptLineRunMessageTypeChangedStorageResult(succeeded);
        }
    }
}
