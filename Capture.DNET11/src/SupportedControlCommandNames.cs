using System.Runtime.InteropServices;

namespace Capture.DNET11
{
    /// <summary>
    /// Names of control commands shared by the capture modules.
    /// </summary>
    [ComVisible(false)]
    public static class SupportedControlCommandNames
    {
        /// <summary>
        /// A handled command is renamed to this, so it is not performed again.
        /// </summary>
        public const string NoOp = "NoOp";
    }
}
