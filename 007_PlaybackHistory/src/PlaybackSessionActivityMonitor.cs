using System;
using System.Threading;

namespace PlaybackHistory
{
    /// <summary>
    /// Periodically marks the sessions that have shown no line activity for a while as INACTIVE.
    /// </summary>
    internal sealed class PlaybackSessionActivityMonitor : IDisposable
    {
        private const int CHECK_INTERVAL_MS = 60000;

        private readonly PlaybackHistoryDatabase db;
        private readonly object timerLock = new object();
        private Timer timer;

        public PlaybackSessionActivityMonitor(PlaybackHistoryDatabase db)
        {
            this.db = db;
        }

        public void Start()
        {
            lock (timerLock)
            {
                if (timer == null && !IsDisposed)
                {
                    timer = new Timer(timer_Elapsed, null, CHECK_INTERVAL_MS, CHECK_INTERVAL_MS);
                }
            }
        }

        private void timer_Elapsed(object state)
        {
            // The database logs and swallows its own errors; nothing may leave the timer thread.
            try
            {
                db.UpdatePlaybackSessionRunStatesBasedOnInactivity();
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            lock (timerLock)
            {
                IsDisposed = true;

                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        public bool IsDisposed { get; private set; }
    }
}
