/*
 * Computes the next weekly run on DayOfWeek at Hour:Minute. It starts from today's date at that
 * time and steps forward to the target weekday.
 */
using System;

namespace PlaybackHistory.DataRemovalSchedule.Options
{    
    [Serializable]
    public class WeeklyDataRemovalScheduleOptions : DataRemovalScheduleOptions
    {
        public WeeklyDataRemovalScheduleOptions()
        {
        }

        public WeeklyDataRemovalScheduleOptions( DateTime timeOfDay, DayOfWeek dayOfWeek )
            : base( DataRemovalFrequency.Weekly, timeOfDay )
        {
            this.DayOfWeek = dayOfWeek;
        }

        public DayOfWeek DayOfWeek { get; set; }

        public override DateTime CalculateNextScheduledRun()
        {
            DateTime now = DateTime.Now;
            DateTime estimatedTimeToday = new DateTime( now.Year, now.Month, now.Day, Hour, Minute, 0 );
            DateTime estimatedTimeNextRun = GetNextWeekday( estimatedTimeToday );
            // GetNextWeekday never moves backwards, so this adds a week only when the target
            // weekday is today and its time has already passed.
            if( now > estimatedTimeNextRun )            
                estimatedTimeNextRun = estimatedTimeNextRun.AddDays( 7 );
            return estimatedTimeNextRun;
       }

        private DateTime GetNextWeekday( DateTime start )
        {
            // Adding 7 before the modulo keeps the result in the range 0 to 6. For a Monday target
            // (1) on a Wednesday (3), (1 - 3 + 7) % 7 = 5 days.
            int daysToAdd = ( ( (int)this.DayOfWeek - (int)start.DayOfWeek ) + 7 ) % 7;
            return start.AddDays( daysToAdd );
        }
    }
}
