/*
 * Carries a session's run state, end time and highest sequence number, plus the context switches
 * added to it.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class PlaybackSessionUpdate
	{
		#region Fields

		public readonly long MaxSequenceNumber;
		public readonly RunState SessionRunState;
		public readonly DateTime? EndTime;
		/// <summary>
		/// Public and mutable; it starts at -1 both here and in the constructor.
		/// </summary>
		public long NextSequenceNumber = -1;

		private List<ContextSwitchDetails> contextSwitches = new List<ContextSwitchDetails>();

		#endregion Fields

		#region Methods

		public PlaybackSessionUpdate(RunState sessionRunState, DateTime? endTime, long? maxSequenceNumber)
		{
			this.SessionRunState = sessionRunState;
			this.EndTime = endTime;
			this.NextSequenceNumber = -1;

			// A null maxSequenceNumber leaves MaxSequenceNumber at 0.
			if(maxSequenceNumber.HasValue)
				this.MaxSequenceNumber = maxSequenceNumber.Value;
		}

		#endregion Methods

		#region Properties

		public ContextSwitchDetails[] ContextSwitches
		{
			// Returns a copy, so changing the array does not change the list.
			get { return contextSwitches.ToArray(); }
		}

		#endregion Properties

		public void AddContextSwitch(ContextSwitchDetails contextSwitch)
		{
			contextSwitches.Add(contextSwitch);
		}
	}
}
#pragma warning restore 665
