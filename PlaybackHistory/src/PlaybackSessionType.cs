/*
 * Three kinds of playback session: single run, batch and load test.
 */
using System.Data.Common;

namespace PlaybackHistory {
  public enum PlaybackSessionType { RUN, BATCH, LOADTEST };
}
