using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// A storage result to record success in processing a script line ended event.
    /// </summary>
    [Serializable]
    public class ScriptLineRunEndedStorageResult : StorageResult
    {
        /// <summary>
        /// Store the success of the database operations for a script line ended event.
        /// </summary>
        /// <param name="succeeded">The success of the actual database update
        /// of the script line run finish time and RunState value.</param>
        public ScriptLineRunEndedStorageResult(bool succeeded) : base(succeeded)
        { }
    }
}
