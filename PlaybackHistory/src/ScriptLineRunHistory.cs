using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// Information about the execution of a particular line of script.
    /// </summary>
    [Serializable]
    public class ScriptLineRunHistory : TimedPlaybackHistoryEntry
    {
        /// <summary>
        /// The line number within the script that is being run.
        /// </summary>
        public readonly int LineNumber = -1;

        /// <summary>
        /// The text of the script line being run.
        /// </summary>
        public readonly string LineText = "<line text>";

        /// <summary>
        /// Set once the Started event is queued, so the Ended event can update the existing row
        /// instead of inserting an Occurred row.
        /// </summary>
        bool sentStartEvent = false;
        /// <summary>
        /// Set once the Occurred event is queued; this also blocks any later Started event, so the
        /// line never gets two rows.
        /// </summary>
        bool sentOccurredEvent = false;
        /// <summary>
        /// Messages are held here until the line ends, so their events are queued after the line's
        /// own Started or Occurred event.
        /// </summary>
        Queue<ScriptLineRunMessage> messages = new Queue<ScriptLineRunMessage>();

        internal ScriptLineRunHistory(StackFrameHistory parentStackFrame, string lineText, int lineNumber)
            : base(parentStackFrame)
        {
            // A null or empty text keeps the placeholder, so LineText is never null.
            if (!string.IsNullOrEmpty(lineText))
            {
                this.LineText = lineText;
            }
            this.LineNumber = lineNumber;
        }

        /// <summary>
        /// The Started event is not sent here; it is queued by MakeSureStartedEventIsSent.
        /// </summary>
        protected override void SendStartedEvent()
        {
        }

        /// <summary>
        /// Queue the Started event if neither it nor the Occurred event has been queued yet.
        /// Needed while Looping, as we want to force it to be Started, but may not have it queued yet.
        /// </summary>
        internal void MakeSureStartedEventIsSent()
        {
            // Neither a Started nor an Occurred event may be queued twice, and a Started event
            // must not follow an Occurred event for the same line.
            if (!this.sentStartEvent && !this.sentOccurredEvent)
            {
                this.sentStartEvent = true;

                PlaybackEventFunction finalEventDelegate = delegate(PlaybackHistoryEntry[] associatedEntries)
                {
                    // Entry 0 is TopParent and entry 1 is Parent; both must already have database
                    // ids when the delegate runs, or Value throws.
                    long playbackSessionId = associatedEntries[0].DatabaseId.Value;
                    long stackFrameId = associatedEntries[1].DatabaseId.Value;
                    return new ScriptLineRunStartedEvent(playbackSessionId, stackFrameId, StartTime, LineNumber, LineText);
                };
                // The creator is given this entry, so the database id of the new row can be
                // assigned back to it for later Ended and message events.
                PlaybackEventCreator initialEvent = new IdProvidingPlaybackEventCreator(this, finalEventDelegate, this.playbackEventDescriptionFunction, new PlaybackHistoryEntry[] { TopParent, Parent }, true);

                eventQueue.Enqueue(initialEvent);
            }
        }

        /// <summary>
        /// Send the Ended event, first checking if Started event was sent,
        /// and if not, send the Occurred event.
        /// </summary>
        protected override void SendEndedEvent()
        {
            PlaybackEventCreator endedEvent;

            // If Started was queued, the row already exists and only needs its end time and state
            // updated.
            if (this.sentStartEvent)
            {
                endedEvent = new PlaybackEventCreator(delegate(PlaybackHistoryEntry[] associatedEntries)
                {
                    long playbackSessionId = associatedEntries[0].DatabaseId.Value;
                    long scriptLineRunId = associatedEntries[1].DatabaseId.Value;
                    // Entry 1 is this line run, whose id comes from the Started event's storage
                    // result.
                    return new ScriptLineRunEndedEvent(playbackSessionId, scriptLineRunId, EndTime, RunState);
                }, this.playbackEventDescriptionFunction, new PlaybackHistoryEntry[] { TopParent, this }, false);
                eventQueue.Enqueue(endedEvent);
            }
            else
            {
                // With no Started event, one Occurred event inserts the whole row, with start
                // time, end time and final state.
                this.sentOccurredEvent = true;

                PlaybackEventFunction finalEventDelegate = delegate(PlaybackHistoryEntry[] associatedEntries)
                {
                    long playbackSessionId = associatedEntries[0].DatabaseId.Value;
                    long stackFrameId = associatedEntries[1].DatabaseId.Value;
                    return new ScriptLineRunOccurredEvent(playbackSessionId, stackFrameId, RunState, StartTime, EndTime, LineNumber, LineText);
                };
                PlaybackEventCreator initialEvent = new IdProvidingPlaybackEventCreator(this, finalEventDelegate, this.playbackEventDescriptionFunction, new PlaybackHistoryEntry[] { TopParent, Parent }, true);
                eventQueue.Enqueue(initialEvent);
            }

            // The messages are flushed after the line's event is queued, so every message event
            // can find the line's database id through its Parent.
            while (messages.Count > 0)
            {
                messages.Dequeue().SendMessageOccurredEvent();
            }
        }

        /// <summary>
        /// Child gets to add events abouthimself to queue BEFORE we add our finished event, due to FIFO.
        /// No callbacks.
        /// </summary>
        protected override void ChildHasFinished()
        {
        }

        /// <summary>
        /// Called by owning script line runner to report script output text.
        /// </summary>
        public void OutputOccurred(string outputText)
        {
            MessageType type = MessageType.OUTPUT;
            messages.Enqueue(new ScriptLineRunMessage(this, outputText, type));
        }

        /// <summary>
        /// Called by owning script line runner to report script warning text.
        /// </summary>
        public void WarningOccurred(string warningMessage)
        {
        	MessageType type = MessageType.WARNING;
            messages.Enqueue(new ScriptLineRunMessage(this, warningMessage, type));
        }

        /// <summary>
        /// Called by owning script line runner to report script error text.
        /// </summary>
        public ScriptLineRunMessage ErrorOccurred(string errorMessage)
        {
            MessageType type = MessageType.UNHANDLED_ERROR;
            var message = new ScriptLineRunMessage(this, errorMessage, type);
            messages.Enqueue(message);
            // Any unhandled error marks the line as failed, even when it later ends normally.
            FinalRunState = RunState.FAILED;
            return message;
        }

        /// <summary>
        /// Marks the line as failed without queuing a message.
        /// </summary>
        public void SuppressedErrorOccured()
        {
            FinalRunState = RunState.FAILED;
        }

        /// <summary>
        /// Get a description of the history at this level
        /// </summary>
        public override string GetDescription()
        {
            // Parent is cast to StackFrameHistory; a null parent gives an empty name instead of an
            // exception.
            return string.Format("ScriptLineRunHistory LineNumber:{0} LineText:{1} StartTime:{2} ParentName: {3}", this.LineNumber, this.LineText, this.StartTime, ((StackFrameHistory)this.Parent)?.StackFrameName);
        }

    }
}
