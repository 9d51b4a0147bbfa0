using System;

namespace PlaybackHistory
{
    /// <summary>
    /// A storage result to record success in processing a ScriptUsed event.
    /// </summary>
    [Serializable]
    public class ScriptUsedStorageResult : IdStorageResult
    {
        /// <summary>
        /// Generate the storage result,
        /// which includes the success of the database operation and the db id for the script.
        /// </summary>
        /// <param name="scriptId">The primary key for the script in the datbase.</param>
        public ScriptUsedStorageResult(long? scriptId) : base(scriptId)
        { }
    }
}
