using System.Reflection;

namespace Capture.DNET11
{
    /// <summary>
    /// Tells whether a capture module handles a target application that has loaded the given
    /// assembly.
    /// </summary>
    public delegate bool HandlesTargetAssemblyDelegate(Assembly assembly);
}
