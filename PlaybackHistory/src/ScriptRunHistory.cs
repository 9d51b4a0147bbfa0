using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// Details of a script invocation.
    /// </summary>
    [Serializable]
    public class ScriptRunHistory : TimedPlaybackHistoryEntry
    {
        /// <summary>
        /// The script run info of the script that called this one
        /// </summary>
        public readonly ScriptRunHistory CallingScript;

        /// <summary>
        /// The script that ran.
        /// </summary>
        public readonly ScriptHistory Script;

        /// <summary>
        /// The number of the currently running script recognition iteration.
        /// </summary>
        public readonly int RunNumber;

        /// <summary>
        /// The number of the currently running datasheet iteration.
        /// </summary>
        public readonly int DatasheetIteration;

        /// <summary>
        /// A counter rather than a flag, so nested search functions are tracked; it stays above
        /// zero until each Start has its End.
        /// </summary>
        int repositorySearchFunctionStackCount = 0;
        /// <summary>
        /// The top of this stack is CurrentStackFrame; an empty stack gives null.
        /// </summary>
        Stack<StackFrameHistory> stackFrames = new Stack<StackFrameHistory>();

        internal ScriptRunHistory(PlaybackSessionHistory parentPlaybackSession, ScriptHistory script, int datasheetIteration, int runNumber, ScriptRunHistory callingScript)
            : base(parentPlaybackSession)
        {
            this.Script = script;
            this.DatasheetIteration = datasheetIteration;
            this.RunNumber = runNumber;
            this.CallingScript = callingScript;
        }

        /// <summary>
        /// Queue the Started event for the script run.
        /// </summary>
        protected override void SendStartedEvent()
        {
            PlaybackEventFunction finalEventDelegate = delegate(PlaybackHistoryEntry[] associatedEntries)
            {
                ScriptRunStartedEvent scriptRunStartedEvent = null;

                // If the session or script has no database id yet, null is returned instead of an
                // event.
                long? playbackSessionId = associatedEntries[0].DatabaseId;
                if (playbackSessionId.HasValue)
                {
                    long? scriptId = associatedEntries[1].DatabaseId;
                    if (scriptId.HasValue)
                    {
                        scriptRunStartedEvent = new ScriptRunStartedEvent(playbackSessionId.Value, scriptId.Value, this.StartTime, this.DatasheetIteration, this.RunNumber);
                    }
                }
                return scriptRunStartedEvent;
            };

            // Entry 0 is the playback session and entry 1 is the script, whose id comes from
            // ScriptUsedEvent.
            PlaybackEventCreator initialEvent = new IdProvidingPlaybackEventCreator(this, finalEventDelegate, this.playbackEventDescriptionFunction, new PlaybackHistoryEntry[] { Parent, Script }, true);
            eventQueue.Enqueue(initialEvent);
        }

        protected override void SendEndedEvent()
        {
            PlaybackEventCreator endEvent = new PlaybackEventCreator(delegate(PlaybackHistoryEntry[] associatedEntries)
                {
                    ScriptRunEndedEvent scriptRunEndedEvent = null;
                    // Without a database id for this run, no end event is built.
                    long? scriptRunId = associatedEntries[0].DatabaseId;
                    if (scriptRunId.HasValue)
                    {
                        scriptRunEndedEvent = new ScriptRunEndedEvent(scriptRunId.Value, EndTime, this.RunState);
                    }
                    return scriptRunEndedEvent;
                }, this.playbackEventDescriptionFunction, new PlaybackHistoryEntry[] { this }, false);
            eventQueue.Enqueue(endEvent);
        }

        /// <summary>
        /// Hook up to ScriptRunner's Ended delegate
        /// </summary>
        /// <param name="hadUnhandledErrors"></param>
        public void Ended(bool hadUnhandledErrors)
        {
            // Unhandled errors force a failed state before Ended queues the end event.
            if (hadUnhandledErrors)
            {
                FinalRunState = RunState.FAILED;
            }
            Ended();
        }

        public void StartRepositorySearchFunction()
        {
            repositorySearchFunctionStackCount++;
        }

        public void EndRepositorySearchFunction()
        {
            repositorySearchFunctionStackCount--;
        }

        /// <summary>
        /// This gets called whenever we PUSH the stack.  That includes executing invoked scripts and functions.
        /// </summary>
        /// <param name="stackFrameName">Usually the name of the attribute that called the function, or if top level stack frame, the name of the script</param>
        /// <param name="declaringScriptName">Even for a function, the name of script that contains it, so we can count lines</param>
        /// <param name="callingScriptName">The name of the attribute that called our function or script (even if we are already on the stack)</param>
        /// <param name="callingLineNumber">We know what line we are calling from, since it is executing</param>
        /// <param name="isFunction">Whether this stack frame is a function</param>
        public void PushStackFrame(string stackFrameName, string declaringScriptName, string callingScriptName, int? callingLineNumber, bool isFunction)
        {
            ScriptLineRunHistory callingScriptLineRun = null;

            // A calling line is looked up only when both the calling script name and the line
            // number are given.
            if (!string.IsNullOrEmpty(callingScriptName) && callingLineNumber.HasValue)
            {
                //Agg of multiple attribute accessors may enter here when CurrentStackFrame remains from last access                    
                if (CurrentStackFrame != null && CurrentStackFrame.CurrentScriptLineRun != null)
                {
                    // The current frame of this run is checked first; CallingScript is tried only
                    // when this run has no current line.
                    if (DoesCallingScriptNameAndLineNumberMatch(callingScriptName, callingLineNumber.Value, this))
                    {
                        //Calling and called script and lines are on the current stack
                        callingScriptLineRun = CurrentStackFrame.CurrentScriptLineRun;
                    }
                }
                else if (CallingScript != null && CallingScript.CurrentStackFrame != null && CallingScript.CurrentStackFrame.CurrentScriptLineRun != null &&
                         DoesCallingScriptNameAndLineNumberMatch(callingScriptName, callingLineNumber.Value, CallingScript))
                {
                    //Calling script and called script are on different callstacks
                    callingScriptLineRun = CallingScript.CurrentStackFrame.CurrentScriptLineRun;
                }
            }

            var playbackSessionHistory = Parent as PlaybackSessionHistory;
            ScriptHistory declaringScript = null;
            // Without a session parent or a declaring script name, declaringScript stays null.
            if (!string.IsNullOrEmpty(declaringScriptName) && playbackSessionHistory != null)
            {
                declaringScript = playbackSessionHistory.GetScriptFromName(declaringScriptName);
            }

            StackFrameHistory stackFrame;
            if (isFunction)
            {
                stackFrame = new FunctionStackFrameHistory(this, stackFrameName, declaringScript, callingScriptLineRun);
            }
            else
            {
                stackFrame = new StackFrameHistory(this, stackFrameName, declaringScript, callingScriptLineRun);
            }
            // The new frame becomes CurrentStackFrame for the lines that follow.
            stackFrames.Push(stackFrame);
        }

        private static bool DoesCallingScriptNameAndLineNumberMatch(string callingScriptName, int callingLineNumber, ScriptRunHistory potentialMatch)
        {
            bool match = false;

            // Names are compared without regard to case.
            if (potentialMatch.CurrentStackFrame.DeclaringScript.ScriptName.Equals(callingScriptName, StringComparison.OrdinalIgnoreCase))
            {
                //matched script name
                if (potentialMatch.CurrentStackFrame.CurrentScriptLineRun.LineNumber == callingLineNumber)
                {
                    //matched calling line
                    match = true;
                }
                else if (callingLineNumber > potentialMatch.CurrentStackFrame.CurrentScriptLineRun.LineNumber &&
                         potentialMatch.CurrentStackFrame.CurrentScriptLineRun.LineText.Contains(Environment.NewLine))
                {
                    //matched a script line that included multiple new lines where the calling (found) lineNumber
                    //which is past the last line that has newlines is still considered a match for that line

                    match = true;
                }
            }

            return match;
        }

        /// <summary>
        /// This gets called /after/ we POP the stack
        /// </summary>
        public void PopStackFrame(bool hadUnhandledErrors)
        {
            // An empty stack throws here, so every pop needs a matching push.
            StackFrameHistory stackFrame = stackFrames.Pop();

            // The frame is ended here only on unhandled errors.
            if (hadUnhandledErrors)
            {
                stackFrame.Ended(hadUnhandledErrors);
            }
        }

        /// <summary>
        /// The top (most current) entry in the callstack.
        /// </summary>
        public StackFrameHistory CurrentStackFrame
        {
            get
            {
                StackFrameHistory stackFrame = null;

                if(stackFrames.Count > 0)
                {
                    stackFrame = stackFrames.Peek();
                }

                return stackFrame;
            }
        }

        /// <summary>
        /// Child has finished.
        /// </summary>
        protected override void ChildHasFinished()
        {
            //No Ended event.
        }

        /// <summary>
        /// Whether or not the Script is currently in a repository search function
        /// </summary>
        public bool IsInRepositorySearchFunction { get { return repositorySearchFunctionStackCount > 0; } }

        public override string GetDescription()
        {
            return string.Format("ScriptRunHistory Script:{0} EndTime:{1} DatasheetIteration:{2} RunNumber:{3}", this.Script.GetDescription(), this.EndTime, this.DatasheetIteration, this.RunNumber);
        }
    }
}
