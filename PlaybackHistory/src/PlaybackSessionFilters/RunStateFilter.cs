using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Xml.Serialization;
using System.Text;

namespace PlaybackHistory.PlaybackSessionFilters
{
    ///<summary>
    /// Represents a filter used to limit sessions returned from PlaybackHistoryDatabase.GetPlaybackSession by run state.
    ///</summary>
    [Serializable()]
    public class RunStateFilter : SessionFilter
    {
        private HashSet<RunState> runStates = new HashSet<RunState>();

        ///<summary>
        /// Creates an uninitialized instance. Used for Xml Serialization purposes.
        ///</summary>
        public RunStateFilter()
        {
        }

        ///<summary>
        /// Creates an initialized instance.
        ///</summary>
        /// <param name="runState">The RunState to filter on.</param>
        public RunStateFilter(RunState runState)
        {
            AddRunState(runState);
        }

        ///<summary>
        /// Creates an initialized instance.
        ///</summary>
        /// <param name="runStates">The list of RunStates to use as filters.</param>
        public RunStateFilter(IEnumerable<RunState> runStates)
        {
            foreach (RunState runState in runStates)
            {
                AddRunState(runState);
            }
        }

        ///<summary>
        /// Adds a RunState to this filter's list of RunStates to filter on.
        ///</summary>
        public void AddRunState(RunState runState)
        {
            runStates.Add(runState);
        }

        ///<summary>
        /// Removes a RunState to this filter's list of RunStates to filter on.
        ///</summary>
        public void RemoveRunState(RunState runState)
        {
            runStates.Remove(runState);
        }

        ///<summary>
        /// Gets a natural language description for the filter.
        ///</summary>
        public override string GetNaturalLanguageDescription()
        {
            StringBuilder sb = new StringBuilder();

            // HashSet order is not defined, so the order of states in the description can vary.
            List<RunState> runStatesList = new List<RunState>(runStates);

            int runStateCount = runStatesList.Count;

            for (int i = 0; i < runStateCount; ++i)
            {
                string stateDescription = string.Empty;

                switch (runStatesList[i])
                {
                    case RunState.ACTIVE:
                        {
                            stateDescription = "active";
                            break;
                        }
                    case RunState.CANCELED:
                        {
                            stateDescription = "canceled";
                            break;
                        }
                    case RunState.FAILED:
                        {
                            stateDescription = "failed";
                            break;
                        }
                    case RunState.INACTIVE:
                        {
                            stateDescription = "inactive";
                            break;
                        }
                    case RunState.SUCCEEDED:
                        {
                            stateDescription = "succeeded";
                            break;
                        }
                }

                sb.Append(stateDescription);

                // Two states read "a or b", and three or more read "a, b, or c", with a comma
                // before "or".
                if (i == runStateCount - 2)
                {
                    if (runStateCount >= 3) // Oxford comma
                    {
                        sb.Append(", or ");
                    }
                    else
                    {
                        sb.Append(" or ");
                    }
                }
                else if (i < runStateCount - 2)
                {
                    sb.Append(", ");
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
            List<Int16> runStatesList = new List<short>();
            foreach (RunState runState in runStates)
            {
                runStatesList.Add((Int16)runState);
            }

            // Unlike HostNameFilter, an empty set is not skipped; what the generated IN fragment
            // looks like with no values depends on db.
            return tableAlias + ".RUN_STATE " + db.GenerateAndBindInt16InParameters(command, runStatesList, "@runState");
        }

        ///<summary>
        /// Clears all of the RunStates that have been added to this filter.
        ///</summary>
        public void ClearRunStates()
        {
            runStates.Clear();
        }

        ///<summary>
        /// Gets the actual list of RunStates contained in this filter.
        ///</summary>
        public HashSet<RunState> RunStates
        {
            // The setter accepts null, which would make the description and WHERE methods throw.
            get { return this.runStates; }
            set { this.runStates = value; }
        }
    }
}
