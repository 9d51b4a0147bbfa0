/*
 * Describes a context switch during playback. The abstract base carries a name and a sequence
 * number. The V2 form adds a switch number, a script run number and the line runs gathered under
 * that switch.
 */
using System;
using System.Collections.Generic;

namespace PlaybackHistory
{
    [Serializable]
    public abstract class ContextSwitchDetails
    {
        public readonly string Name;
        public readonly long SequenceNumber;

        public ContextSwitchDetails(long sequenceNumber, string name)
        {
            Name = name;
            SequenceNumber = sequenceNumber;
        }
    }
    
    [Serializable]
    public class ContextSwitchDetailsV2 : ContextSwitchDetails, IScriptLineRunDetailsContainer
    {
        public readonly int ContextSwitchNumber;
        public readonly int ScriptRunNumber;

        /// <summary>
        /// Line runs are kept in the order AddScriptLineRun receives them; nothing here sorts them.
        /// </summary>
        private List<ScriptLineRunDetails> lineRuns = new List<ScriptLineRunDetails>();

        public ContextSwitchDetailsV2(long sequenceNumber, int contextSwitchNumber, string name, int scriptRunNumber) : 
            base(sequenceNumber, name)
        {
            ContextSwitchNumber = contextSwitchNumber;
            ScriptRunNumber = scriptRunNumber;
        }

        public void AddScriptLineRun(ScriptLineRunDetails lineRun)
        {
            lineRuns.Add(lineRun);
        }

        /// <summary>
        /// Returns the live list, not a copy, so adding a line run while a caller is enumerating
        /// throws.
        /// </summary>
        public IEnumerable<ScriptLineRunDetails> ScriptLineRuns { get { return lineRuns; } }
    }
}
