namespace PlaybackHistory
{
    /// <summary>
    /// Cache of the last script line runs of playback sessions.
    /// </summary>
    public class LastLinesCache : ServerCache<long, ScriptLineRunDetails[]>
    {

    }
}
