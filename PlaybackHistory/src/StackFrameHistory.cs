/*
 * Records a stack frame while playback runs. The constructor queues an event creator that builds a
 * StackFrameCreatedEvent from the database ids of the parent script run, the declaring script and
 * the calling line run. LogScriptLineRunStarted opens a new line run under this frame and makes it
 * the current one.
 */
using System;
using System.Linq;

namespace PlaybackHistory
{
    /// <summary>
    /// Represents a stack frame during playback, while capturing history.
    /// </summary>
    [Serializable]
    public class StackFrameHistory : PlaybackHistoryEntry
    {
        public ScriptLineRunHistory CurrentScriptLineRun { get; private set; }
        public readonly ScriptHistory DeclaringScript;
        public readonly ScriptLineRunHistory CallingScriptLineRun;
        public readonly string StackFrameName;

        /// <summary>
        /// Creates a StackFrameHistory entry.
        /// </summary>
        /// <param name="parentScriptRun">The ScriptRunHistory entry that will be the parent for this stack frame entry.</param>
        /// <param name="stackFrameName">The name of the stack frame.</param>
        /// <param name="declaringScript">The script responsible for defining the stack frame.</param>
        /// <param name="callingScriptLineRun">The script line run from which this stack frame was called.</param>
        public StackFrameHistory(ScriptRunHistory parentScriptRun, string stackFrameName, ScriptHistory declaringScript, ScriptLineRunHistory callingScriptLineRun)
            : base(parentScriptRun)
        {
            this.StackFrameName = stackFrameName;
            this.DeclaringScript = declaringScript;
            this.CallingScriptLineRun = callingScriptLineRun;

            if (CallingScriptLineRun != null)
            {
                // Makes sure the calling line run's own started event is sent before this frame's
                // creation is queued; the frame row refers to that line run by id.
                CallingScriptLineRun.MakeSureStartedEventIsSent();
            }

            PlaybackEventFunction eventCreationFunction = (PlaybackHistoryEntry[] associatedEntries) =>
            {
                StackFrameCreatedEvent evt = null;

                // The indexes follow the array passed to the creator below: 0 is the parent script
                // run, 1 the declaring script, 2 the calling line run.
                long? scriptRunId = associatedEntries[0].DatabaseId;

                // Without a parent database id, no event is built and null is returned.
                if (scriptRunId != null)
                {
                    long? declaringScriptId = null;
                    // The declaring script and calling line run may be null; their ids then stay
                    // null and are stored as NULL.
                    if (associatedEntries[1] != null)
                    {
                        declaringScriptId = associatedEntries[1].DatabaseId;
                    }
                    long? callingScriptLineRunId = null;
                    if (associatedEntries[2] != null)
                    {
                        callingScriptLineRunId = associatedEntries[2].DatabaseId;
                    }

                    evt = new StackFrameCreatedEvent((long)scriptRunId, declaringScriptId, callingScriptLineRunId, StackFrameName);
                }

                return evt;
            };

            // The order of this entry array is what the lambda above relies on when it indexes
            // associatedEntries.
            IdProvidingPlaybackEventCreator eventCreator = new IdProvidingPlaybackEventCreator(this, eventCreationFunction, playbackEventDescriptionFunction, new PlaybackHistoryEntry[] { Parent, DeclaringScript, CallingScriptLineRun }, true);
            eventQueue.Enqueue(eventCreator);
        }

        public override string GetDescription()
        {
            return String.Format("StackFrameHistory StackFrameName:{0}", StackFrameName);
        }

        /// <summary>
        /// Empty here; hadUnhandledErrors has no effect unless a subclass overrides this method.
        /// </summary>
        public virtual void Ended(bool hadUnhandledErrors)
        {

        }

        public void LogScriptLineRunStarted(string lineText, int lineNumber)
        {
            ScriptLineRunHistory scriptLineRun = new ScriptLineRunHistory(this, lineText, lineNumber);
            scriptLineRun.Started();

            // Replaces the current line run; the previous one is not ended by this method.
            this.CurrentScriptLineRun = scriptLineRun;
        }
    }
}
