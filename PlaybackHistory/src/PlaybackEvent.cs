/*
 * Base for serializable playback events, each of which writes itself to the history database
 * inside a caller's transaction.
 */
using System;
using System.Data.Common;

namespace PlaybackHistory
{
    [Serializable]
    public abstract class PlaybackEvent
    {
        public PlaybackEvent()
        {
        }

        public virtual bool StorageProvidesIds { get { return false; } }

        /// <summary>
        /// Starts at -1 until a creator or caller assigns a number.
        /// </summary>
        private long sequenceNumber = -1;
        public long SequenceNumber
        {
            get
            {
                return sequenceNumber;
            }
            set
            {
                this.sequenceNumber = value;
            }
        }

        internal abstract StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction);
    }
}
