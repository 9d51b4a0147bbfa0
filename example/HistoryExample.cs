/*
 * Records one playback session with two script runs into a SQLite history database and prints back
 * what was stored. Run opens the database and records through a factory whose collector is that
 * same database. It then waits for the session event queues to drain before querying. Finally it
 * prints summaries, one session's details, date and host counts, and failures. The order matters:
 * the queries run only after WaitForQueues returns, so they read what Record logged.
 */
using System;
using System.IO;
using System.Threading;
using PlaybackHistory;
using PlaybackHistory.PlaybackSessionFilters;

namespace Example
{
    /// <summary>
    /// Records one playback session into a SQLite history database and reads it back:
    /// Example history folder.
    /// </summary>
    public static class HistoryExample
    {
        /// <summary>
        /// The server's container id; a database is upgraded only when opened with the id it
        /// stores.
        /// </summary>
        private static readonly Guid ServerContainerUid = new Guid("6f1c2a7e-3b54-4d1e-9a0c-5e2f8b7d4c11");

        public static int Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Example history <folder>");
                return 1;
            }

            string folder = Path.GetFullPath(args[0]);
            using (PlaybackHistoryDatabase db = Open(folder))
            {
                // An empty server database id is treated as an unusable database. Returning inside
                // the using block still disposes it.
                if (db.ServerDatabaseUid == Guid.Empty)
                {
                    Console.WriteLine("the history database in " + folder + " cannot be used");
                    return 1;
                }
                Console.WriteLine("history database " + db.ServerDatabaseUid + " in " + folder);

                // The database object itself is passed as the collector, so recorded events go
                // straight into it.
                Record(new CollectorFactory(db));
                WaitForQueues();
                Print(db);
            }
            return 0;
        }

        /// <summary>
        /// Opens, or creates, history.db in the folder, with the creation script that ships beside
        /// the PlaybackHistory assembly.
        /// </summary>
        private static PlaybackHistoryDatabase Open(string folder)
        {
            // The scripts folder is found from the PlaybackHistory assembly's location, not the
            // working directory, so the program can run from any folder.
            string scriptsDir = Path.Combine(Path.GetDirectoryName(typeof(PlaybackHistoryDatabase).Assembly.Location), "scripts");
            // DateTimeKind=Utc makes System.Data.SQLite return stored DateTime values as UTC.
            DatabaseConnectionRequirements requirements = new DatabaseConnectionRequirements("System.Data.SQLite",
                "Data Source=" + Path.Combine(folder, "history.db") + ";DateTimeKind=Utc", scriptsDir, new[] { folder });
            // Each message the database reports is written to standard error as its type followed
            // by its text.
            return new PlaybackHistoryDatabase(requirements, (text, type) => Console.Error.WriteLine(type + ": " + text),
                ServerContainerUid, Path.Combine(folder, "DataRemovalSchedule.xml"), 0);
        }

        /// <summary>
        /// Blocks until every session's event queue has stored its events.
        /// </summary>
        private static void WaitForQueues()
        {
            // Both delegates share one event that starts unsignalled. The first blocks on it and
            // the second sets it.
            ManualResetEvent done = new ManualResetEvent(false);
            PlaybackEventQueue.WaitForCompletion(() => done.WaitOne(), () => done.Set());
        }

        private static void Record(IPlaybackHistoryCollectorFactory factory)
        {
            PlaybackSessionHistory session = PlaybackSessionHistory.LogPlaybackSessionStarted(factory, "Nightly run",
                PlaybackSessionType.RUN, Environment.UserName, false, "Shop", "/projects/Shop.qawp",
                Environment.MachineName, false, null, null, null);

            // Records nest as script run, then stack frame, then line runs. Each line run is ended
            // before the next line in the same frame starts.
            session.LogScriptRunStarted("Login", 1);
            ScriptRunHistory login = session.CurrentScriptRun;
            login.PushStackFrame("Login", "Login", null, null, false);
            StackFrameHistory frame = login.CurrentStackFrame;
            frame.LogScriptLineRunStarted("Print \"opening shop\"", 1);
            frame.CurrentScriptLineRun.OutputOccurred("opening shop");
            frame.CurrentScriptLineRun.Ended();
            frame.LogScriptLineRunStarted("EnterUser()", 2);
            ScriptLineRunHistory callingLine = frame.CurrentScriptLineRun;
            login.PushStackFrame("EnterUser", "Login", "Login", 2, true);
            login.CurrentStackFrame.LogScriptLineRunStarted("Type \"guest\"", 10);
            login.CurrentStackFrame.CurrentScriptLineRun.WarningOccurred("field was slow to appear");
            login.CurrentStackFrame.CurrentScriptLineRun.Ended();
            // Frames are popped in reverse order of pushing, first EnterUser and then Login, each
            // after its open line has ended.
            login.PopStackFrame(false);
            callingLine.Ended();
            login.PopStackFrame(false);
            login.Ended(false);

            session.LogScriptRunStarted("Checkout", 1);
            ScriptRunHistory checkout = session.CurrentScriptRun;
            checkout.PushStackFrame("Checkout", "Checkout", null, null, false);
            checkout.CurrentStackFrame.LogScriptLineRunStarted("Verify total = 12.50", 4);
            // Checkout logs an error and passes true to PopStackFrame and Ended, where Login
            // passed false.
            checkout.CurrentStackFrame.CurrentScriptLineRun.ErrorOccurred("total was 13.50");
            checkout.CurrentStackFrame.CurrentScriptLineRun.Ended();
            checkout.PopStackFrame(true);
            checkout.Ended(true);

            // The session is ended only after both of its script runs have ended.
            session.Ended();
        }

        private static void Print(PlaybackHistoryDatabase db)
        {
            // The one empty filter collection is passed to every summary query.
            SessionFilterCollection all = new SessionFilterCollection();
            Console.WriteLine("sessions:");
            PlaybackSessionSummary[] sessions = db.GetPlaybackSessionSummaries(all);
            foreach (PlaybackSessionSummary summary in sessions)
            {
                Console.WriteLine("  #{0} {1} on {2}, {3:u} to {4:u}: {5}", summary.DatabaseId, summary.SessionName,
                    summary.HostName, summary.StartTime, summary.EndTime, summary.RunState);
            }

            // The first summary's id selects the session whose details and failures are printed.
            long sessionId = sessions[0].DatabaseId;
            PlaybackSessionUpdate details = db.GetPlaybackSessionDetails(sessionId, 0, long.MaxValue);
            Console.WriteLine("details of #{0}: {1}", sessionId, details.SessionRunState);
            foreach (ScriptRunDetails scriptRun in details.ContextSwitches)
            {
                Console.WriteLine("  script {0} run {1}", scriptRun.Name, scriptRun.ScriptRunNumber);
                foreach (StackFrameDetails frame in scriptRun.StackFrames)
                {
                    Console.WriteLine("    frame {0}", frame.Name);
                    foreach (ScriptLineRunDetails line in frame.ScriptLineRuns)
                    {
                        Console.WriteLine("      line {0}: {1} [{2}]", line.LineNumber, line.Text, line.RunState);
                        foreach (ScriptLineRunMessageDetails message in line.Messages)
                        {
                            Console.WriteLine("        {0}: {1}", message.Type, message.Text);
                        }
                    }
                }
            }

            Console.WriteLine("dates:");
            foreach (DateSummary date in db.GetDateSummaries(all))
            {
                Console.WriteLine("  {0:yyyy-MM-dd}: {1} succeeded, {2} failed, {3} canceled, {4} inactive, {5} active",
                    date.Date, date.SuccessCount, date.FailureCount, date.CancelCount, date.InactiveCount, date.ActiveCount);
            }

            Console.WriteLine("hosts:");
            foreach (HostMachineSummary host in db.GetHostMachineSummaries(all))
            {
                Console.WriteLine("  {0}: {1} succeeded, {2} failed, running {3}", host.Name, host.SuccessCount, host.FailureCount, host.Active);
            }

            Console.WriteLine("failures of #{0}:", sessionId);
            foreach (ScriptFailureDetails failure in db.GetScriptFailuresForPlaybackSession(sessionId))
            {
                // Only the first message of each failed line is printed, or an empty string when
                // the line has none.
                Console.WriteLine("  {0} line {1}: {2}", failure.ScriptName, failure.FailedLine.LineNumber,
                    failure.FailedLine.Messages.Length > 0 ? failure.FailedLine.Messages[0].Text : "");
            }
        }

        /// <summary>
        /// Hands the sessions' event queues the database this program opened.
        /// </summary>
        private class CollectorFactory : IPlaybackHistoryCollectorFactory
        {
            /// <summary>
            /// The factory returns this same instance on every call, so all event queues write to
            /// the one database.
            /// </summary>
            private readonly IPlaybackHistoryCollector collector;

            public CollectorFactory(IPlaybackHistoryCollector collector)
            {
                this.collector = collector;
            }

            public IPlaybackHistoryCollector CreatePlaybackHistoryCollector()
            {
                return collector;
            }
        }
    }
}
