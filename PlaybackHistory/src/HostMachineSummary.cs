/*
 * Holds a host's name and active flag alongside its run counts; the base counter receives the four
 * counts plus 1 if active, otherwise 0.
 */
using System;

namespace PlaybackHistory
{
    [Serializable]
    public class HostMachineSummary : RunStateCounter
    {
        public readonly String Name;
        public readonly bool Active;

        public HostMachineSummary(string hostName, int successes, int failures,
            int cancelations, int inactives, bool active)
            : base(successes, failures, cancelations, inactives, active ? 1 : 0)
        {
            this.Name = hostName;
            this.Active = active;
        }
    }
}
