using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// A storage result to record success in processing a
    /// line of script message type change.
    /// </summary>
    [Serializable]
    public class ScriptLineRunMessageTypeChangedStorageResult : StorageResult
    {
        /// <summary>
        /// Generate the storage result,
        /// which includes the success of the database operation.
        /// </summary>
        /// <param name="succeeded">The success of the actual database update of the message type.</param>
        public ScriptLineRunMessageTypeChangedStorageResult(bool succeeded)
            : base(succeeded)
        { }
    }
}
