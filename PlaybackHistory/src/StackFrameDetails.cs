/*
 * Read-side record of one stack frame run. It keeps the frame's ids and upper sequence limit,
 * passes its sequence number and name to the base class, and collects the script line runs inside
 * the frame in the order they are added.
 */
using System;
using System.Collections.Generic;

namespace PlaybackHistory
{
    /// <summary>
    /// Represents a run of a stack frame.
    /// </summary>
    [Serializable]
    public class StackFrameDetails : ContextSwitchDetails, IScriptLineRunDetailsContainer
    {
        public readonly long Id;
        public readonly long ScriptRunId;
        public readonly long? DeclaringScriptId;
        public readonly long? CallingScriptLineRunId;
        /// <summary>
        /// Taken from maximumPossibleSequenceNumber; nothing here checks it against the line runs
        /// that get added.
        /// </summary>
        public readonly long MaxSequenceNumber;

        private List<ScriptLineRunDetails> lineRuns = new List<ScriptLineRunDetails>();

        public StackFrameDetails(long stackFrameId, string name, long sequenceNumber, long scriptRunId, long? declaringScriptId, long? callingScriptLineRunId, long maximumPossibleSequenceNumber)
            : base(sequenceNumber, name)
        {
            this.Id = stackFrameId;
            this.ScriptRunId = scriptRunId;
            this.DeclaringScriptId = declaringScriptId;
            this.CallingScriptLineRunId = callingScriptLineRunId;
            this.MaxSequenceNumber = maximumPossibleSequenceNumber;
        }

        public void AddScriptLineRun(ScriptLineRunDetails lineRun)
        {
            lineRuns.Add(lineRun);
        }

        #region IScriptLineRunDetailsContainer Members

        public IEnumerable<ScriptLineRunDetails> ScriptLineRuns
        {
            // Returns the live list rather than a copy, so later AddScriptLineRun calls show up
            // through it, and adding while it is being enumerated throws.
            get { return lineRuns; }
        }

        #endregion
    }
}
