/*
 * Tracks one playback session as the root of a history tree and turns its lifecycle into queued
 * events. A factory method creates and starts the session. Script runs are pushed on a stack as
 * they start and popped as children finish. Ending or renaming queues events that need the
 * session's stored database id. Per-script run counts and script entries are kept in
 * case-insensitive maps, so each script name gets one script entry and increasing run numbers. A
 * failed child or a failure call sets the final run state to failed.
 */
using System;
using System.Collections.Generic;
using System.IO;

#pragma warning disable 665

namespace PlaybackHistory
{
	[Serializable]
	public class PlaybackSessionHistory : TimedPlaybackHistoryEntry
	{
		#region Fields

		public readonly PlaybackSessionType PlaybackSessionType;
		public readonly bool AuthenticatedWithLicenseServer;
		public readonly string ContainerName;
		public readonly string ContainerFileName;
		public readonly bool? IsRemote;
		public readonly string TTProjectUuid;
		public readonly int? TTTestCaseId;
		public readonly int? TTTestRunId;

		public readonly string UserName = String.Empty;
		public readonly string HostName = String.Empty;

		private string playbackSessionName;

		/// <summary>
		/// Holds the runs still in progress; the top is the most recently started unfinished run.
		/// </summary>
		private Stack<ScriptRunHistory> currentScriptRunStack = new Stack<ScriptRunHistory>();
		/// <summary>
		/// Case-insensitive, so "Login" and "LOGIN" share one run counter and one script entry.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, Int32> scriptRunNumbersMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		private System.Collections.Generic.Dictionary<string, ScriptHistory> scriptHistoryMap = new Dictionary<string, ScriptHistory>(StringComparer.OrdinalIgnoreCase);

		#endregion Fields

		#region Methods

		private PlaybackSessionHistory(IPlaybackHistoryCollectorFactory playbackHistoryCollectorFactory, string sessionName, PlaybackSessionType sessionType, string userName, bool authenticatedWithLicenseServer, string containerName, string containerFilePath, string hostName, bool? isRemote, String ttProjectUuid, int? ttTestCaseId, int? ttTestRunId)
			: base(playbackHistoryCollectorFactory)
		{
			this.PlaybackSessionName = sessionName;
			this.PlaybackSessionType = sessionType;
			this.UserName = userName;
			this.AuthenticatedWithLicenseServer = authenticatedWithLicenseServer;
			this.ContainerName = containerName;

			// A null path leaves ContainerFileName null; otherwise only the name is kept, so
			// "C:\\tests\\suite.dat" gives "suite.dat".
			if (containerFilePath != null)
			{
				this.ContainerFileName = Path.GetFileName(containerFilePath);
			}

			this.HostName = hostName;
			this.IsRemote = isRemote;
			this.TTProjectUuid = ttProjectUuid;
			this.TTTestCaseId = ttTestCaseId;
			this.TTTestRunId = ttTestRunId;
		}

		/// <summary>
		/// The constructor is private, so sessions are made here: this builds the session and calls
		/// Started before returning it.
		/// </summary>
		public static PlaybackSessionHistory LogPlaybackSessionStarted(IPlaybackHistoryCollectorFactory playbackHistoryCollectorFactory, string sessionName, PlaybackSessionType sessionType, string userName, bool authenticatedWithLicenseServer, string containerName, string containerFilePath, string hostName, bool? isRemote, String helixALMProjectUuid, int? helixALMTestCaseId, int? helixALMTestRunId)
		{
			PlaybackSessionHistory playbackSessionHistory = new PlaybackSessionHistory(playbackHistoryCollectorFactory, sessionName, sessionType, userName, authenticatedWithLicenseServer, containerName, containerFilePath, hostName, isRemote, helixALMProjectUuid, helixALMTestCaseId, helixALMTestRunId);
			playbackSessionHistory.Started();
			return playbackSessionHistory;
		}

		public void LogLoadTestCompleted(IEnumerable<string> scripts, int totalVirtualUsers, int peakConcurrentVirtualUsers, int numPageHits, long numBytesSent, long numBytesReceived, long minResponseTimeMs, long maxResponseTimeMs, long avgResponseTimeMs, long numWarnings, long numErrors)
		{
			LoadTestSessionHistory loadTestSessionHistory = new LoadTestSessionHistory(this, scripts, totalVirtualUsers, peakConcurrentVirtualUsers, numPageHits, numBytesSent, numBytesReceived, minResponseTimeMs, maxResponseTimeMs, avgResponseTimeMs, numWarnings, numErrors);
			// The load-test entry's completion is logged before the session is ended.
			loadTestSessionHistory.Completed();
			Ended();
		}

		public void LogLoadTestFailed()
		{
			this.FinalRunState = RunState.FAILED;
			Ended();
		}

		public void LogSessionFailed()
		{
			this.FinalRunState = RunState.FAILED;
			Ended();
		}

		/// <summary>
		/// Only records the final state; unlike the failure methods it does not call Ended.
		/// </summary>
		public void LogUserCancellation()
		{
			this.FinalRunState = RunState.CANCELED;
		}

		public void LogSessionNameChanged(string playbackSessionName)
		{
			this.PlaybackSessionName = playbackSessionName;
			SendPlaybackSessionNameChangedEvent();
		}

