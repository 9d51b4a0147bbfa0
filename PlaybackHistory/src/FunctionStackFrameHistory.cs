using System.Data.Common;

namespace PlaybackHistory
{
    /// <summary>
    /// History of callstack frame durations (adding the given script line run into the callstack), StartedAt() to EndedAt()
    /// </summary>
    public class FunctionStackFrameHistory : StackFrameHistory
    {
        /// <summary>
        /// Record: Given a function stack in a given history record (execution) of a script run, when/how long did a given stack frame exist
        /// </summary>
        public FunctionStackFrameHistory(ScriptRunHistory parentScriptRun, string stackFrameName, 
			ScriptHistory declaringScript, ScriptLineRunHistory callingScriptLineRun)
            : base( parentScriptRun, stackFrameName, declaringScript, callingScriptLineRun )
		{
		}

        /// <summary>
        /// Called when the StackFrame has ended
        /// </summary>
        public override void Ended(bool hadUnhandledErrors)
        {
            // Only failure is propagated; a frame ending cleanly leaves the calling line's run
            // state as it was.
            if (hadUnhandledErrors)
            {
                // update current running script run's script line run to failed
                CallingScriptLineRun.FinalRunState = RunState.FAILED;
            }
        }
    }
}
