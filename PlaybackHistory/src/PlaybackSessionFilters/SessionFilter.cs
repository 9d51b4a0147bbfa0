using System;
using System.Xml.Serialization;
using System.Data.Common;

namespace PlaybackHistory.PlaybackSessionFilters
{
    ///<summary>
    /// Base class for all filter settings that are used for filtering playback history data returned
    /// from PlaybackHistoryDatabase.GetPlaybackSessions method.
    ///</summary>
    [Serializable()]
    [
    // We intentionally list the concrete filter classes so that Xml Serialization will serialize properly.
    XmlInclude(typeof(DateFilter)),
    XmlInclude(typeof( HostNameFilter)),
    XmlInclude(typeof(SessionIdFilter)),
    XmlInclude(typeof(SessionNameFilter)),
    XmlInclude(typeof(CountFilter)),
    XmlInclude(typeof(RunStateFilter))
    ]
    public abstract class SessionFilter
    {
        public enum ComparisonStyle
        {
            Equals,
            StartsWith,
            EndsWith,
            Contains,
            NotEquals,
            NotContains
        }

        public abstract string GetNaturalLanguageDescription();
        /// <summary>
        /// This returns a condition fragment without "WHERE" and binds its parameters on command.
        /// An empty string means no condition.
        /// </summary>
        public abstract string GetWhereClauseAndBindParameters(PlaybackHistoryDatabase db, DbCommand command, string tableAlias);
    }
}
