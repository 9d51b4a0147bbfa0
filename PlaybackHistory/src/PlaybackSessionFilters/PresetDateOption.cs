/*
 * Named relative time ranges, from the last hour to last year, including to-date variants for last
 * week, last month and last year.
 */
namespace PlaybackHistory.PlaybackSessionFilters
{
    public enum PresetDateOption
    {
        InTheLastHour,
        Today,
        ThisWeek,
        ThisMonth,
        ThisYear,
        Yesterday,
        LastWeek,
        LastWeekToDate,
        LastMonth,
        LastMonthToDate,
        LastYear,
        LastYearToDate
    }
}
