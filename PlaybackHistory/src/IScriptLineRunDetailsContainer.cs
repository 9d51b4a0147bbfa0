/*
 * Exposes a read-only sequence of ScriptLineRunDetails records from any implementing type.
 */
using System.Collections.Generic;

namespace PlaybackHistory 
{
    public interface IScriptLineRunDetailsContainer
    {
        IEnumerable<ScriptLineRunDetails> ScriptLineRuns { get; }
    }
}
