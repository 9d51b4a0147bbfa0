/*
 * Captures the summary statistics of a finished load test as a history entry under a parent
 * playback session, and queues the event that records its end. Completed wraps those statistics in
 * a deferred function, so the LoadTestEndedEvent is built only when a queued creator later runs
 * it, using the database id of the first associated entry.
 */
using System;

namespace PlaybackHistory
{
    public class LoadTestSessionHistory : PlaybackHistoryEntry
    {
        public readonly System.Collections.Generic.IEnumerable<String> Scripts;
        public readonly Int32 TotalVirtualUsers;
        public readonly Int32 PeakConcurrentVirtualUsers;
        public readonly Int32 NumPageHits;
        public readonly Int64 NumBytesSent;
        public readonly Int64 NumBytesReceived;
        public readonly Int64 MinResponseTimeMs;
        public readonly Int64 MaxResponseTimeMs;
        public readonly Int64 AvgResponseTimeMs;
        public readonly Int64 NumWarnings;
        public readonly Int64 NumErrors;

        internal LoadTestSessionHistory(
            PlaybackSessionHistory parentPlaybackSessionHistory,
            System.Collections.Generic.IEnumerable<String> scripts,
            Int32 totalVirtualUsers,
            Int32 peakConcurrentVirtualUsers,
            Int32 numPageHits,
            Int64 numBytesSent,
            Int64 numBytesReceived,
            Int64 minResponseTimeMs,
            Int64 maxResponseTimeMs,
            Int64 avgResponseTimeMs,
            Int64 numWarnings,
            Int64 numErrors) : base(parentPlaybackSessionHistory)
        {
            this.Scripts = scripts;
            this.TotalVirtualUsers = totalVirtualUsers;
            this.PeakConcurrentVirtualUsers = peakConcurrentVirtualUsers;
            this.NumPageHits = numPageHits;
            this.NumBytesSent = numBytesSent;
            this.NumBytesReceived = numBytesReceived;
            this.MinResponseTimeMs = minResponseTimeMs;
            this.MaxResponseTimeMs = maxResponseTimeMs;
            this.AvgResponseTimeMs = avgResponseTimeMs;
            this.NumWarnings = numWarnings;
            this.NumErrors = numErrors;
        }

        /// <summary>
        /// The lambda runs later, when the creator builds the event; it reads this entry's
        /// read-only statistics at that time and needs the first associated entry's database id.
        /// </summary>
        internal void Completed()
        {
            var functionToLoadEventWithId = new PlaybackEventFunction(
                (associatedEntries) =>
                {
                    LoadTestEndedEvent evt = null;
                    // If the first associated entry has no database id yet, the function returns
                    // null instead of an event, so whoever calls it must handle a null result.
                    if (associatedEntries[0].DatabaseId.HasValue)
                    {
                        evt = new LoadTestEndedEvent(
                            associatedEntries[0].DatabaseId.Value,
                            this.TotalVirtualUsers,
                            this.PeakConcurrentVirtualUsers,
                            this.NumPageHits,
                            this.NumBytesSent,
                            this.NumBytesReceived,
                            this.MinResponseTimeMs,
                            this.MaxResponseTimeMs,
                            this.AvgResponseTimeMs,
                            this.NumWarnings,
                            this.NumErrors);
                    }

                    return evt;
                }
                );

            // The creator gets this entry, the deferred function, the inherited description
            // function, an array holding only the parent session, and false as its last argument.
            var creator = new IdProvidingPlaybackEventCreator(this, functionToLoadEventWithId, playbackEventDescriptionFunction, new PlaybackHistoryEntry[] { this.Parent }, false);
           
            // Only the creator is queued, not a finished event, so building the event waits until
            // the creator is taken from the queue and run.
            eventQueue.Enqueue(creator);
        }

        /// <summary>
        /// Returns a fixed type label rather than any of the statistics.
        /// </summary>
        public override string GetDescription()
        {
            return "LoadTestSessionHistory";
        }
    }
}
