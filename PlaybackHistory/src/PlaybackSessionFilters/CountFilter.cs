using System;
using System.Xml.Serialization;
using System.Data.Common;

namespace PlaybackHistory.PlaybackSessionFilters
{
    ///<summary>
    /// Represents a playback session filter that limits the number of sessions results from
    /// PlaybackHistoryDatabase.GetPlaybackSessions.
    ///</summary>
    [Serializable()]
    public class CountFilter : SessionFilter
    {
        private int count = 5;

        ///<summary>
        /// Creates an uninitialized instance. Used for xml serialization purposes.
        ///</summary>
        public CountFilter()
        {
        }

        ///<summary>
        /// Creates an instance and initializes it with the specified count.
        ///</summary>
        /// <param name="count">The number of results to return from PlaybackHistoryDatabase.GetPlaybackSessions</param>
        public CountFilter(int count)
            : this()
        {
            // The value is not range-checked, so zero or a negative number is stored as given.
            this.count = count;
        }

        ///<summary>
        /// Returns a natural language description of the resutls returned by this filter.
        ///</summary>
        public override string GetNaturalLanguageDescription()
        {
            return string.Format("up to {0}", count);
        }

        ///<summary>
        /// Returns the SQL WHERE clause.
        ///</summary>
        /// <remarks>
        /// Since the CountFilter applies to all history tools, it always returns an empty WHERE clause.
        /// </remarks>
        /// <param name="tableAlias">The database table alias for the table for which the WHERE clause is being generated.</param>
        public override string GetWhereClauseAndBindParameters(PlaybackHistoryDatabase db, DbCommand command, string tableAlias)
        {
            // This always returns an empty fragment and binds no parameter, so callers must skip
            // empty fragments when joining conditions with AND.
            return string.Empty;
        }

        public int Count
        {
            get { return this.count; }
            set { this.count = value; }
        }
    }
}
