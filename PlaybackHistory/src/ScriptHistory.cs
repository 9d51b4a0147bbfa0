/*
 * Entry for one script used within a session. It shares the session's event queue and, when Used
 * is called, queues an event recording the script name.
 */
using System;
using System.Data.Common;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class ScriptHistory : PlaybackHistoryEntry
	{
		#region Fields

		public readonly string ScriptName;

		#endregion Fields

		#region Methods

		/// <summary>
		/// Only a session can be the parent.
		/// </summary>
		public ScriptHistory(PlaybackSessionHistory parentSession, string scriptName)
			: base(parentSession)
		{
			this.ScriptName = scriptName;
		}

		public override string GetDescription()
		{
			return string.Format("ScriptRun ScriptName:{0}", ScriptName);
		}

		internal void Used()
		{
			PlaybackEventFunction eventSender = (PlaybackHistoryEntry[] associatedEntries) =>
				{
					return new ScriptUsedEvent(ScriptName);
				};

			// No associated entries are needed; the id-providing creator receives this entry
			// itself.
			PlaybackEventCreator eventCreator = new IdProvidingPlaybackEventCreator(this, eventSender, playbackEventDescriptionFunction, new PlaybackHistoryEntry[] {} /* don't need to pass in this because it is empty */ , false);
			this.eventQueue.Enqueue(eventCreator);
		}

		#endregion Methods
	}
}
#pragma warning restore 665
