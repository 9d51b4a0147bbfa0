/*
 * Single-run options. The run falls on Date's calendar day at Hour:Minute, and Recurring is false,
 * so the owning schedule item counts as expired once it has run.
 */
using System;

namespace PlaybackHistory.DataRemovalSchedule.Options
{
    [ Serializable ]
    public class OneTimeDataRemovalScheduleOptions : DataRemovalScheduleOptions
    {
        public OneTimeDataRemovalScheduleOptions()
        {
        }

        public OneTimeDataRemovalScheduleOptions( DateTime timeOfDay, DateTime date ) : base ( DataRemovalFrequency.Once, timeOfDay )
        {
            this.Date = date;
        }

        public DateTime Date { get; set; }

        public override bool Recurring {
            get { return false; }            
        }

        public override DateTime CalculateNextScheduledRun()
        {
            // The result is not compared with now, so it can lie in the past.
            return new DateTime( Date.Year, Date.Month, Date.Day, this.Hour, this.Minute, 0 );
        }
    }
}
