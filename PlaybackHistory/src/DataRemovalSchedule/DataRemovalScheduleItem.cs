/*
 * Pairs a session filter with schedule options so that a removal job can be stored through XML
 * serialization and asked when it next runs. NextScheduledRun keeps the time computed by the
 * options until CalculateNextScheduledRun is called again. Expired combines an explicit flag with
 * a rule: a non-recurring schedule ends after its first run.
 */
using System;
using System.Xml.Serialization;
using PlaybackHistory.DataRemovalSchedule.Options;
using PlaybackHistory.PlaybackSessionFilters;

namespace PlaybackHistory.DataRemovalSchedule
{
    [ Serializable ]
    [ XmlInclude( typeof( DataRemovalScheduleOptions ) ) ]
    [ XmlInclude( typeof( SessionFilterCollection ) ) ]
    public class DataRemovalScheduleItem
    {
        private Boolean expired;
        /// <summary>
        /// Cache of the last computed run. It is private, and NextScheduledRun has no setter, so it
        /// is not written to XML and is rebuilt after deserialization.
        /// </summary>
        private DateTime? nextScheduledRun;

        public DataRemovalScheduleItem()
        {
        }

        public DataRemovalScheduleItem( SessionFilterCollection filter, DataRemovalScheduleOptions options )
        {
            this.SessionFilterCollection = filter;
            this.Options = options;
        }
        public SessionFilterCollection SessionFilterCollection { get; set; }

        [ XmlIgnore ]
        public bool Expired {
            get { return this.expired || ( !Options.Recurring && HasRunAtLeastOnce ); }
            set { this.expired = value; }
        }

        [ XmlIgnore ]
        public bool HasRunAtLeastOnce { get; set; }
        public DataRemovalScheduleOptions Options { get; set; }

        public string NextScheduledRunString {
            get {
                return NextScheduledRun.ToString( "f" );
            }
        }

        public DateTime NextScheduledRun {
            get {
                return nextScheduledRun ?? CalculateNextScheduledRun();
            }
        }

        public DateTime CalculateNextScheduledRun()
        {
            this.nextScheduledRun = Options.CalculateNextScheduledRun();
            return this.nextScheduledRun.Value;
        }
    }
}
