using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// Information about the execution of a script. The execution information for the calling script is accessible through this class.
    /// </summary>
    [Serializable]
    public class ScriptRunDetails : ContextSwitchDetails
    {
        /// <summary>
        /// The unique database id for the script that ran.
        /// </summary>
        public readonly long ScriptId;
        /// <summary>
        /// The number of the currently running datasheet iteration.
        /// </summary>
        public readonly int ScriptRunNumber;

        /// <summary>
        /// Frames are kept in the order they are added.
        /// </summary>
        List<StackFrameDetails> stackFrames = new List<StackFrameDetails>();

        /// <summary>
        /// Set data members for a script's history details.
        /// </summary>
        public ScriptRunDetails(long scriptId, long sequenceNumber, string scriptName, int scriptRunNumber)
            : base(sequenceNumber, scriptName)
        {
            ScriptId = scriptId;
            ScriptRunNumber = scriptRunNumber;
        }

        /// <summary>
        /// Add additional call depth to the script run info.
        /// </summary>
        public void AddStackFrame(StackFrameDetails stackFrame)
        {
            stackFrames.Add(stackFrame);
        }

        /// <summary>
        /// Returns all the stack frames that the script has an an invocation of.
        /// </summary>
        public IEnumerable<StackFrameDetails> StackFrames { get { return stackFrames; } }
    }
}
