/*
 * Turns a chosen preset period into a display phrase and into a SQL condition on a table's
 * START_TIME column. GetNaturalLanguageDescription maps the stored option to a fixed phrase.
 * GetWhereClauseAndBindParameters works out a UTC lower bound and, for closed periods, an upper
 * bound, then binds them through the database object and returns the fragment. Both methods read
 * the one option field, which defaults to Today and is exposed as a public read/write property so
 * the parameterless constructor plus property assignment can fully rebuild an instance.
 */
using System;
using System.Xml.Serialization;
using System.Data.Common;

namespace PlaybackHistory.PlaybackSessionFilters
{
    /// <summary>
    /// A playback date sesssion filter that uses preset date values.
    /// </summary>
    [Serializable()]
    public class PresetDateFilter : DateFilter
    {
        /// <summary>
        /// Defaults to Today, so an instance built with the parameterless constructor filters from
        /// the start of the current UTC day.
        /// </summary>
        private PresetDateOption presetDateOption = PresetDateOption.Today;

        /// <summary>
        /// Creates an uninitialized instance. Used for Xml Serialization purposes.
        /// </summary>
        public PresetDateFilter()
        {
        }

        /// <summary>
        /// Creates an instance of the PresetDateFilter initialized to the specified preset date value.
        /// </summary>
        /// <param name="presetOption"></param>
        public PresetDateFilter(PresetDateOption presetOption)
        {
            presetDateOption = presetOption;
        }

        ///<summary>
        /// Returns the filter as a natural language string.
        ///</summary>
        public override string GetNaturalLanguageDescription()
        {
            // Stays empty for any option not listed in the switch, so such a value yields an empty
            // description.
            string dateDescription = string.Empty;

            switch (PresetDateOption)
            {
                case PresetDateOption.InTheLastHour:
                    dateDescription += "in the last hour";
                    break;

                case PresetDateOption.Today:
                    dateDescription += "for today";
                    break;

                case PresetDateOption.ThisWeek:
                    dateDescription += "for this week";
                    break;

                case PresetDateOption.ThisMonth:
                    dateDescription += "for this month";
                    break;

                case PresetDateOption.ThisYear:
                    dateDescription += "for this year";
                    break;

                case PresetDateOption.Yesterday:
                    dateDescription += "for yesterday";
                    break;

                case PresetDateOption.LastWeek:
                    dateDescription += "for last week";
                    break;

                case PresetDateOption.LastWeekToDate:
                    dateDescription += "for last week to today";
                    break;

                case PresetDateOption.LastMonth:
                    dateDescription += "for last month";
                    break;

                case PresetDateOption.LastMonthToDate:
                    dateDescription += "for last month to today";
                    break;

                case PresetDateOption.LastYear:
                    dateDescription += "for last year";
                    break;

                case PresetDateOption.LastYearToDate:
                    dateDescription += "for last year to today";
                    break;
            }

            return dateDescription;
        }

