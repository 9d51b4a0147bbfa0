/*
 * Restricts sessions to a single PLAYBACK_SESSION_ID, binding the value as an Int64 parameter
 * named @sessionId.
 */
using System.Data.Common;
using System;
using System.Xml.Serialization;

namespace PlaybackHistory.PlaybackSessionFilters
{
    [Serializable]
    public class SessionIdFilter : SessionFilter
    {
        /// <summary>
        /// Stays -1 when the object is built by the parameterless constructor, as XmlSerializer
        /// does, unless the field is then set.
        /// </summary>
        public long SessionId = -1;

        public SessionIdFilter()
        {                                       
        }

        public SessionIdFilter( long sessionId )
        {
            this.SessionId = sessionId;
        }

        public override string GetNaturalLanguageDescription() 
        {
            return string.Format( "session id {0}", SessionId );
        }

        public override string GetWhereClauseAndBindParameters( PlaybackHistoryDatabase db, DbCommand command, string tableAlias )
        {
            // The fragment keeps a trailing space; for example, alias s gives
            // "s.PLAYBACK_SESSION_ID = @sessionId ".
            db.BindInt64ParamToCommand( command, "@sessionId", SessionId );
            return tableAlias + ".PLAYBACK_SESSION_ID = @sessionId ";
        }
    }
}
