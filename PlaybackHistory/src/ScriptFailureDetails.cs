/*
 * Immutable record of one script failure: the script name, DeclaringScriptName and the failed
 * line's run details, each set once by the constructor.
 */
using System;
using System.Data.Common;
using PlaybackHistory;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class ScriptFailureDetails
	{
		#region Fields

		public readonly string ScriptName;
		public readonly string DeclaringScriptName;
		public readonly ScriptLineRunDetails FailedLine;

		#endregion Fields

		#region Methods

		public ScriptFailureDetails(string scriptName, string declaringScriptName, ScriptLineRunDetails failedLine)
		{
			this.ScriptName = scriptName;
			this.DeclaringScriptName = declaringScriptName;
			this.FailedLine = failedLine;
		}
		#endregion Methods
	}
}
#pragma warning restore 665
