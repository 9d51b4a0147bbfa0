/*
 * Abstract base holding five run-state tallies (successes, failures, cancellations, inactive and
 * active), each fixed when a subclass calls the constructor.
 */
using System;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public abstract class RunStateCounter
	{
		#region Fields

		/// <summary>
		/// The zero initializers are always replaced by the constructor's arguments.
		/// </summary>
		public readonly int SuccessCount = 0;
		public readonly int FailureCount = 0;
		public readonly int CancelCount = 0;
		public readonly int InactiveCount = 0;
		public readonly int ActiveCount = 0;

		#endregion Fields

		#region Methods

		protected RunStateCounter(int successes, int failures, int cancelations, int inactives, int actives)
		{
			this.SuccessCount = successes;
			this.FailureCount = failures;
			this.CancelCount = cancelations;
			this.InactiveCount = inactives;
			this.ActiveCount = actives;
		}

		#endregion Methods
	}
}
#pragma warning restore 665
