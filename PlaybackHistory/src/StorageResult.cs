using System;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// Represents the result of attempting to store a PlaybackEvent.
    /// </summary>
    [Serializable()]
    public class StorageResult
    {
        public readonly bool Succeeded;

        public StorageResult(bool succeeded)
        {
            Succeeded = succeeded;
        }
    }
}
