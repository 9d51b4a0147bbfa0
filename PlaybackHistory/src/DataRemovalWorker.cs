/*
 * Deletes queued playback sessions one at a time on a background thread, starting each deletion
 * from the completion handler of the previous one. The database supplies the next session id. The
 * chain stops when no id remains, a deletion returns false, or the work fails or is cancelled.
 */
using System.ComponentModel;

namespace PlaybackHistory
{
    public class DataRemovalWorker : System.IDisposable
    {
        private readonly PlaybackHistoryDatabase db;
        private BackgroundWorker worker = new BackgroundWorker();

        public DataRemovalWorker(PlaybackHistoryDatabase db)
        {
            this.db = db;
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
        }

        public void DeleteSessionsAsync()
        {
            // A call made while a chain is running is ignored, since that chain asks the database
            // for the next id after each deletion.
            if (!worker.IsBusy)
            {
                DeleteNextSession();                
            }
        }

        private void DeleteNextSession()
        {
            System.Nullable<long> id = db.GetNextPlaybackSessionToDelete();

            if (id.HasValue)
            {
                // The id is boxed as the worker argument and cast back to long in worker_DoWork.
                worker.RunWorkerAsync(id.Value);
            }
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var id = (long)e.Argument;
            e.Result = db.DeletePlaybackSession(id);            
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Result is read only after Error and Cancelled are checked, because reading it in
            // those cases throws.
            if ((e.Error == null) && (!e.Cancelled) && (bool) e.Result)
            {
                DeleteNextSession();
            }
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (!IsDisposed)
            {
                // The flag is set first, so repeated Dispose calls do nothing.
                IsDisposed = true;
                if (isDisposing)
                {
                    worker.Dispose();
                }
            }
        }

        public void Dispose()
        {            
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public bool IsDisposed { get; set; }
    }
}
