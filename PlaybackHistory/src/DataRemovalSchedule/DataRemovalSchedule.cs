/*
 * Keeps a list of data-removal schedule items loaded from an XML file and, once started, checks
 * them every minute to delete matching playback sessions from the database. The constructor loads
 * the file. Start then attaches a file watcher that reloads the list when the file's write time
 * advances, or clears it when the file is deleted, and starts the timer. The list is guarded by a
 * lock and handed out as copies, while Save writes the current list back to the same path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace PlaybackHistory.DataRemovalSchedule
{
	public class DataRemovalSchedule : IDisposable
	{
		public DataRemovalSchedule(string filePath, PlaybackHistoryDatabase db)
		{
			this.filePath = filePath;
			this.db = db;
			LoadScheduledItemsFromDisk();
		}

		public void Start()
		{
			fileWatcher = new FileSystemWatcher(Path.GetDirectoryName(filePath), Path.GetFileName(filePath));
			fileWatcher.Changed += fileWatcher_Changed;
			fileWatcher.Deleted += fileWatcher_Changed;
			fileWatcher.EnableRaisingEvents = true;

			timer.Elapsed += timer_Elapsed;
			timer.Start();
		}

		/// <summary>
		/// Collects the ids of sessions matched by every due, unexpired item into a set, so a
		/// session matched by several items is removed only once, in a single database call. Each
		/// due item has its next run recomputed.
		/// </summary>
		void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			HashSet<long> sessionsToRemove = new HashSet<long>();

			// A snapshot copy, so a reload from the watcher during the loop does not disturb the
			// iteration.
			List<DataRemovalScheduleItem> scheduledItems = ScheduledItems;
			DateTime time = DateTime.Now;

			foreach (DataRemovalScheduleItem item in scheduledItems)
			{
				if ((!(item.Expired)) && (item.NextScheduledRun <= time))
				{
					IEnumerable<PlaybackSessionSummary> summaries = db.GetPlaybackSessionSummaries(item.SessionFilterCollection);
				
					foreach (PlaybackSessionSummary summary in summaries)
					{
						sessionsToRemove.Add(summary.DatabaseId);
					}

					item.CalculateNextScheduledRun();
					item.HasRunAtLeastOnce = true;
				}
			}

			if (sessionsToRemove.Count > 0)
			{
				db.RemoveSessionsInternal(new List<long>(sessionsToRemove));
			}
		}

		/// <summary>
		/// Comparing write times skips repeated events for the same write. Because lastWriteTime
		/// starts at MinValue and the constructor's load does not set it, the first event after
		/// Start always reloads.
		/// </summary>
		void fileWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			FileInfo info = new FileInfo(filePath);

			if (info.Exists)
			{
				if (info.LastWriteTime > lastWriteTime)
				{
					lastWriteTime = info.LastWriteTime;

					LoadScheduledItemsFromDisk();
				}
			}
			else
			{
				ScheduledItems = new List<DataRemovalScheduleItem>();
			}
		}

		/// <summary>
		/// A missing file leaves the current list as it is.
		/// </summary>
		private void LoadScheduledItemsFromDisk()
		{
			if (File.Exists(filePath) == true)
			{
				try
				{
					using (FileStream stream = File.OpenRead(filePath))
					{
						List<DataRemovalScheduleItem> loadedItems = new List<DataRemovalScheduleItem>();

						using (XmlReader reader = new XmlTextReader(stream) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
						{
							loadedItems = serializer.Deserialize(reader) as List<DataRemovalScheduleItem>;
						}

						DateTime time = DateTime.Now;

						// Mark expired.
						foreach (DataRemovalScheduleItem item in loadedItems)
						{
							// For example, a one-off item due at 09:00 that is loaded at 10:00 is
							// marked expired, so the timer never runs it.
							if ((item.Options.Recurring == false) && (item.NextScheduledRun < time))
							{
								item.Expired = true;
							}
						}

						ScheduledItems = loadedItems;
					}
				}
				catch (Exception)
				{
					// Keeps the previous list and resets the stamp, so the next change event
					// retries the load.
					lastWriteTime = DateTime.MinValue;
				}
			}
		}

		public void Save()
		{
			if ((Directory.Exists(Path.GetDirectoryName(filePath))) == false)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(filePath));
			}

			// Overwrites the file, which raises the watcher's Changed event and can trigger a
			// reload of what was just written.
			using (StreamWriter writer = new StreamWriter(filePath))
			{
				serializer.Serialize(writer, ScheduledItems);
			}
		}

		private static XmlSerializer serializer = new XmlSerializer(typeof(List<DataRemovalScheduleItem>));

		public List<DataRemovalScheduleItem> ScheduledItems
		{
			get
			{
				List<DataRemovalScheduleItem> value = null;

				lock (scheduledItemsMutex)
				{
					value = new List<DataRemovalScheduleItem>(scheduledItems);
				}

				return value;
			}

			// Null items are dropped by AddScheduleItem. Taking the same lock again there is
			// allowed because the calling thread already holds it.
			set
			{
				lock (scheduledItemsMutex)
				{
					scheduledItems.Clear();

					foreach (DataRemovalScheduleItem item in value)
					{
						AddScheduleItem(item);
					}
				}
			}
		}

		public void AddScheduleItem(DataRemovalScheduleItem item)
		{
			if (item != null)
			{
				lock (scheduledItemsMutex)
				{
					scheduledItems.Add(item);
				}
			}
		}

		/// <summary>
		/// Runs its cleanup only once. The watcher's events are switched off before it is disposed,
		/// so no reload starts during teardown.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (!IsDisposed)
			{
				IsDisposed = true;

				if (isDisposing)
				{
					if (fileWatcher != null)
					{
						fileWatcher.EnableRaisingEvents = false;
						fileWatcher.Dispose();
						fileWatcher = null;
					}

					if(timer != null)
					{
						timer.Stop();
						timer.Dispose();
						timer = null;
					}
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		public bool IsDisposed { get; set; }

		private readonly string filePath;
		private DateTime lastWriteTime = DateTime.MinValue;
		private FileSystemWatcher fileWatcher = null;
		private readonly PlaybackHistoryDatabase db;

		// 1 minute interval
		private System.Timers.Timer timer = new System.Timers.Timer(60000);

		private List<DataRemovalScheduleItem> scheduledItems = new List<DataRemovalScheduleItem>();
		private object scheduledItemsMutex = new object();
	}
}
