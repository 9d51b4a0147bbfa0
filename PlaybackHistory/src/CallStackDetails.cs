using System;

namespace PlaybackHistory
{
    /// <summary>
    /// Provides details about a stack frame's position within this script in the current [callstack].
    /// </summary>
    [Serializable]
    public class CallStackDetails
    {
        /// <summary>
        /// Constructor for panel row selection initialization (empty StackFrame list)
        /// </summary>
        public CallStackDetails()
        {

        }
    }
}
