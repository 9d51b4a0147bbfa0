/*
 * Records one output, warning or error message of a script line run and queues the events that
 * persist it. SendMessageOccurredEvent queues a creator whose delegate later builds the insert
 * event from the database ids of the session (TopParent) and the line run (Parent).
 * HandleParserErrorHandledPropertyChanged reclassifies error messages and queues an update event
 * that also needs this message's own database id.
 */
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// Details about a script line output, warning, or error message.
    /// </summary>
    public class ScriptLineRunMessage : PlaybackHistoryEntry
    {
        /// <summary>
        /// The text of the message (output, warning, or error),
        /// from Playback for warnings and errors, or the user script.
        /// </summary>
        public readonly string MessageText = "<message text>";

        /// <summary>
        /// The message type: error, warning, or output.
        /// </summary>
        public MessageType MessageType { get; private set; }

        internal ScriptLineRunMessage(ScriptLineRunHistory parentLineRun, string messageText, MessageType messageType)
            : base(parentLineRun)
        {
            // Null or empty text keeps the placeholder default instead of storing nothing.
            if (!string.IsNullOrEmpty(messageText))
            {
                this.MessageText = messageText;
            }
            this.MessageType = messageType;
        }

        internal void SendMessageOccurredEvent()
        {
            Occurred();
        }

        private void Occurred()
        {

            // Runs later, with associatedEntries in the array's order: index 0 is the session and
            // index 1 is the parent line run.
            PlaybackEventFunction finalEventDelegate = delegate(PlaybackHistoryEntry[] associatedEntries)
            {
                long playbackSessionId = associatedEntries[0].DatabaseId.Value;
                long scriptLineRunId = associatedEntries[1].DatabaseId.Value;
                // MessageType is read when the delegate runs, not when it is queued, so a type
                // change made before then is stored with the insert.
                return new ScriptLineRunMessageOccurredEvent(playbackSessionId, scriptLineRunId, this.MessageType, MessageText);
            };
            PlaybackEventCreator initialEvent = new IdProvidingPlaybackEventCreator(this, finalEventDelegate, this.playbackEventDescriptionFunction, new PlaybackHistoryEntry[] { TopParent, Parent }, true);

            eventQueue.Enqueue(initialEvent);
        }

        public void HandleParserErrorHandledPropertyChanged(bool handled)
        {
            // Only error types are switched; warnings and output keep their type and queue
            // nothing. An event is queued even when the type does not change.
            if (this.MessageType != MessageType.WARNING && this.MessageType != MessageType.OUTPUT)
            {
                if(handled)
                    this.MessageType = MessageType.HANDLED_ERROR;
                else
                    this.MessageType = MessageType.UNHANDLED_ERROR;

                PlaybackEventCreator messageTypeChangedEvent = new PlaybackEventCreator(delegate(PlaybackHistoryEntry[] associatedEntries)
                {
                    long playbackSessionId = associatedEntries[0].DatabaseId.Value;
                    long scriptLineRunId = associatedEntries[1].DatabaseId.Value;
                    // Index 2 is this message; .Value throws InvalidOperationException if it has
                    // no database id yet.
                    long scriptLineRunMessageId = associatedEntries[2].DatabaseId.Value;
                    return new ScriptLineRunMessageTypeChangedEvent(playbackSessionId, scriptLineRunId, scriptLineRunMessageId, this.MessageType);
                }, this.playbackEventDescriptionFunction, new PlaybackHistoryEntry[] { TopParent, Parent, this }, false);
                eventQueue.Enqueue(messageTypeChangedEvent);
            }
        }

        /// <summary>
        /// Get a description of the history at this level
        /// </summary>
        public override string GetDescription()
        {
            return string.Format("ScriptLineRunMessage MessageType:{0} MessageText:{1} Parent Description {2}", this.MessageType, MessageText, Parent?.GetDescription());
        }
    }
}
