/*
 * Details of one run of a script line, with its messages. Messages are kept ordered by sequence
 * number as they are added, can be removed by id, and are read out as copies.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class ScriptLineRunDetails
	{
		#region Fields

		public readonly long? StackFrameId;
		public readonly long Id;
		public readonly long SequenceNumber;
		public readonly int LineNumber;
		public readonly string Text;
		public readonly DateTime StartTime;
		public readonly RunState RunState;
		public readonly long? ParentLineRunId;

		private List<ScriptLineRunMessageDetails> messages = new List<ScriptLineRunMessageDetails>();

		#endregion Fields

		#region Methods

		public ScriptLineRunDetails(long? stackFrameId, long lineRunId, long sequenceNumber, int lineNumber, string text, DateTime startTime, RunState runState)
		{
			this.StackFrameId = stackFrameId;
			this.Id = lineRunId;
			this.SequenceNumber = sequenceNumber;
			this.LineNumber = lineNumber;
			this.Text = text;
			this.StartTime = startTime;
			this.RunState = runState;
		}

		public void AddMessage(ScriptLineRunMessageDetails message)
		{
			messages.Add(message);
			// Re-sorts the whole list on every add; List.Sort is unstable, so messages with equal
			// sequence numbers may change order.
			messages.Sort(new ScriptLineRunMessageSorter());
		}

		public ScriptLineRunMessageDetails RemoveMessageById(long messageId)
		{
			ScriptLineRunMessageDetails scriptMessageFound = null;

			foreach (ScriptLineRunMessageDetails message in this.messages)
			{
				if (message.ScriptLineRunMessageId == messageId)
				{
					scriptMessageFound = message;
					break;
				}
			}

			// If no message has the id, Remove(null) removes nothing and null is returned; only
			// the first match is removed.
			this.messages.Remove(scriptMessageFound);

			return scriptMessageFound;
		}

		#endregion Methods

		#region Properties

		public ScriptLineRunMessageDetails[] Messages
		{
			// A copy, so callers cannot change the stored list through it.
			get { return messages.ToArray(); }
		}

		#endregion Properties

		private class ScriptLineRunMessageSorter : IComparer<ScriptLineRunMessageDetails>
		{
			public int Compare( ScriptLineRunMessageDetails x, ScriptLineRunMessageDetails y )
			{
				// Orders ascending, so sequence numbers 7, 3, 5 come out as 3, 5, 7.
				return x.SequenceNumber.CompareTo( y.SequenceNumber );
			}
		}
	}
}
#pragma warning restore 665
