/*
 * Holds an ordered list of SessionFilter objects. It turns the list either into a SQL WHERE
 * fragment, joining each filter's clause with AND, or into an English phrase describing the
 * selected sessions. Each filter binds its own parameters onto the DbCommand passed in, so the
 * returned clause only works with that same command. The list is exposed through the settable
 * SessionFilters property so XmlSerializer can round-trip it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Xml.Serialization;

namespace PlaybackHistory.PlaybackSessionFilters
{
    [ Serializable ]
    [ XmlInclude( typeof( SessionFilter ) ) ]
    public class SessionFilterCollection : IEnumerable<SessionFilter> {        
        private List<SessionFilter> sessionFilters = new List<SessionFilter>();        

        public SessionFilterCollection() {            
        }

        /// <summary>
        /// Returns the first filter assignable to T, subclasses included, or null when none
        /// matches.
        /// </summary>
        public T GetFilterByType<T>() where T : SessionFilter {
            T filter = null;
            foreach( SessionFilter f in sessionFilters ) {
                if( f is T ) {
                    filter = f as T;
                    break;
                }
            }
            return filter;
        }

        /// <summary>
        /// Removes only the first matching filter; any later filters of the same type stay.
        /// </summary>
        public void RemoveFilterByType<T>() where T : SessionFilter {
            for( int i = 0; i < sessionFilters.Count; i++ ) {
                if( sessionFilters[ i ] is T ) {
                    sessionFilters.RemoveAt( i );
                    break;
                }
            }
        }

        public string GetWhereClauseAndBindParameters( PlaybackHistoryDatabase db, DbCommand command, string tableAlias ) {
            string clause = String.Empty;
            
            if( !IsEmpty ) {
                // Filters that return an empty string add nothing and no stray AND. For example, a
                // SessionIdFilter followed by a nameless StartsWith SessionNameFilter yields only
                // the session id clause.
                for( int x = 0; x < sessionFilters.Count; x++ ) {
                    string filterClause = sessionFilters[ x ].GetWhereClauseAndBindParameters( db, command, tableAlias );
                    if( !String.IsNullOrEmpty( clause ) && !String.IsNullOrEmpty( filterClause ) )
                        clause += " AND ";
                    clause += filterClause;
                }
            }

            // Empty when the list is empty or every filter returned an empty clause.
            return clause;
        }

        public void Add( SessionFilter filter ) {
            sessionFilters.Add( filter );
        }

        public void AddRange( IEnumerable<SessionFilter> enumerable ) {
            foreach( SessionFilter filter in enumerable )
                sessionFilters.Add( filter );
        }

        public void RemoveFilter( SessionFilter filter ) {
            this.sessionFilters.Remove( filter );
        }

        public bool IsEmpty {
            get { return SessionFilters.Count == 0; }
        }

        public List<SessionFilter> SessionFilters {
            get { return sessionFilters; }
            set { sessionFilters = value; }
        }

        /// <summary>
        /// Builds the phrase in this order: the verb, an optional count description, an optional
        /// run state, "session" or "sessions", then the descriptions of the remaining filters. Each
        /// part after the verb is preceded by a single space.
        /// </summary>
        public string ToString( string verb, string emptyDescription ) {
            StringBuilder builder = new StringBuilder();
            if( !String.IsNullOrEmpty( verb ) )
                builder.Append( verb );

            // A null or empty emptyDescription falls back to "no", so ToString() on an empty
            // collection gives " no sessions", with a leading space.
            if( String.IsNullOrEmpty( emptyDescription ) )
                emptyDescription = "no";

            if( !IsEmpty ) {
                // count starts at 0 rather than null, so without a CountFilter the noun stays
                // plural. Only a CountFilter whose Count is 1 gives the singular "session".
                int? count = 0;
                CountFilter countFilter = this.GetFilterByType<CountFilter>();
                if( countFilter != null ) {
                    builder.Append( " " );
                    builder.Append( countFilter.GetNaturalLanguageDescription() );
                    count = countFilter.Count;
                }

                RunStateFilter runStateFilter = this.GetFilterByType<RunStateFilter>();
                if( runStateFilter != null ) {
                    builder.AppendFormat( " {0} session", runStateFilter.GetNaturalLanguageDescription() );
                } else
                    builder.Append( " session" );             
                
                if( ( count == null ) || ( count != 1 ) )
                    builder.Append( "s" );
                
                // RunStateFilter and CountFilter were already placed before the noun, so they are
                // skipped here. The remaining filters follow in list order.
                foreach( SessionFilter filter in SessionFilters ) {
                    if( ( filter is RunStateFilter ) || ( filter is CountFilter ) )
                        continue;

                    string filterDescription = filter.GetNaturalLanguageDescription();
                    if( !String.IsNullOrEmpty( filterDescription ) ) {
                        builder.Append( " " );
                        builder.Append( filterDescription );
                    }
                }
            } else {
                builder.AppendFormat( " {0} sessions", emptyDescription );
            }

            return builder.ToString();
        }

        public override string ToString() {
            return ToString( String.Empty, String.Empty );
        }

        public IEnumerator<SessionFilter> GetEnumerator() {
            return sessionFilters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return sessionFilters.GetEnumerator();
        }
    }
}
