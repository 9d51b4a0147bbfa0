using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Xml.Serialization;
using System.Linq;
using System.Text;

namespace PlaybackHistory.PlaybackSessionFilters
{
    ///<summary>
    /// Represents additional filter settings used by PlaybackHistoryDatabase.GetPlaybackSessions to
    /// filter session results to only include playback sessions that were run on a specified host.
    ///</summary>
    [Serializable()]
    public class HostNameFilter : SessionFilter
    {
        private HashSet<string> hosts = new HashSet<string>();
        private bool includeHosts = true;

        ///<summary>
        /// Creates an uninitialized instance. Used for Xml Serialization purposes.
        ///</summary>
        public HostNameFilter()
        {
        }

        ///<summary>
        /// Creates an initialized instance.
        ///</summary>
        /// <param name="hosts">The host names to filter on.</param>
        /// <param name="include">
        /// True if only the specified hosts should be included in results ("in (x, y, z)").
        /// False if we should exclude results from the specified hosts ("not in (x, y, z)").
        /// </param>
        public HostNameFilter(IEnumerable<string> hosts, bool include)
        {
            foreach (string host in hosts)
            {
                // Duplicate hosts collapse into one because the store is a HashSet. The comparison
                // is case-sensitive, since the set uses the default comparer.
                AddHost(host);
            }
            IncludeHosts = include;
        }

        ///<summary>
        /// Adds a host name to be filtered on.
        ///</summary>
        public void AddHost(string host)
        {
            hosts.Add(host);
        }

        ///<summary>
        /// Removes a host name from the list of host names to filter on.
        ///</summary>
        public void RemoveHost(string host)
        {
            hosts.Remove(host);
        }

        ///<summary>
        /// Returns the filter as a natural language string.
        ///</summary>
        public override string GetNaturalLanguageDescription()
        {
            StringBuilder sb = new StringBuilder();

            // HashSet order is not defined, so with two hosts the order in "a and b" is not
            // guaranteed.
            List<string> hostList = new List<string>(Hosts);

            if (hostList.Count > 0)
            {
                if (IncludeHosts)
                {
                    sb.Append("for ");
                }
                else
                {
                    sb.Append("excluding ");
                }

                // One host reads "for a", two read "for a and b", and three or more read "multiple
                // hosts".
                if (hostList.Count <= 2)
                {
                    sb.Append(hostList[0]);

                    if (Hosts.Count == 2)
                    {
                        sb.Append(" and " + hostList[1]);
                    }
                }
                else
                {
                    sb.Append("multiple hosts");
                }
            }

            return sb.ToString();
        }

        ///<summary>
        /// Gets the SQL WHERE clause, and sets any required bind parameters needed for the command object.
        ///</summary>
        /// <param name="tableAlias">The database table alias for the table for which the WHERE clause is being generated.</param>
        public override string GetWhereClauseAndBindParameters(PlaybackHistoryDatabase db, DbCommand command, string tableAlias)
        {
            string whereClauseFragment = string.Empty;

            // The null check matters because the Hosts setter accepts null; the description path
            // does not make this check and would throw.
            if (Hosts != null && Hosts.Count > 0)
            {
                whereClauseFragment = tableAlias + ".HOST_NAME ";
                if (!IncludeHosts)
                {
                    whereClauseFragment += "NOT ";
                }
                // The IN list and its parameters are produced by db using the "@hostName" prefix;
                // NOT placed before it turns the filter into an exclusion.
                whereClauseFragment += db.GenerateAndBindStringInParameters(command, Hosts.ToArray(), "@hostName");
            }

            return whereClauseFragment;
        }

        /// <summary>
        /// The setter replaces the live set, and the getter exposes it, so outside code can change
        /// the filter directly.
        /// </summary>
        public HashSet<string> Hosts
        {
            get { return this.hosts; }
            set { this.hosts = value; }
        }

        ///<summary>
        /// Clears all of the host names that have been added to this filter.
        ///</summary>
        public void ClearHosts()
        {
            hosts.Clear();
        }

        ///<summary>
        /// True if only the specified hosts should be included in query results ("in (x, y, z))", False if
        /// query results should exclude the specified hosts ("not in (x, y, z)").
        ///</summary>
        public bool IncludeHosts
        {
            get { return this.includeHosts; }
            set { this.includeHosts = value; }
        }
    }
}
