using System;

namespace PlaybackHistory
{
    /// <summary>
    /// A storage result to record success in processing a script ended event.
    /// </summary>
    [Serializable]
    public class ScriptRunEndedStorageResult : StorageResult
    {
        /// <summary>
        /// Store the success of the database operations for a script ended event.
        /// </summary>
        /// <param name="succeeded">The success of the actual database update
        /// of the script run finished time and RunState value.</param>
        public ScriptRunEndedStorageResult(bool succeeded) : base(succeeded)
        { }
    }
}
