/*
 * Four message categories: warning, unhandled error, handled error and output.
 */
namespace PlaybackHistory
{
    public enum MessageType { WARNING, UNHANDLED_ERROR, HANDLED_ERROR, OUTPUT }
}
