/*
 * Contract for a playback history store. It accepts arrays of playback events, returning a
 * StorageResult array, and answers queries for session details, summaries, distinct host names,
 * recent script lines and script failures. Summary queries take a SessionFilterCollection. Session
 * removal and password changes take a data-removal password string.
 */
using System;
using PlaybackHistory.DataRemovalSchedule;
using PlaybackHistory.PlaybackSessionFilters;

namespace PlaybackHistory
{
    public interface IPlaybackHistoryCollector
    {
        StorageResult[] StorePlaybackEvents( PlaybackEvent[] events );
        PlaybackSessionUpdate GetPlaybackSessionDetails( long sessionId, long startSequence, long endSequence );
        LoadTestPlaybackSessionDetails GetLoadTestPlaybackSessionDetails( long sessionId );

        String[] GetDistinctHostNames();

        Boolean IsDataRemovalPassword( string passwordToCheck );
        Boolean ChangeDataRemovalPassword( string existingPassword, string newPassword );

        PlaybackSessionSummary[] GetPlaybackSessionSummaries( SessionFilterCollection filter );
        int RemoveSessions( long[] sessions, string dataRemovalPassword );

        DateSummary[] GetDateSummaries( SessionFilterCollection filter );
        HostMachineSummary[] GetHostMachineSummaries( SessionFilterCollection filter );

        ScriptLineRunDetails[] GetLastLinesForPlaybackSession( long sessionId, int numberOfLines );
        ScriptFailureDetails[] GetScriptFailuresForPlaybackSession( long sessionId );
    }
}
