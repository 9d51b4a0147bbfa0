using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace PlaybackHistory.PlaybackSessionFilters
{
    /// <summary>
    /// Base class for specific date filters used in playback history.
    /// </summary>
    [Serializable()]
    // We intentionally list the concrete date filter classes so that Xml Serialization will serialize properly.
    [XmlInclude(typeof(RelativeDateFilter))]
    [XmlInclude(typeof(DateRangeFilter))]
    [XmlInclude(typeof(PresetDateFilter))]
    public abstract class DateFilter : SessionFilter
    {
        /// <summary>
        /// Converts the specified date and time to a descriptive, natural language DateTime.
        /// </summary>
        /// <param name="date">The date to convert. It assumed this date has already been converted to local time.</param>
        protected static string ConvertToNaturalLanguage(DateTime date)
        {
            string naturalLanguage = date.ToString("MMM dd, yyyy");

            // Days are compared on local calendar dates, matching the local date passed in
            // and the local day names shown to the user.
            DateTime playbackSessionDateTime = date.Date;

            TimeSpan timeDifference = DateTime.Now.Date - playbackSessionDateTime;
            double dayDifference = timeDifference.TotalDays;

            if (dayDifference == 0)
            {
                naturalLanguage = "today";
            }
            else if (dayDifference == 1)
            {
                naturalLanguage = "yesterday";
            }
            else if (dayDifference >= 2 && dayDifference <= 6)
            {
                naturalLanguage = date.DayOfWeek.ToString();
            }

            return naturalLanguage;
        }

        protected DateFilter()
        {
        }
    }
}
