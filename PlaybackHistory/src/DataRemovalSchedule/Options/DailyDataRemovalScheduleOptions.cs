/*
 * Computes the next daily run: today at Hour:Minute, or the same time tomorrow if that moment has
 * already passed.
 */
using System;

namespace PlaybackHistory.DataRemovalSchedule.Options
{
    [ Serializable ]
    public class DailyDataRemovalScheduleOptions : DataRemovalScheduleOptions
    {
        public DailyDataRemovalScheduleOptions()
        {
        }

        public DailyDataRemovalScheduleOptions( DateTime timeOfDay ) : base( DataRemovalFrequency.Daily, timeOfDay )
        {
        }

        public override DateTime CalculateNextScheduledRun()
        {
            DateTime now = DateTime.Now;
            DateTime estimatedTime = new DateTime( now.Year, now.Month, now.Day, this.Hour, this.Minute, 0 );
            // At 14:30, a 09:00 schedule yields 09:00 tomorrow. If now equals the scheduled moment
            // exactly, today is kept.
            if( now > estimatedTime ) {
                estimatedTime = estimatedTime.AddDays( 1 );
            }
            return estimatedTime;
        }        
    }
}
