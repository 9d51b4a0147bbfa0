/*
 * Context-switch record labelled "Function": the constructor forwards the sequence and switch
 * numbers to the base type with that label.
 */
using System;
using System.Data.Common;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class FunctionContextSwitchDetails : ContextSwitchDetailsV2
	{
		#region Methods

		public FunctionContextSwitchDetails(long sequenceNumber, int contextSwitchNumber, DateTime startTime)
			: base(sequenceNumber, contextSwitchNumber, "Function", -1)
		{
		}

		#endregion Methods
	}
}
#pragma warning restore 665
