/*
 * Serializable record of one load test's results, paired with its playback session summary for
 * display. Its counters match the values LoadTestEndedEvent writes into QAW_LOAD_TEST.
 */
using System;

namespace PlaybackHistory
{
    /// <summary>
    /// Contains information for displaying load test playback session details.
    /// </summary>
    [Serializable]
    public class LoadTestPlaybackSessionDetails
    {
        #region Public Members
        
        /// <summary>
        /// Summary of the playback session this load test ran under.
        /// </summary>
        public readonly PlaybackSessionSummary Summary;
        public readonly int TotalVirtualUsers;
        public readonly int PeakConcurrentVirtualUsers;
        public readonly int NumPageHits;
        /// <summary>
        /// Byte totals, response times and message counts use long, while user and hit counts use
        /// int.
        /// </summary>
        public readonly long NumBytesSent;
        public readonly long NumBytesReceived;
        public readonly long MinResponseTimeMs;
        public readonly long MaxResponseTimeMs;
        /// <summary>
        /// The three response times are passed in as they are; the constructor derives none of them
        /// from the others.
        /// </summary>
        public readonly long AvgResponseTimeMs;
        public readonly long NumWarnings;
        public readonly long NumErrors;

        #endregion

        #region Public Methods
        
        public LoadTestPlaybackSessionDetails(PlaybackSessionSummary summary, int totalVirtualUsers, int peakConcurrentVirtualUsers, int numPageHits, 
            long numBytesSent, long numBytesReceived, long minResponseTimeMs, long maxResponseTimeMs, 
            long avgResponseTimeMs, long numWarnings, long numErrors)
        {
            // Every field is readonly and set only here, so an instance never changes after
            // construction.
            this.Summary = summary;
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

        #endregion
    }
}
