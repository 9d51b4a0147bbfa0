/*
 * Computes the next monthly run on DayOfMonth at Hour:Minute. It tries this month first, then the
 * following one.
 */
using System;

namespace PlaybackHistory.DataRemovalSchedule.Options
{
    [ Serializable ]
    public class MonthlyDataRemovalScheduleOptions : DataRemovalScheduleOptions
    {
        public MonthlyDataRemovalScheduleOptions()
        {
        }

        public MonthlyDataRemovalScheduleOptions( DateTime timeOfDay, int dayOfMonth )
            : base( DataRemovalFrequency.Monthly, timeOfDay )
        {
            this.DayOfMonth = dayOfMonth;
        }

        public int DayOfMonth { get; set; }

        public override DateTime CalculateNextScheduledRun()
        {
            int currentMonth = DateTime.Now.Month;
            DateTime estimatedTime = GetRunForMonth( currentMonth );
            // December is advanced with AddMonths because GetRunForMonth always uses the current
            // year and cannot take month 13. AddMonths rolls the date into January of next year.
            if( DateTime.Now > estimatedTime ) {
                if( currentMonth == 12 )
                    estimatedTime = estimatedTime.AddMonths( 1 );
                else
                    estimatedTime = GetRunForMonth( currentMonth + 1 );
            }

            return estimatedTime;
        }

        private DateTime GetRunForMonth( int month )
        {
            DateTime now = DateTime.Now;
            // Clamps the day to the month's length. For DayOfMonth 31, April gives 30 April, while
            // May is recomputed as 31 May.
            int day = Math.Min( DayOfMonth, DateTime.DaysInMonth( now.Year, month ) );
            return new DateTime( now.Year, month, day, Hour, Minute, 0 );
        }
    }
}
