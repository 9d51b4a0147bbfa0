/*
 * A placeholder line-run row with fixed loading text, no stack frame, zero ids and a succeeded
 * state.
 */
using System;

namespace PlaybackHistory
{
	[Serializable]
	public class LoadingScriptLineRunDetail : ScriptLineRunDetails
	{
		#region Methods

		public LoadingScriptLineRunDetail()
            : base(null, 0, -1, 0, "<Loading recent lines from server>", DateTime.Now, RunState.SUCCEEDED)
		{
		}

		#endregion Methods
	}
}
