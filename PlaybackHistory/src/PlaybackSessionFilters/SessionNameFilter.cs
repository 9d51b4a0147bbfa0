/*
 * Matches sessions by PLAYBACK_SESSION_NAME using one of six comparison styles, optionally
 * ignoring case. It yields an English phrase for SessionFilterCollection's description and a
 * parenthesised SQL fragment whose value is bound as @playbackSessionName. A null or empty
 * SessionName is treated as a search on NULL names rather than on an empty string.
 */
using System.Text;
using System.Data.Common;
using System.Xml.Serialization;
using System;

namespace PlaybackHistory.PlaybackSessionFilters
{
    [ Serializable ]
    public class SessionNameFilter : SessionFilter
    {
        public ComparisonStyle SessionNameComparison;
        public bool SessionNameIgnoreCase;
        public string SessionName;

        public SessionNameFilter() {
        }

        public SessionNameFilter( ComparisonStyle sessionNameComparison ) {
            this.SessionNameComparison = sessionNameComparison;
        }

        public SessionNameFilter( ComparisonStyle sessionNameComparison, string sessionName, bool ignoreCase ) 
            : this( sessionNameComparison ) {
            this.SessionName = sessionName;
            this.SessionNameIgnoreCase = ignoreCase;
        }

        public override string GetNaturalLanguageDescription()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append( "with session name " );

            switch( SessionNameComparison ) {
                case ComparisonStyle.Equals : builder.Append( "equal to " ); break;
                case ComparisonStyle.StartsWith : builder.Append( "starting with " ); break;
                case ComparisonStyle.EndsWith : builder.Append( "ending with " ); break;
                case ComparisonStyle.Contains : builder.Append( "containing " ); break;
                case ComparisonStyle.NotEquals: builder.Append( "not equal to " ); break;
                case ComparisonStyle.NotContains : builder.Append( "not containing " ); break;
            }

            // Null or empty names print as NULL, for example "with session name equal to NULL".
            if( String.IsNullOrEmpty( SessionName ) )
                builder.Append( "NULL" );
            else
                builder.AppendFormat( "\"{0}\"", SessionName );

            if( this.SessionNameIgnoreCase )
                builder.Append( " ignoring case" );
            
            return builder.ToString();
        }

        public override string GetWhereClauseAndBindParameters( PlaybackHistoryDatabase db, DbCommand command, string tableAlias )
        {
            string clause = string.Empty;
            // For example, alias s, StartsWith "Nightly" and ignoring case produce
            // "(UPPER(s.PLAYBACK_SESSION_NAME)  LIKE UPPER(@playbackSessionName) )" with
            // "Nightly%" bound.
            if( !String.IsNullOrEmpty( SessionName ) ) {
                string nameToFind = SessionName;
                // Ignoring case wraps both the column and the parameter in UPPER, so the database
                // compares upper-cased text on both sides.
                if( this.SessionNameIgnoreCase )
                    clause += "(UPPER(" + tableAlias + ".PLAYBACK_SESSION_NAME) ";
                else
                    clause += "(" + tableAlias + ".PLAYBACK_SESSION_NAME ";

                // Wildcards go into the bound value, not the SQL text. StartsWith "Nightly" binds
                // "Nightly%", EndsWith binds "%Nightly", and Contains or NotContains bind
                // "%Nightly%".
                switch( SessionNameComparison ) {
                    case ComparisonStyle.Contains : 
                        clause += " LIKE "; 
                        nameToFind = "%" + nameToFind + "%";
                        break;
                    case ComparisonStyle.EndsWith :
                        clause += " LIKE "; 
                        nameToFind = "%" + nameToFind;
                        break;
                    case ComparisonStyle.Equals :
                        clause += " = ";
                        break;
                    case ComparisonStyle.NotContains :
                        clause += " NOT LIKE ";
                        nameToFind = "%" + nameToFind + "%";
                        break;
                    case ComparisonStyle.NotEquals :
                        clause += " != ";
                        break;
                    case ComparisonStyle.StartsWith :
                        clause += " LIKE ";
                        nameToFind += "%";
                        break;
                }

                if( this.SessionNameIgnoreCase )
                    clause += "UPPER(@playbackSessionName) ";
                else
                    clause += "@playbackSessionName ";

                // SQL comparisons with NULL are never true, so the negated styles add OR IS NULL
                // to keep sessions that have no name. For example, alias s with NotEquals and case
                // kept gives "(s.PLAYBACK_SESSION_NAME  != @playbackSessionName  OR
                // s.PLAYBACK_SESSION_NAME IS NULL) ".
                if( ( SessionNameComparison == ComparisonStyle.NotContains ) || ( SessionNameComparison == ComparisonStyle.NotEquals ) )
                    clause += " OR " + tableAlias + ".PLAYBACK_SESSION_NAME IS NULL) ";
                else
                    clause += ")";
                db.BindLongStringParamToCommand( command, "@playbackSessionName", nameToFind );
            } else {
                // With no name, no parameter is bound. Equals and Contains test IS NULL, and the
                // negated styles test IS NOT NULL. StartsWith and EndsWith return an empty clause,
                // which SessionFilterCollection leaves out of the AND chain.
                switch( SessionNameComparison ) {
                    case ComparisonStyle.Equals :
                    case ComparisonStyle.Contains :
                        clause += tableAlias + ".PLAYBACK_SESSION_NAME IS NULL ";
                        break;
                    case ComparisonStyle.NotContains :
                    case ComparisonStyle.NotEquals :
                        clause += tableAlias + ".PLAYBACK_SESSION_NAME IS NOT NULL ";
                        break;
                }
            }
            return clause;
        }
    }
}
