using System;

namespace PlaybackHistory
{
    /// <summary>
    /// An abstract base class for anything that takes time to run in Playback that we would like information about
    /// stored in the database.
    /// </summary>
    [Serializable]
    public abstract class TimedPlaybackHistoryEntry : PlaybackHistoryEntry
    {
        private RunState runState;
        protected abstract void SendStartedEvent();
        protected abstract void SendEndedEvent();
        protected abstract void ChildHasFinished();

        private DateTime startTime = DateTime.MinValue;
        private DateTime endTime = DateTime.MinValue;
        private RunState finalRunState = RunState.SUCCEEDED;

        public TimedPlaybackHistoryEntry(IPlaybackHistoryCollectorFactory playbackHistoryCollectorFactory)
            : base(playbackHistoryCollectorFactory)
        {
        }

        public TimedPlaybackHistoryEntry(PlaybackHistoryEntry parent)
            : base(parent)
        {
        }

        internal void Started()
        {
            startTime = DateTime.UtcNow;
            SendStartedEvent();
        }

        public void Ended()
        {
            endTime = DateTime.UtcNow;

            // RunState takes the final state only when Ended is called, so it reads as the default
            // value while the entry is still running.
            runState = FinalRunState;

            // The parent is told about the finish before this entry's own ended event is sent.
            if (Parent is TimedPlaybackHistoryEntry)
            {
                ((TimedPlaybackHistoryEntry)Parent).ChildHasFinished();
            }

            SendEndedEvent();
        }

        public RunState RunState
        {
            get { return this.runState; }
        }

        /// <summary>
        /// Once the final state is CANCELED it stays CANCELED, whatever is set later, so a later
        /// success or failure cannot hide a cancel.
        /// </summary>
        internal RunState FinalRunState
        {
            get { return finalRunState; }
            set
            {
                // Any attempt to change the final run state once it's been set to canceled will
                // be ignored.
                if (finalRunState != RunState.CANCELED)
                {
                    finalRunState = value;
                }
            }
        }

        public DateTime StartTime
        {
            get { return this.startTime; }
        }

        public DateTime EndTime
        {
            get { return this.endTime; }
        }
    }
}
