/*
 * Persists one stack frame row. Store takes a fresh id from the database and inserts a
 * QAW_STACK_FRAME row inside the caller's transaction. It returns that id in a
 * StackFrameCreateStorageResult only when exactly one row was written, and a null id otherwise.
 */
using System;
using System.Xml.Serialization;
using System.Data.Common;

namespace PlaybackHistory
{
    /// <summary>
    /// Represents the storage event for constructing matching StackFrameDetails.
    /// </summary>
    [Serializable()]
    public class StackFrameCreatedEvent : IdProvidingPlaybackEvent
    {
        private long scriptRunId;
        private long? declaringScriptId;
        private long? callingScriptLineRunId;
        private string stackFrameName;

        public StackFrameCreatedEvent(long scriptRunId, long? declaringScriptId, long? callingScriptLineRunId, string stackFrameName)
        {
            this.scriptRunId = scriptRunId;
            this.declaringScriptId = declaringScriptId;
            this.callingScriptLineRunId = callingScriptLineRunId;
            this.stackFrameName = stackFrameName;
        }

        internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
        {
            bool success = false;

            // The id is fetched before the insert so the same value can be bound as the key and
            // returned.
            long stackFrameId = db.GetNextStackFrameId();

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                // No column names are listed, so the parameters must follow the table's column
                // order exactly.
                command.CommandText = db.FormatSql("INSERT INTO QAW_STACK_FRAME VALUES (@stackFrameId, @scriptRunId, @declaringScriptId, @callingScriptLineRunId, @stackFrameName, @sequenceNumber)");
                // Enlists the command in the caller's transaction; committing or rolling back is
                // not done here.
                command.Transaction = transaction;

                db.BindInt64ParamToCommand(command, "@stackFrameId", stackFrameId);
                db.BindInt64ParamToCommand(command, "@scriptRunId", scriptRunId);
                // A frame with no declaring script or no calling line stores NULL in that column.
                db.BindNullableInt64ParamToCommand(command, "@declaringScriptId", declaringScriptId);
                db.BindNullableInt64ParamToCommand(command, "@callingScriptLineRunId", callingScriptLineRunId);
                db.BindLongStringParamToCommand(command, "@stackFrameName", stackFrameName);
                db.BindInt64ParamToCommand(command, "@sequenceNumber", SequenceNumber);

                if (command.ExecuteNonQuery() == 1)
                {
                    success = true;
                }
            }

            // Any row count other than one leaves the id null in the result.
            long? nullableStackFrameId = null;
            if (success == true)
            {
                nullableStackFrameId = stackFrameId;
            }

            return new StackFrameCreateStorageResult(nullableStackFrameId);
        }

    }

    /// <summary>
    /// Represents the result of storing a StackFrameCreatedEvent.
    /// </summary>
    [Serializable()]
    public class StackFrameCreateStorageResult : IdStorageResult
    {
        public StackFrameCreateStorageResult(long? stackFrameId)
            : base(stackFrameId)
        {
        }
    }
}