		public void LogScriptRunStarted(string scriptName, int datasheetIteration)
		{
			// Run numbers count per script name from 1: starting "A", "B", then "a" gives run
			// numbers 1, 1 and 2.
			if (this.scriptRunNumbersMap.ContainsKey(scriptName))
			{
				this.scriptRunNumbersMap[scriptName]++;
			}
			else
			{
				this.scriptRunNumbersMap[scriptName] = 1;
			}

			ScriptHistory scriptHistory = null;
			if (scriptHistoryMap.ContainsKey(scriptName))
			{
				scriptHistory = scriptHistoryMap[scriptName];
			}
			else
			{
				// The first use of a name creates its script entry and queues its script-used
				// event once; later runs reuse that entry.
				scriptHistory = new ScriptHistory(this, scriptName);
				scriptHistory.Used();
				scriptHistoryMap[scriptName] = scriptHistory;
			}

			// The run on top of the stack, if any, is passed to the new run as its previous run;
			// it is null for the first run.
			ScriptRunHistory prevScriptRunHistory = null;
			if (currentScriptRunStack.Count > 0)
			{
				prevScriptRunHistory = currentScriptRunStack.Peek();
			}

			ScriptRunHistory scriptRunHistory = new ScriptRunHistory(this, scriptHistory, datasheetIteration, this.scriptRunNumbersMap[scriptName], prevScriptRunHistory);
			scriptRunHistory.Started();

			currentScriptRunStack.Push(scriptRunHistory);
		}

		protected override void SendStartedEvent()
		{
			PlaybackEventFunction eventSender = (PlaybackHistoryEntry[] associatedEntries) =>
				{
					// Values are read when the creator invokes this, not when it is queued, so a
					// rename made before then is reflected.
					return new PlaybackSessionStartedEvent(PlaybackSessionName, this.PlaybackSessionType, UserName, AuthenticatedWithLicenseServer, ContainerName, ContainerFileName, HostName, StartTime, IsRemote, TTProjectUuid, TTTestCaseId, TTTestRunId);
				};

			// Takes no associated entries; the id-providing creator is given this session
			// directly.
			PlaybackEventCreator eventCreator = new IdProvidingPlaybackEventCreator(this, eventSender, playbackEventDescriptionFunction, new PlaybackHistoryEntry[] {} /* don't need to pass in this because it is empty */ , false);
			this.eventQueue.Enqueue(eventCreator);
		}

		protected override void SendEndedEvent()
		{
			PlaybackEventFunction eventSender = (PlaybackHistoryEntry[] associatedEntries) =>
				{
					PlaybackSessionEndedEvent eventToSend = null;

					// associatedEntries[0] is this session; if its started event has not been
					// stored with an id, no ended event is produced.
					long? sessionDatabaseId = associatedEntries[0].DatabaseId;
					if (sessionDatabaseId.HasValue)
					{
						eventToSend = new PlaybackSessionEndedEvent(sessionDatabaseId.Value, EndTime, RunState);
					}

					return eventToSend;
				};

			PlaybackEventCreator eventCreator = new PlaybackEventCreator(eventSender, playbackEventDescriptionFunction, new PlaybackHistoryEntry[] { this }, false);
			this.eventQueue.EnqueueFinalEvent(eventCreator);
		}

		protected override void ChildHasFinished()
		{
			// Each finished child must match an earlier LogScriptRunStarted; popping an empty
			// stack throws InvalidOperationException.
			ScriptRunHistory topScriptRun = currentScriptRunStack.Pop();

			// Only a failure propagates; a canceled or succeeded child leaves the final state
			// unchanged.
			if (topScriptRun.RunState == RunState.FAILED)
			{
				this.FinalRunState = RunState.FAILED;
			}
		}
		#endregion Methods

		#region Properties

		public ScriptRunHistory CurrentScriptRun
		{
			get
			{
				ScriptRunHistory currentScriptRun = null;
				if (currentScriptRunStack.Count > 0)
				{
					currentScriptRun = currentScriptRunStack.Peek();
				}
				return currentScriptRun;
			}
		}

		public String PlaybackSessionName
		{
			get
			{
				return this.playbackSessionName;
			}
			set
			{
				// Empty and null names are both stored as null.
				if (String.IsNullOrEmpty(value))
				{
					this.playbackSessionName = null;
				}
				else
				{
					this.playbackSessionName = value;
				}
			}
		}

		private void SendPlaybackSessionNameChangedEvent()
		{
			PlaybackEventFunction eventSender = (PlaybackHistoryEntry[] associatedEntries) =>
			{
				PlaybackSessionNameChangedEvent eventToSend = null;

				long? sessionDatabaseId = associatedEntries[0].DatabaseId;
				if (sessionDatabaseId.HasValue)
				{
					// Sends the name current at invocation time, so after several quick renames
					// each event carries the latest name.
					eventToSend = new PlaybackSessionNameChangedEvent(sessionDatabaseId.Value, this.playbackSessionName);
				}

				return eventToSend;
			};

			PlaybackEventCreator eventCreator = new PlaybackEventCreator(eventSender, playbackEventDescriptionFunction, new PlaybackHistoryEntry[] { this }, false);
			this.eventQueue.Enqueue(eventCreator);
		}

		public override string GetDescription()
		{
			return "PlaybackSessionHistory";
		}


		internal ScriptHistory GetScriptFromName(string scriptName)
		{
			ScriptHistory script = null;
			// Returns null for a script name never started in this session; the lookup ignores
			// case.
			scriptHistoryMap.TryGetValue(scriptName, out script);
			return script;
		}
		#endregion Properties
	}
}
#pragma warning restore 665
