/*
 * How often a data removal schedule repeats, from once to yearly.
 */
namespace PlaybackHistory.DataRemovalSchedule
{
    public enum DataRemovalFrequency {
        Once,
        Daily,
        Weekly,
        Monthly,
        Yearly
    }
}
