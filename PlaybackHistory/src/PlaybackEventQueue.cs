namespace PlaybackHistory
{
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;
	using System.IO;

	public class PlaybackEventQueue : IDisposable
	{			
		private static string QAW_APPDATA_PLAYBCKEVENTQUEUELOG = Path.Combine( @"Alrelia\QA Wizard Pro", "EventQueueLog.txt");
		private Boolean writeToLog = false;
		private Boolean loggingTurnedOff = false;
		private int numOfLogWrites = 0;
		private volatile Boolean isCancelling = false;

		#region Public Members
		public static void WaitForCompletion(Action wait, Action finished)
		{
			bool wasNonEmpty = false;
			lock (activeEventQueues)
			{
				if (activeEventQueues.Count > 0)
				{
					wasNonEmpty = true;
					// Only subscribed when some queue is still running. With no active queues,
					// neither wait nor finished is ever called.
					PlaybackEventQueue.AllQueuesFinished += finished;
				}
			}

			if (wasNonEmpty)
			{
				wait();
			}
		}

		public static void Pause()
		{
			lock (activeEventQueues)
			{
				try
				{
					foreach (PlaybackEventQueue eventQueue in activeEventQueues)
					{
						eventQueue.PauseSending();
					}
				}
				finally
				{
					// Set in finally so queues created later still start paused even if pausing an
					// existing queue throws.
					pauseNewlyCreatedQueues = true;
				}
			}
		}

		public static void Cancel()
		{
			lock (activeEventQueues)
			{
				foreach (PlaybackEventQueue eventQueue in activeEventQueues)
				{
					eventQueue.isCancelling = true;
				}
			}
		}

		public static void Resume()
		{
			lock (activeEventQueues)
			{
				try
				{
					foreach (PlaybackEventQueue eventQueue in activeEventQueues)
					{
						eventQueue.ResumeSending();
					}
				}
				finally
				{
					pauseNewlyCreatedQueues = false;
				}
			}
		}

		#endregion

		#region Dispose
		
		public void Dispose()
		{
			Dispose(isDisposing: true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// ObjectDisposedException requirement for CA1063.
		/// </summary>
		internal Boolean IsDisposed { get; private set; }

		/// <summary>
		/// Does the main part of the Dispose.
		/// 
		/// Where most of the work gets done.
		/// </summary>
		/// <param name="isDisposing">If true- user called Dispose() directly.</param>
		protected virtual void Dispose(Boolean isDisposing)
		{
			if (!IsDisposed)
			{
				if (isDisposing)
				{
					// release managed resources in here.
					this.keepSendingEvent.Close();
					this.notSendingEvent.Close();
				}

				this.IsDisposed = true;
			}
		}


		#endregion

		#region Not Public

		internal static PlaybackEventQueue CreateNewPlaybackEventQueue(IPlaybackHistoryCollectorFactory playbackHistoryCollectorFactory)
		{
			PlaybackEventQueue queue;
			lock (activeEventQueues)
			{
				// Created and added under the same lock that Pause and Resume take, so a new queue
				// cannot miss a pause or resume that happens at the same time.
				queue = new PlaybackEventQueue(playbackHistoryCollectorFactory, pauseNewlyCreatedQueues);
				activeEventQueues.Add(queue);
			}
			return queue;
		}

		internal void Enqueue(PlaybackEventCreator eventCreator)
		{
			lock (this)
			{
				// Once sending has finished, new creators are silently dropped.
				if (!this.finishedSendingEvents)
				{
					if (eventCreator.RequiresSequenceNumber)
					{
						// Numbered under the lock, so numbers rise in Enqueue order starting at 1.
						// Creators that don't require a number leave it unset.
						eventCreator.SequenceNumber = ++this.sequenceNumber;
					}

					this.playbackEventCreators.Add(eventCreator);
				}
			}
		}

		internal void EnqueueFinalEvent(PlaybackEventCreator eventCreator)
		{
			lock (this)
			{
				if (!this.finishedSendingEvents)
				{
					// A later call replaces any earlier final event.
					this.finalEvent = eventCreator;
				}
			}
		}

		#endregion

		#region Private Members
		private Int64 sequenceNumber;
		private List<PlaybackEventCreator> playbackEventCreators = new List<PlaybackEventCreator>();
		private Thread sendingThread;
		private volatile Boolean finishedSendingEvents = false;
		private IPlaybackHistoryCollectorFactory playbackHistoryCollectorFactory;
		private const int FLUSH_TIME_IN_MS = 1000; // 1 second
		#endregion

		#region Code for creating the instances of these objects and management of the instances
		private static List<PlaybackEventQueue> activeEventQueues = new List<PlaybackEventQueue>();
		private static Boolean pauseNewlyCreatedQueues = false;
		#endregion

		private PlaybackEventQueue(IPlaybackHistoryCollectorFactory playbackHistoryCollectorFactory, Boolean createInPausedState)
		{
			this.playbackHistoryCollectorFactory = playbackHistoryCollectorFactory;

			// A queue created while paused blocks in SendEvents until Resume is called.
			this.keepSendingEvent = new ManualResetEvent(initialState: !createInPausedState);
			this.sendingThread = new Thread(new ThreadStart(this.SendEvents));
			this.sendingThread.IsBackground = true;
			this.sendingThread.Name = "Playback History Gathering Thread";
			this.sendingThread.Start();
		}


		#region Managing the Final Event that occurs when the user is closing down QA Wizard,
		/// <summary>
		/// This is done on the same thread that is sending events, to ensure that things will stay ordered correctly.
		/// 
		/// If other events are still in the queue, then the Final event isn't sent yet, and we wait until we
		/// are done with the other events, before putting the final event in.
		/// </summary>
		private PlaybackEventCreator finalEvent;
		#endregion

		private ManualResetEvent keepSendingEvent;
		private ManualResetEvent notSendingEvent = new ManualResetEvent(initialState: true);

		private static event Action AllQueuesFinished;
		private static string OutputLogFileLocation
		{
			get
			{ 
			 return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), QAW_APPDATA_PLAYBCKEVENTQUEUELOG);
		   }
		}

		private void SendEvents()
		{
			try
			{
				// Cancel is only seen between passes, so a batch that is being stored still
				// completes.
				while (!finishedSendingEvents && !this.isCancelling)
				{
					this.notSendingEvent.Reset();

					try
					{
						this.writeToLog = false;
						
						// Block this thread in Pause
						this.keepSendingEvent.WaitOne();

						// See if we have the SQL Playback history db configured.
						IPlaybackHistoryCollector collector =
							this.playbackHistoryCollectorFactory.CreatePlaybackHistoryCollector();
						if (collector != null)
						{
							List<PlaybackEventCreator> readyEventCreators = new List<PlaybackEventCreator>();
							List<PlaybackEventCreator> notReadyEventCreators = new List<PlaybackEventCreator>();
							lock (this)
							{
								foreach (PlaybackEventCreator playbackEventCreator in playbackEventCreators)
								{
									if (playbackEventCreator.IsReadyToSendToServer)
									{
										readyEventCreators.Add(playbackEventCreator);
									}
									else
									{
										notReadyEventCreators.Add(playbackEventCreator);
									}
								}

								// The order in the queue is not maintained, but that is okay since the data all has time stamps
								this.playbackEventCreators = notReadyEventCreators;

								// Logging is only armed when a final event is waiting and nothing
								// is ready to send, which means shutdown is waiting on creators
								// that are not yet ready.
								if (this.finalEvent != null && readyEventCreators.Count == 0)
								{
                                    writeToLog = true;
								}
							}

							if (readyEventCreators.Count > 0)
							{
								PlaybackEventCreator[] readyEventCreatorsArray = readyEventCreators.ToArray();
								PlaybackEvent[] events = new PlaybackEvent[readyEventCreatorsArray.Length];
								for (int i = 0; i < readyEventCreatorsArray.Length; i++)
								{
									PlaybackEvent newEvent = readyEventCreatorsArray[i].CreateEvent();
									events[i] = newEvent;
								}

								try
								{
									StorageResult[] results = collector.StorePlaybackEvents(events);

									// Result i is matched to creator i in the batch.
									for (int i = 0; i < results.Length; i++)
									{
										StorageResult result = results[i];
										if (result is IdStorageResult && readyEventCreatorsArray[i] is IdProvidingPlaybackEventCreator)
										{
											((IdProvidingPlaybackEventCreator)readyEventCreatorsArray[i]).RetrieveId((IdStorageResult)result);
										}

										// The ID is retrieved before success is checked. Creators
										// later in this batch have already been taken out of the
										// queue and are not put back.
										if (!result.Succeeded)
										{
											// The first failure cause us to stop sending the events
											this.finishedSendingEvents = true;
											break;
										}
									}
								}
								catch (ConfigurationException)
								{
									// This happens when the collector has not be properly configured.
									// Stop trying.
									this.finishedSendingEvents = true;
								}
								catch (SocketException)
								{
									// Something went wrong, most likely a bad configuration.
									// Either way, just stop trying
									this.finishedSendingEvents = true;
								}
								catch (Exception)
								{
									// A .NET Framework exception of some kind. If this happens then disable sending
									// data to the server.
									this.finishedSendingEvents = true;
								}
							}
							else
							{
                                // Log the events in the queue at the time of logging.  This only occurs at shutdown.
                                if (writeToLog && numOfLogWrites < 2 && loggingTurnedOff == false)
                                {
                                    WriteLog();
                                }
                                // The sleep is here so that the queue can fill up before another
                                // attempt is made to flush it.
								Thread.Sleep(FLUSH_TIME_IN_MS);
							}
						}
						else
						{
							// If we don't have a playback history database to write to then stop the thread
							// because we are never going to be sending anything.
							this.finishedSendingEvents = true;
						}

						if (!this.finishedSendingEvents)
						{
							lock (this)
							{
								// The final event is only sent once no other creators remain. If
								// it is not ready yet, the loop keeps polling.
								if (playbackEventCreators.Count == 0)
								{
									if (this.finalEvent != null)
									{
										if (this.finalEvent.IsReadyToSendToServer)
										{
											collector = this.playbackHistoryCollectorFactory.CreatePlaybackHistoryCollector();
											if (collector != null)
											{
												PlaybackEvent finalEvent = this.finalEvent.CreateEvent();
												try
												{
													collector.StorePlaybackEvents(new[] { finalEvent });
												}
												catch (SocketException)
												{
													// Something went wrong, most likely a bad configuration.
													// Either way, just stop trying
												}
												catch (Exception)
												{
													// Any other failure also stops sending.
												}
											}

											// Set whether or not storing succeeded, so the final
											// event is attempted at most once.
											this.finishedSendingEvents = true;
										}
									}
								}
							}
						}
					}
					finally
					{
						// Always released, even when a pass throws, so a caller blocked in
						// PauseSending is let go.
						this.notSendingEvent.Set();
					}
				}

				// Just to make sure we have cleared all the events before the Thread exits
				lock (this)
				{
					this.playbackEventCreators.Clear();
				}
			}
			finally
			{
				// Always runs, so this queue leaves the active list and AllQueuesFinished fires
				// when the last queue exits.
				this.Finished();
			}
		}

		private void Finished()
		{
			lock (activeEventQueues)
			{
				activeEventQueues.Remove(this);
				if (activeEventQueues.Count == 0 && AllQueuesFinished != null)
				{
					AllQueuesFinished();
				}

				this.Dispose();
			}
		}

		private void PauseSending()
		{
			// Blocks until the sending thread finishes its current pass, which can include a
			// one-second sleep, so a batch already being stored completes before the pause takes
			// hold. Pause() holds the activeEventQueues lock while waiting here.
			if (!this.keepSendingEvent.WaitOne(0))
			{
				// Already paused.
				return;
			}
			this.notSendingEvent.WaitOne();
			this.keepSendingEvent.Reset();
		}

		private void ResumeSending()
		{
			this.keepSendingEvent.Set();
		}

		private void WriteLog()
		{
			// Counted before the attempt, so a failed write still uses up one of the two allowed
			// writes.
			numOfLogWrites += 1;
			try
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(DateTime.UtcNow.ToString());
				sb.AppendLine(": Begin Logging");

				List<PlaybackEventCreator> list = null;
				lock (this)
				{
					list = new List<PlaybackEventCreator>(this.playbackEventCreators);
				}

				sb.AppendLine(String.Format("There are {0} items in the playbackEventQueue:", list.Count));
				foreach (PlaybackEventCreator creator in list)
				{
					sb.Append(creator.CreateDescription());
				}
				sb.Append(DateTime.UtcNow.ToString());
				sb.AppendLine(": Ending Logging");
				sb.AppendLine("");

				// Written under the user's ApplicationData folder. Any failure turns off further
				// logging for this queue.
				File.AppendAllText(OutputLogFileLocation, sb.ToString());
			}
			catch
			{
				writeToLog = false;
				loggingTurnedOff = true;
			}
		}
	}
}
