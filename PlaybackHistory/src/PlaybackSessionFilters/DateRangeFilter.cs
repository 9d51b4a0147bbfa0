using System;
using System.Xml.Serialization;
using System.Data.Common;
using System.Text;

namespace PlaybackHistory.PlaybackSessionFilters
{
    ///<summary>
    /// Represents a specific date or range of dates to use for the purposes of filtering playback history.
    ///</summary>
    [Serializable()]
    public class DateRangeFilter : DateFilter
    {
        ///<summary>
        /// The date obtained from PlaybackSession descriptions must be >= this date (if defined).
        ///</summary>
        public DateTime? FromDate;

        ///<summary>
        /// The date obtained from PlaybackSession descriptions must be <= this date (if defined).
        ///</summary>
        public DateTime? ThroughDate;

        ///<summary>
        /// Creates an uninitialized DateRangeFilter. Used for xml serialization purposes only.
        ///</summary>
        public DateRangeFilter()
        {
        }

        ///<summary>
        /// Creates an initialized DateRange filter
        ///</summary>
        /// <param name="fromDate">The starting date defined in this filter.</param>
        /// <param name="throughDate">The ending date defined in this filter.</param>
        public DateRangeFilter(DateTime? fromDate, DateTime? throughDate)
        {
            FromDate = fromDate;
            ThroughDate = throughDate;
        }

        ///<summary>
        /// Returns a natural language description of the dates used in this filter.
        ///</summary>
        public override string GetNaturalLanguageDescription()
        {
            StringBuilder sb = new StringBuilder();

            // Equal from and through dates give a single "for <date>" with no "through" part. The
            // match compares full DateTime values, so the same day at different times does not
            // count as a match.
            bool fromThroughDatesMatch = FromDate.HasValue && ThroughDate.HasValue && FromDate == ThroughDate;

            if (FromDate.HasValue)
            {
                // A from date of today says "for today" rather than "since today".
                if (fromThroughDatesMatch || FromDate.Value.Date == DateTime.Today)
                {
                    sb.Append("for ");
                }
                else
                {
                    sb.Append("since ");
                }

                sb.Append(ConvertToNaturalLanguage(FromDate.Value));
            }

            if (ThroughDate.HasValue && !fromThroughDatesMatch)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" ");
                }

                sb.Append("through ");
                sb.Append(ConvertToNaturalLanguage(ThroughDate.Value));
            }

            return sb.ToString();
        }

        ///<summary>
        /// Returns the SQL WHERE clause fragment created from the dates used in this filter.
        ///</summary>
        /// <param name="tableAlias">The database table alias for the table for which the WHERE clause is being generated.</param>
        public override string GetWhereClauseAndBindParameters(PlaybackHistoryDatabase db, DbCommand command, string tableAlias)
        {
            string whereClauseFragment = string.Empty;

            // With both dates set, the result is "A.START_TIME >= @earliestDate  AND A.START_TIME
            // <= @latestDate". Parameter names are fixed, so this filter cannot be combined with
            // another that binds the same names.
            if (FromDateUTC.HasValue)
            {
                whereClauseFragment += tableAlias + ".START_TIME >= @earliestDate ";
                db.BindDateTimeParamToCommand(command , "@earliestDate", FromDateUTC.Value);
            }

            if (ThroughDateUTC.HasValue)
            {
                if (!string.IsNullOrEmpty(whereClauseFragment))
                {
                    whereClauseFragment += " AND ";
                }
                // The bound is inclusive of one full extra day. For example, through Mar 5 00:00
                // binds Mar 6 00:00, so a session starting exactly at Mar 6 00:00 also matches.
                DateTime latestDate = ThroughDateUTC.Value.AddDays(1); // Move the end date up by one day, to include all session results for the end date filter
                whereClauseFragment += tableAlias + ".START_TIME <= @latestDate ";
                db.BindDateTimeParamToCommand(command , "@latestDate", latestDate);
            }

            return whereClauseFragment;
        }

        ///<summary>
        /// Returns the ThroughDate contained in this filter, converted to Universal time.
        ///</summary>
        /// <remarks>
        /// Used to assist in generating the SQL WHERE clause created by GetWhereClauseAndBindParameters,
        /// since Playback history is stored in the database as Universal time.
        /// </remarks>
        public DateTime? ThroughDateUTC
        {
            // The conversion treats a value of unspecified kind as local time; a value already in
            // UTC stays the same.
            get
            {
                DateTime? result = null;

                if (ThroughDate.HasValue)
                {
                    result = ThroughDate.Value.ToUniversalTime();
                }

                return result;
            }
        }

        ///<summary>
        /// Returns the FromDate contained in this filter, converted to Universal time.
        ///</summary>
        /// <remarks>
        /// Used to assist in generating the SQL WHERE clause created by GetWhereClauseAndBindParameters,
        /// since Playback history is stored in the database as Universal time.
        /// </remarks>
        public DateTime? FromDateUTC
        {
            get
            {
                DateTime? result = null;

                if (FromDate.HasValue)
                {
                    result = FromDate.Value.ToUniversalTime();
                }

                return result;
            }
        }
    }
}
