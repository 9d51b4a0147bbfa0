using System;
using System.Collections;
using System.Collections.Generic;

namespace PlaybackHistory
{
    /// <summary>
    /// A map from dates to the count of ScriptLineRuns encountered during playback by success, failure and cancelation. A date is 
    /// entered in the collection (and counts are updated) based on the starttime of the ScriptLineRun. 
    /// </summary>
    public class DateSummaryCollection : IEnumerable<DateSummary>
    {
        /// <summary>
        /// Mapping from dates to the count of successes, failures and cancelations for script line run starttimes at that date.
        /// </summary>
        private SortedDictionary<DateTime, RunStateCountDictionary> dictionary = new SortedDictionary<DateTime, RunStateCountDictionary>();

        /// <summary>
        /// Adds a ScriptLineRun to the DateSummaryCollection. It will be counted based on the day that it starts and the RunState 
        /// provided.
        /// </summary>
        public void Add(DateTime startTime, RunState runState)
        {
            // Keys are truncated to midnight, so all runs starting on one calendar day share a
            // bucket regardless of time of day.
            DateTime datekey = startTime.Date;
            if (!dictionary.ContainsKey(datekey))
                dictionary[datekey] = new RunStateCountDictionary();
            // The indexer's get returns 0 for an unseen state, so the first increment stores 1
            // without a prior insert.
            dictionary[datekey][runState]++;
        }
        

        /// <summary>
        /// A wrapper for per-date mapping from RunState to integer. This supports enumeration to create DateSummary objects and 
        /// a property-like syntax for adding, retrieving and update RunState key values.
        /// </summary>
        private class RunStateCountDictionary
        {
            /// <summary>
            /// Mapping from runstate to an int, where the int represents the number of ScriptLineRuns with:
            ///   * A date equal to the mapping's associated date
            ///   * A runstate equal to the mappings's key runstate
            /// </summary>
            private Dictionary<RunState, int> dictionary = new Dictionary<RunState, int>();

            /// <summary>
            /// Looks up the count for a given RunState on a given date.
            /// </summary>
            public int this[RunState runstate]
            {
                get
                {
                    // Missing states read as zero rather than throwing.
                    int count = 0;
                    dictionary.TryGetValue(runstate, out count);
                    return count;
                }

                set
                {
                    dictionary[runstate] = value;
                }
            }

            /// <summary>
            /// Extracts a per-date summary of the runstate counts stored in the dictionary.
            /// </summary>
            public DateSummary GetDateSummary(DateTime date)
            {
                // Argument order must match the DateSummary constructor: successes, failures,
                // cancelations, inactives, actives.
                return new DateSummary(date, SuccessCount, FailureCount, CancelCount, InactiveCount, ActiveCount);
            }

            /// <summary>
            /// The number of playback sessions with success as their final playback state.
            /// </summary>
            public int SuccessCount { get { return this[RunState.SUCCEEDED]; } }

            /// <summary>
            /// The number of playback sessions with failure as their final playback state.
            /// </summary>
            public int FailureCount { get { return this[RunState.FAILED]; } }

            /// <summary>
            /// The number of playback sessions with cancelation as their final playback state.
            /// </summary>
            public int CancelCount { get { return this[RunState.CANCELED]; } }

            /// <summary>
            /// The number of lines that had not started running.
            /// </summary>
            /// <remarks>
            /// This should always be zero, as the runstate is never updated over the course of a script's playback.
            /// </remarks>
            public int InactiveCount {get{return this[RunState.INACTIVE]; } }

            /// <summary>
            /// The number of script lines that were executing.
            /// </summary>
            /// <remarks>
            /// This should always be zero, as the runstate is never updated over the course of a script's playback.
            /// </remarks>
            public int ActiveCount {get{return this[RunState.ACTIVE]; }}
        }

        #region IEnumerable<DateSummary> Members

        /// <summary>
        /// Enumerates a DateSummary for each date, in date order.
        /// </summary>
        IEnumerator<DateSummary> IEnumerable<DateSummary>.GetEnumerator()
        {
            // SortedDictionary enumerates keys ascending, so summaries come out oldest date first;
            // dates with no runs are absent.
            foreach (var stateDict in dictionary)
            {
                yield return stateDict.Value.GetDateSummary(stateDict.Key);
            }
        }

        #endregion
        #region IEnumerable Members

        /// <summary>
        /// Convenience Method
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<DateSummary>)this).GetEnumerator();
        }

        #endregion
    }
}
