using System;

namespace PlaybackHistory
{
    /// <summary>
    /// The number of success/failure/incomplete/canceled playback sessions on a date.
    /// </summary>
    [Serializable]
    public class DateSummary : RunStateCounter
    {
        /// <summary>
        /// The date for this set of RunState counts.
        /// </summary>
        public readonly DateTime Date;

        /// <summary>
        /// Make a new DateSummary with values.
        /// </summary>
        public DateSummary(DateTime startDate, int successes, int failures, int cancelations, int inactives, int actives) :
            base(successes, failures, cancelations, inactives, actives)
        {
            // Truncated again here so a summary built with a time of day still compares equal by
            // date.
            this.Date = startDate.Date;
        }
    }
}
