/*
 * Computes the next yearly run on a fixed month and day at Hour:Minute. Once this year's moment
 * has passed, it moves to the same date next year.
 */
using System;

namespace PlaybackHistory.DataRemovalSchedule.Options
{
    [ Serializable ]
    public class AnnualDataRemovalScheduleOptions : DataRemovalScheduleOptions
    {
        public AnnualDataRemovalScheduleOptions()
        {
        }

        /// <summary>
        /// Only the month and day are kept from dayOfYear; its year and time are dropped.
        /// </summary>
        public AnnualDataRemovalScheduleOptions( DateTime timeOfDay, DateTime dayOfYear ) : base( DataRemovalFrequency.Yearly, timeOfDay )
        {
            this.Month = dayOfYear.Month;
            this.DayOfMonth = dayOfYear.Day;
        }

        public int Month { get; set; }
        public int DayOfMonth { get; set; }

        public override DateTime CalculateNextScheduledRun()
        {
            DateTime estimatedTime = GetRunForYear( DateTime.Now.Year );
            if( DateTime.Now > estimatedTime )
                estimatedTime = GetRunForYear( DateTime.Now.Year + 1 );
            return estimatedTime;
        }

        private DateTime GetRunForYear( int year )
        {
            // Clamps the day to the length of the month. For example, Month 2 and DayOfMonth 29 in
            // 2025 give 28 February.
            int day = Math.Min( DayOfMonth, DateTime.DaysInMonth( year, Month ) );
            return new DateTime( year, Month, day, Hour, Minute, 0 );
        }
    }
}
