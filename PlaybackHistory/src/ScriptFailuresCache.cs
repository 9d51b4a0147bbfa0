/*
 * Server cache keyed by a long, holding arrays of script failure details.
 */
using PlaybackHistory;

#pragma warning disable 665

namespace PlaybackHistory
{
	public class ScriptFailuresCache : ServerCache<long, ScriptFailureDetails[]>
	{
		#region Methods

		public ScriptFailuresCache()
		{
		}

		#endregion Methods
	}
}
#pragma warning restore 665