        /// <summary>
        /// Gets the SQL WHERE clause fragment created from the PresetDateOption.
        /// </summary>
        /// <param name="tableAlias">The database table alias for the table for which the WHERE clause is being generated.</param>
        public override string GetWhereClauseAndBindParameters(PlaybackHistoryDatabase db, DbCommand command, string tableAlias)
        {
            // The default branch keeps this value, so an option not listed below matches only
            // sessions starting from the moment the query is built. latestDate stays null for
            // open-ended periods, and then only the lower bound is emitted.
            DateTime earliestDate = DateTime.UtcNow;
            DateTime? latestDate = null;
            string whereClauseFragment;

            switch (PresetDateOption)
            {
                case PresetDateOption.InTheLastHour:
                    {
                        // A sliding 60-minute window ending now, not aligned to a clock hour.
                        earliestDate = DateTime.UtcNow.AddHours(-1);
                        break;
                    }
                case PresetDateOption.Today:
                    {
                        // Midnight UTC, not local midnight: every day boundary in this method
                        // follows the UTC calendar.
                        earliestDate = DateTime.UtcNow.Date;
                        break;
                    }
                case PresetDateOption.ThisWeek:
                    {
                        // DayOfWeek numbers Sunday as 0, so weeks start on Sunday: on a Wednesday
                        // (3) the bound moves back 3 days to Sunday 00:00 UTC.
                        int daysToAdd = -(int)DateTime.UtcNow.DayOfWeek;
                        earliestDate = DateTime.UtcNow.Date.AddDays(daysToAdd);
                        break;
                    }
                case PresetDateOption.ThisMonth:
                    {
                        // Subtracting Day - 1 days lands on the 1st: on the 17th the bound moves
                        // back 16 days.
                        earliestDate = DateTime.UtcNow.Date.AddDays( -(DateTime.UtcNow.Day - 1));
                        break;
                    }
                case PresetDateOption.ThisYear:
                    {
                        earliestDate = new DateTime(DateTime.UtcNow.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        break;
                    }
                case PresetDateOption.Yesterday:
                    {
                        // Runs from yesterday's midnight to today's midnight; the upper comparison
                        // is <=, so a session starting exactly at today's midnight also matches.
                        earliestDate = DateTime.UtcNow.Date.AddDays(-1);
                        latestDate = DateTime.UtcNow.Date;
                        break;
                    }
                case PresetDateOption.LastWeek:
                    {
                        // The upper bound is this week's Sunday and the lower bound is seven days
                        // before it: on a Wednesday, the Sundays 3 and 10 days back.
                        latestDate = DateTime.UtcNow.Date.AddDays(-(int)DateTime.UtcNow.DayOfWeek);
                        earliestDate = (DateTime)latestDate - new TimeSpan(7,0,0,0);
                        break;
                    }
                case PresetDateOption.LastWeekToDate:
                    {
                        // Going back DayOfWeek + 7 days reaches the Sunday that began the previous
                        // week (10 days back on a Wednesday); with no upper bound this covers last
                        // week plus this week so far.
                        earliestDate = DateTime.UtcNow.Date.AddDays(-((int)DateTime.UtcNow.DayOfWeek + 7));
                        break;
                    }
                case PresetDateOption.LastMonth:
                    {
                        // Bounded by the 1st of this month; AddMonths(-1) then gives the 1st of
                        // the previous month whatever its length.
                        latestDate = DateTime.UtcNow.Date.AddDays(-(DateTime.UtcNow.Day - 1));
                        earliestDate = ((DateTime)latestDate).AddMonths(-1);
                        break;
                    }
                case PresetDateOption.LastMonthToDate:
                    {
                        // Month - 1 is 0 only in January, where the start rolls back to December 1
                        // of the previous year; otherwise it is the 1st of the previous month.
                        if (DateTime.UtcNow.Month - 1 == 0)
                        {
                            earliestDate = new DateTime(DateTime.UtcNow.Year - 1, 12, 1, 0, 0, 0, DateTimeKind.Utc);
                        }
                        else
                        {
                            earliestDate = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month - 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        }

                        break;
                    }
                case PresetDateOption.LastYear:
                    {
                        // From January 1 of last year up to January 1 of this year, both at 00:00
                        // UTC.
                        latestDate = new DateTime(DateTime.UtcNow.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        earliestDate = ((DateTime)latestDate).AddYears(-1);
                        break;
                    }
                case PresetDateOption.LastYearToDate:
                    {
                        earliestDate = new DateTime(DateTime.UtcNow.Year - 1, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        break;
                    }
                default:
                    break;

            }

            // Every option yields this lower-bound condition and binds @earliestDate; the fragment
            // has no leading WHERE or AND keyword.
            whereClauseFragment = tableAlias + ".START_TIME >= @earliestDate ";
            db.BindDateTimeParamToCommand(command, "@earliestDate", earliestDate);

            // Only Yesterday, LastWeek, LastMonth and LastYear set latestDate, so only they add
            // the upper-bound condition.
            if (latestDate != null)
            {
                whereClauseFragment += "AND " + tableAlias + ".START_TIME <= @latestDate ";
                db.BindDateTimeParamToCommand(command, "@latestDate", (DateTime)latestDate);
            }

            return whereClauseFragment;
        }

        /// <summary>
        /// Gets/Sets the preset date option that this filter will use.
        /// </summary>
        public PresetDateOption PresetDateOption
        {
            get { return this.presetDateOption; }
            set { this.presetDateOption = value; }
        }
    }
}
