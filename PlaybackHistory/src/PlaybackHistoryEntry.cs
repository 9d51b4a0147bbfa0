/*
 * Base for every history entry. A root entry creates its own event queue, and each child built
 * from a parent shares its parent's queue, so a whole tree of entries feeds one queue. Each entry
 * records the database id it is given once its event is stored. It also builds a description
 * function for use when its events are queued.
 */
using System;
using System.Data.Common;
using System.Text;

namespace PlaybackHistory
{
	[Serializable]
	public abstract class PlaybackHistoryEntry
	{
		#region Fields

		private PlaybackHistoryEntry parentEntry = null;

		public volatile bool IsDatabaseIdSet = false;

		private long? databaseId = null;

		/// <summary>
		/// Not serialized, so a deserialized entry has a null queue.
		/// </summary>
		[NonSerializedAttribute]
		protected PlaybackEventQueue eventQueue;

		protected PlaybackEventDescriptionFunction playbackEventDescriptionFunction;

		#endregion Fields

		#region Methods

		public PlaybackHistoryEntry(IPlaybackHistoryCollectorFactory playbackHistoryCollectorFactory)
		{
			parentEntry = null;

			// Create a private event queue
			eventQueue = PlaybackEventQueue.CreateNewPlaybackEventQueue(playbackHistoryCollectorFactory);

			InitiatePlayBackEventDescriptionFunction();
		}

		protected PlaybackHistoryEntry(PlaybackHistoryEntry parentEntry)
		{
			// The parent must not be null, because the next step reads its queue.
			this.parentEntry = parentEntry;

			// Use the event queue that our top most ancestor created
			eventQueue = this.parentEntry.eventQueue;

			InitiatePlayBackEventDescriptionFunction();
		}

		private void InitiatePlayBackEventDescriptionFunction()
		{
			playbackEventDescriptionFunction = (PlaybackHistoryEntry[] associatedEntries) =>
				{
					StringBuilder descriptionBuilder = new StringBuilder();
					descriptionBuilder.AppendLine(GetDescription());

					foreach (PlaybackHistoryEntry associatedEntry in associatedEntries)
					{
						// Skips null entries and those already stored; for example, own text "A"
						// plus an unstored entry "B" gives "A\n\tB\n".
						if (associatedEntry != null && !associatedEntry.IsDatabaseIdSet)
						{
							descriptionBuilder.AppendLine("\t" + associatedEntry.GetDescription());
						}
					}

					return descriptionBuilder.ToString();
				};
		}

		public long? DatabaseId
		{
			get { return databaseId; }
		}

		public void SetDatabaseId(IdStorageResult storageResult)
		{
			databaseId = storageResult.Id;
			// The flag is set after the id, so a thread that sees the volatile flag true also sees
			// the id; the id itself may still be null when storage returned none.
			IsDatabaseIdSet = true;
		}

		public PlaybackHistoryEntry Parent
		{
			get { return parentEntry; }
		}

		public PlaybackHistoryEntry TopParent
		{
			get
			{
                PlaybackHistoryEntry topParent = this;
				while (topParent.Parent != null)
				{
					topParent = topParent.Parent;
				}

				return topParent;
			}
		}

		public abstract string GetDescription();

		#endregion Methods
	}
}
