using System;

namespace PlaybackHistory
{
    /// <summary>
    /// A storage result to record success in processing a
    /// line of script output, warning, or error message occurrence.
    /// </summary>
    [Serializable]
    public class ScriptLineRunMessageOccurredStorageResult : IdStorageResult
    {
        /// <summary>
        /// Clear the message processing flag and generate the storage result,
        /// which includes the success of the database operation and the db id for the new message.
        /// </summary>
        /// <param name="messageId">The primary key for the new message in the datbase.</param>
        public ScriptLineRunMessageOccurredStorageResult(long? messageId) : base(messageId)
        {
        }
    }
}
