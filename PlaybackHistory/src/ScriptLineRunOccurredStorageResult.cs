using System;

namespace PlaybackHistory
{
    /// <summary>
    /// A storage result to record success in processing a
    /// line of script occurrence without running it.
    /// </summary>
    [Serializable]
    public class ScriptLineRunOccurredStorageResult : IdStorageResult
    {
        /// <summary>
        /// Clear the line processing flag and generate the storage result,
        /// which includes the success of the database operation and the db id for the new script line.
        /// </summary>
        /// <param name="scriptLineRunId">The primary key for the new script line in the datbase.</param>
        public ScriptLineRunOccurredStorageResult(long? scriptLineRunId) : base(scriptLineRunId)
        {
        }
    }
}
