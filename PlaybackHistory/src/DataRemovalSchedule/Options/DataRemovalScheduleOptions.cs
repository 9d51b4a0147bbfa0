/*
 * Abstract base for schedule options. It holds the frequency and the hour and minute of day, and
 * each subclass computes its next run from DateTime.Now. The XmlInclude list lets XmlSerializer
 * write and read the concrete subclass behind a DataRemovalScheduleOptions reference.
 */
using System;
using System.Xml.Serialization;

namespace PlaybackHistory.DataRemovalSchedule.Options
{
    [ Serializable ]
    [ XmlInclude( typeof( AnnualDataRemovalScheduleOptions ) ), XmlInclude( typeof( DailyDataRemovalScheduleOptions ) ), XmlInclude( typeof( WeeklyDataRemovalScheduleOptions ) ), 
      XmlInclude( typeof( MonthlyDataRemovalScheduleOptions ) ), XmlInclude( typeof( OneTimeDataRemovalScheduleOptions ) ) ]
    public abstract class DataRemovalScheduleOptions
    {
        public DataRemovalScheduleOptions()
        {
        }

        /// <summary>
        /// Only the hour and minute are kept from timeOfDay; the date and seconds are dropped.
        /// </summary>
        public DataRemovalScheduleOptions( DataRemovalFrequency frequency, DateTime timeOfDay )
        {
            this.Frequency = frequency;
            this.Hour = timeOfDay.Hour;
            this.Minute = timeOfDay.Minute;
        }
        public DataRemovalFrequency Frequency { get; set; }
        public int Hour { get; set; }
        public int Minute { get; set; }

        public virtual bool Recurring {
            get { return true; }
        }

        public abstract DateTime CalculateNextScheduledRun();
    }
}
