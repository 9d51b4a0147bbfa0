using System;

namespace PlaybackHistory
{
    /// <summary>
    /// A storage result to record success in processing a script start event.
    /// </summary>
    [Serializable]
    public class ScriptRunStartedStorageResult : IdStorageResult
    {
        /// <summary>
        /// Clear the script processing flag and generate the storage result,
        /// which includes the success of the database operation and the db id for the new script run.
        /// </summary>
        /// <param name="scriptRunId">The primary key for the new script run in the datbase.</param>
        public ScriptRunStartedStorageResult(long? scriptRunId) : base(scriptRunId)
        { }
    }
}
