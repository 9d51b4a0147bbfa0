using System;

namespace PlaybackHistory
{
    /// <summary>
    /// Periodically marks the sessions that have shown no line activity for a while as INACTIVE.
    /// </summary>
    internal sealed class PlaybackSessionActivityMonitor : IDisposable
    {
        private readonly PlaybackHistoryDatabase db;
        private System.Timers.Timer timer = new System.Timers.Timer(60000);

        public PlaybackSessionActivityMonitor(PlaybackHistoryDatabase db)
        {
            this.db = db;
        }

        public void Start()
        {
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }

        void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The database logs its own errors.
            db.UpdatePlaybackSessionRunStatesBasedOnInactivity();
        }

        public void Dispose()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }
    }
}
