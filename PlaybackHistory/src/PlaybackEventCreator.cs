/*
 * Holds the functions and entries needed to build one playback event and its description later.
 * IsReadyToSendToServer reports whether every non-null associated entry has its database id set.
 * CreateEvent runs the supplied function over those entries and, only when a sequence number is
 * required, copies the creator's number onto the result. CreateDescription runs the description
 * function over the same entries.
 */
namespace PlaybackHistory
{
    public class PlaybackEventCreator
    {
        private PlaybackEventDescriptionFunction playbackEventDescriptionFunction;
        private PlaybackEventFunction playbackEventFunction;
        private PlaybackHistoryEntry[] associatedEntries;

        /// <summary>
        /// Creates a PlaybackEventCreator
        /// </summary>
        /// <param name="playbackEventFunction">The method that will be called to create the event</param>
        /// <param name="playbackEventDescriptionFunction">The method that will be called to create the description</param>
        /// <param name="associatedEntries">The playback history entries associated with the event</param>
        /// <param name="requiresSequenceNumber">Does event require sequence number</param>
        public PlaybackEventCreator(
            PlaybackEventFunction playbackEventFunction,
            PlaybackEventDescriptionFunction playbackEventDescriptionFunction,
            PlaybackHistoryEntry[] associatedEntries,
            bool requiresSequenceNumber)
        {
            this.playbackEventFunction = playbackEventFunction;
            this.playbackEventDescriptionFunction = playbackEventDescriptionFunction;
            this.associatedEntries = associatedEntries;
            this.RequiresSequenceNumber = requiresSequenceNumber;
            // -1 matches the default on PlaybackEvent until a caller sets a real number.
            this.SequenceNumber = -1;
        }

        public readonly bool RequiresSequenceNumber;
        public long SequenceNumber { get; set; }

        public bool IsReadyToSendToServer
        {
            get
            {
                bool ready = true;

                // A null array or null entries count as ready; for example, entries {A, null}
                // become ready as soon as A's id is set.
                if (associatedEntries != null)
                {
                    foreach (var entry in associatedEntries)
                    {
                        if (entry != null && !entry.IsDatabaseIdSet)
                        {
                            ready = false;
                            break;
                        }
                    }
                }
                return ready;
            }
        }

        public PlaybackEvent CreateEvent()
        {
            var evt = playbackEventFunction(associatedEntries);
            // Otherwise the event keeps the number its function gave it, which is -1 for a fresh
            // PlaybackEvent.
            if (this.RequiresSequenceNumber)
            {
                evt.SequenceNumber = this.SequenceNumber;
            }

			return evt;
        }

		public string CreateDescription()
		{
			return playbackEventDescriptionFunction(associatedEntries);
		}
    }
}
