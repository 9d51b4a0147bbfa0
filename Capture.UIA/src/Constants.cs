namespace Capture.UIA
{
    /// <summary>
    /// Result code of a successful capture method.
    /// </summary>
    internal static class Constants
    {
        public const int SUCCESS = 0;
    }
}
