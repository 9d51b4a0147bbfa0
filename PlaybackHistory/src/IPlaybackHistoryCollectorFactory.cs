/*
 * Abstract creator that hands out an IPlaybackHistoryCollector without the caller choosing an
 * implementation.
 */
namespace PlaybackHistory
{
    public interface IPlaybackHistoryCollectorFactory
    {
        IPlaybackHistoryCollector CreatePlaybackHistoryCollector();
    }
}
