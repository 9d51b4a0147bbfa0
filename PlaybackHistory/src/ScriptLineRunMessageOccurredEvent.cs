using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// Class to contain data about an event when a line of script has output a message or an error has occurred.
    /// </summary>
    [Serializable()]
    public class ScriptLineRunMessageOccurredEvent : IdProvidingPlaybackEvent
    {
        /// <summary>
        /// The type of message such as output, or error.
        /// </summary>
        readonly MessageType messageType;

        /// <summary>
        /// The unique database id for the script line that the message occurred on.
        /// </summary>
        readonly long scriptLineRunId = -1;

        /// <summary>
        /// The text of the message. This can be output text or an exception stack trace.
        /// </summary>
        readonly string messageText = string.Empty;

        /// <summary>
        /// The Playback Session being run, used as part of cache update.
        /// </summary>
        readonly long playbackSessionId = -1;

        /// <summary>
        /// Create a new ScriptLineRunMessageOccuredEvent to hold info on an output, warning, or error message.
        /// </summary>
        /// <param name="playbackSessionId"> The Playback Session being run, used as part of cache update. </param>
        /// <param name="scriptLineRunId"> The unique database id for the script line that the message occurred on. </param>
        /// <param name="messageType"> The type of message such as output, or error. </param>
        /// <param name="messageText"> The text of the message. This can be output text or an exception stack trace. </param>
        public ScriptLineRunMessageOccurredEvent(long playbackSessionId, long scriptLineRunId, MessageType messageType, string messageText)
        {
            this.scriptLineRunId = scriptLineRunId;
            this.messageType = messageType;
            this.messageText = messageText;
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
            // The id is reserved before the insert; if the insert fails, that id is not reused
            // here.
            long scriptLineRunMessageId = db.GetNextScriptLineRunMessageId();

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                // The column order of the table has to match this VALUES list, since no column
                // names are given.
                command.CommandText = db.FormatSql("INSERT INTO QAW_SCRIPT_LINE_RUN_MESSAGE VALUES (@scriptLineRunMessageId, @scriptLineRunId, @messageType, @messageText, @sequenceNumber)");
                command.Transaction = transaction;

                db.BindInt64ParamToCommand(command, "@scriptLineRunMessageId", scriptLineRunMessageId);
                db.BindInt64ParamToCommand(command, "@scriptLineRunId", this.scriptLineRunId);
                db.BindInt16ParamToCommand(command, "@messageType", (short)this.messageType);
                db.BindLongStringParamToCommand(command, "@messageText", this.messageText);
                db.BindInt64ParamToCommand(command, "@sequenceNumber", this.SequenceNumber);

                if (command.ExecuteNonQuery() == 1)
                {
                    succeeded = true;
                }
            }

            // The message is cached with its reserved id even when the insert failed.
            var messageDetails = new ScriptLineRunMessageDetails(this.SequenceNumber, this.messageText, this.messageType, scriptLineRunMessageId);
            db.CacheMessage(playbackSessionId, scriptLineRunId, messageDetails);

            // A null id tells the caller the insert failed, so no entry is linked to an id that
            // does not exist.
            long? messageId = null;
            if (succeeded)
            {
                messageId = scriptLineRunMessageId;
            }

            return new ScriptLineRunMessageOccurredStorageResult(messageId);
        }
    }
}
