/*
 * Units of time from hour to year, listed from smallest to largest.
 */
namespace PlaybackHistory.PlaybackSessionFilters
{
    public enum UnitOfTime
    {
        Hour,
        Day,
        Week,
        Month,
        Year
    }
}
