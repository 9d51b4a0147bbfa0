using System;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// Information about a message that occurs during script line run,
    /// including output messages and exceptions.
    /// </summary>
    [Serializable]
    public class ScriptLineRunMessageDetails
    {
        /// <summary>
        /// The sequence number of the message.
        /// </summary>
        public readonly long SequenceNumber = -1;

        /// <summary>
        /// The text of the message as a string, could be an exception stack trace.
        /// </summary>
        public readonly string Text;

        /// <summary>
        /// The message type as an enum, converted to a string to store in the database.
        /// </summary>
        public readonly MessageType Type;

        /// <summary>
        /// The unique database id for the message.
        /// </summary>
        public readonly long? ScriptLineRunMessageId;

        /// <summary>
        /// Define the data that describes a script line message.
        /// </summary>
        /// <param name="text"> The string text associated with the message, such as output string or exception error message. </param>
        /// <param name="type"> The type of message: output, warning, or error. </param>
        public ScriptLineRunMessageDetails(long sequenceNumber, string text, MessageType type)
            : this(sequenceNumber, text, type, null)
        { }

        /// <summary>
        /// Define the data that describes a script line message.
        /// </summary>
        /// <param name="text"> The string text associated with the message, such as output string or exception error message. </param>
        /// <param name="type"> The type of message: output, warning, or error. </param>
        public ScriptLineRunMessageDetails(long sequenceNumber, string text, MessageType type, long? scriptLineRunMessageId)
        {
            // SequenceNumber stays -1 only if no constructor sets it; both constructors here
            // assign it.
            this.SequenceNumber = sequenceNumber;
            this.Text = text;
            this.Type = type;
            // The id is null when the message has not been stored in the database.
            this.ScriptLineRunMessageId = scriptLineRunMessageId;
        }
    }
}
