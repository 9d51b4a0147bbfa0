/*
 * Exercises the playback history database end to end against SQLite files in temp folders. The
 * History helper opens a database per folder and writes sessions in one of two ways. Record goes
 * through the public collector API and then waits on the static event queue. Store writes events
 * directly and synchronously. Raw SQL on the same file checks what the API does not expose, such
 * as schema version, stored password and row counts. Each test builds its own folder and data,
 * then asserts on summaries, details, filters, removal, schedules, upgrade or inactivity handling.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using PlaybackHistory;
using PlaybackHistory.DataRemovalSchedule;
using PlaybackHistory.DataRemovalSchedule.Options;
using PlaybackHistory.PlaybackSessionFilters;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Opens history databases in fresh folders and records sessions into them, as the host does.
    /// </summary>
    internal static class History
    {
        /// <summary>
        /// Container id that Open passes unless the caller gives one; tests compare
        /// ServerDatabaseUid against it after first opening, reopening and upgrading.
        /// </summary>
        public static readonly Guid ContainerUid = new Guid("0b7f3c52-91d4-4e8a-b6a1-2d5c7e9f0a34");

        /// <summary>
        /// Each call makes a new uniquely named folder under the temp path, so no test sees another
        /// test's database or schedule files; nothing here deletes the folders afterwards.
        /// </summary>
        public static string NewFolder()
        {
            // The N format writes the GUID as 32 hex digits without hyphens.
            string folder = Path.Combine(Path.GetTempPath(), "history-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Opens the database on history.db in the given folder with the System.Data.SQLite
        /// provider. Its scripts directory sits beside the assembly that defines
        /// PlaybackHistoryDatabase. Its schedule file is schedule.xml in the same folder, which
        /// SavesLoadsAndRunsTheRemovalSchedule also writes.
        /// </summary>
        public static PlaybackHistoryDatabase Open(string folder, Guid? containerUid = null)
        {
            string scripts = Path.Combine(Path.GetDirectoryName(typeof(PlaybackHistoryDatabase).Assembly.Location), "scripts");
            return new PlaybackHistoryDatabase(new DatabaseConnectionRequirements("System.Data.SQLite", ConnectionString(folder), scripts, new[] { folder }),
                null, containerUid ?? ContainerUid, Path.Combine(folder, "schedule.xml"), 0);
        }

        public static string ConnectionString(string folder)
        {
            // DateTimeKind=Utc makes System.Data.SQLite read stored DATETIME values as UTC,
            // matching the UtcNow-based times the tests store and compare.
            return "Data Source=" + Path.Combine(folder, "history.db") + ";DateTimeKind=Utc";
        }

        /// <summary>
        /// Runs SQL on the database file directly and returns the first column of the first row.
        /// </summary>
        public static object Sql(string folder, string sql)
        {
            // Opens a separate connection to the same file, so it works while a database object is
            // open and after one is disposed; UpgradesAVersion3Database sends several
            // semicolon-separated statements through it in one command text.
            using (DbConnection connection = DbProviderFactories.GetFactory("System.Data.SQLite").CreateConnection())
            {
                connection.ConnectionString = ConnectionString(folder);
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    // ExecuteScalar yields the first column of the first row, or null when there
                    // are no rows; for schema and update statements callers ignore the result.
                    return command.ExecuteScalar();
                }
            }
        }

        public static long Count(string folder, string table)
        {
            // Convert.ToInt64 accepts whatever boxed numeric type the provider returns for COUNT;
            // used to watch rows leave after removal and to check legacy tables survive the
            // upgrade.
            return Convert.ToInt64(Sql(folder, "SELECT COUNT(1) FROM " + table));
        }

        /// <summary>
        /// Records one session through the public API: a script run with a line, a function frame
        /// and a warning, then a failing script run whose line writes an output and an error; waits
        /// until the queue has stored it all.
        /// </summary>
        public static long Record(PlaybackHistoryDatabase db, string name)
        {
            // The factory returns the database itself as collector, so the session history objects
            // send their events toward this database.
            PlaybackSessionHistory session = PlaybackSessionHistory.LogPlaybackSessionStarted(new Factory(db), name,
                PlaybackSessionType.RUN, "tester", false, "Shop", "/projects/Shop.qawp", "host1", false, null, null, null);
            session.LogScriptRunStarted("Login", 1);
            ScriptRunHistory login = session.CurrentScriptRun;
            login.PushStackFrame("Login", "Login", null, null, false);
            login.CurrentStackFrame.LogScriptLineRunStarted("Print \"hi\"", 1);
            login.CurrentStackFrame.CurrentScriptLineRun.OutputOccurred("hi");
            login.CurrentStackFrame.CurrentScriptLineRun.Ended();
            login.CurrentStackFrame.LogScriptLineRunStarted("EnterUser()", 2);
            ScriptLineRunHistory calling = login.CurrentStackFrame.CurrentScriptLineRun;
            login.PushStackFrame("EnterUser", "Login", "Login", 2, true);
            login.CurrentStackFrame.LogScriptLineRunStarted("Type \"guest\"", 10);
            login.CurrentStackFrame.CurrentScriptLineRun.WarningOccurred("slow");
            login.CurrentStackFrame.CurrentScriptLineRun.Ended();
            // Unwinds in reverse of start order: inner frame, then the calling line, then the
            // outer frame, then the run.
            login.PopStackFrame(false);
            calling.Ended();
            login.PopStackFrame(false);
            login.Ended(false);

            session.LogScriptRunStarted("Checkout", 1);
            ScriptRunHistory checkout = session.CurrentScriptRun;
            checkout.PushStackFrame("Checkout", "Checkout", null, null, false);
            checkout.CurrentStackFrame.LogScriptLineRunStarted("Verify total", 4);
            checkout.CurrentStackFrame.CurrentScriptLineRun.OutputOccurred("checking");
            // The tests expect this line to come back FAILED with its messages as OUTPUT then
            // UNHANDLED_ERROR, and the whole session summary as FAILED even though Login had no
            // error.
            checkout.CurrentStackFrame.CurrentScriptLineRun.ErrorOccurred("total was 13.50");
            checkout.CurrentStackFrame.CurrentScriptLineRun.Ended();
            checkout.PopStackFrame(true);
            checkout.Ended(true);
            session.Ended();

            // Events from the collector reach the database through the queue, so reading before
            // this wait could miss rows.
            WaitForQueues();
            // Finds the new session by name; each test has its own database, but two sessions with
            // the same name would make First return whichever the summaries list first.
            return db.GetPlaybackSessionSummaries(new SessionFilterCollection()).First(s => s.SessionName == name).DatabaseId;
        }

        /// <summary>
        /// Stores a session row directly, as the queue would, and ends it when a final state is given.
        /// </summary>
        public static long Store(PlaybackHistoryDatabase db, string name, string host, DateTime startUtc, RunState? end)
        {
            // Bypasses the collector and queue; the first storage result carries the new session
            // row id.
            long id = Id(db.StorePlaybackEvents(new PlaybackEvent[] { new PlaybackSessionStartedEvent(name, PlaybackSessionType.RUN,
                "tester", false, "Shop", "Shop.qawp", host, startUtc, false, null, null, null) })[0]);
            // A null end leaves the session unended, which the ACTIVE, active-count and inactivity
            // tests depend on.
            if (end.HasValue)
            {
                // The end time derives from startUtc rather than the clock, so a session stored
                // ten days back also ended ten days back.
                db.StorePlaybackEvents(new PlaybackEvent[] { new PlaybackSessionEndedEvent(id, startUtc.AddMinutes(5), end.Value) });
            }
            return id;
        }

        public static void WaitForQueues()
        {
            // The event starts unset, so the first delegate blocks until something calls the
            // second; both are handed to WaitForCompletion so the test thread waits on the queue.
            ManualResetEvent done = new ManualResetEvent(false);
            PlaybackEventQueue.WaitForCompletion(() => done.WaitOne(), () => done.Set());
        }

        public static long Id(StorageResult result)
        {
            // A result that is not an IdStorageResult throws InvalidCastException, and an Id with
            // no value throws InvalidOperationException; either fails the test.
            return ((IdStorageResult)result).Id.Value;
        }

        public static long[] Ids(PlaybackSessionSummary[] sessions)
        {
            // Sorting makes comparisons independent of the order summaries come back in; ids grow
            // with insertion, so expected arrays list sessions in the order they were stored.
            return sessions.Select(s => s.DatabaseId).OrderBy(id => id).ToArray();
        }

        public static void Invoke(object target, string method)
        {
            // Calls a private instance method by reflection so timer work runs now; timer_Elapsed
            // gets two null arguments to fill its two parameters, any other name none, and an
            // unknown name throws NullReferenceException from the null MethodInfo.
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(target, new object[method == "timer_Elapsed" ? 2 : 0]);
        }

        /// <summary>
        /// Returns the same collector on every call, letting session history write into a chosen
        /// database.
        /// </summary>
        public class Factory : IPlaybackHistoryCollectorFactory
        {
            private readonly IPlaybackHistoryCollector collector;

            public Factory(IPlaybackHistoryCollector collector)
            {
                this.collector = collector;
            }

            public IPlaybackHistoryCollector CreatePlaybackHistoryCollector()
            {
                return collector;
            }
        }
    }

    /// <summary>
    /// Tests in one xUnit collection are not run in parallel with each other, which matters because
    /// the event queue wait is static and shared.
    /// </summary>
    [Collection("PlaybackHistory")]
    public class PlaybackHistoryTests
    {
        /// <summary>
        /// Wraps one filter in a fresh collection; tests pass an empty collection where they expect
        /// every session back.
        /// </summary>
        private static SessionFilterCollection Filter(SessionFilter filter)
        {
            SessionFilterCollection collection = new SessionFilterCollection();
            collection.Add(filter);
            return collection;
        }

        [Fact]
        public void CreatesTheDatabaseAndReopensIt()
        {
            string folder = History.NewFolder();
            long id;
            using (PlaybackHistoryDatabase db = History.Open(folder))
            {
                Assert.Equal(History.ContainerUid, db.ServerDatabaseUid);
                id = History.Store(db, "kept", "host1", DateTime.UtcNow, RunState.SUCCEEDED);
            }
            // Read by raw SQL after dispose, so the first open must already have written version
            // 4; the upgrade test expects the same value.
            Assert.Equal("4", History.Sql(folder, "SELECT DB_VERSION FROM QAW_DB_VERSION"));

            using (PlaybackHistoryDatabase db = History.Open(folder))
            {
                Assert.Equal(History.ContainerUid, db.ServerDatabaseUid);
                Assert.Equal(new[] { id }, History.Ids(db.GetPlaybackSessionSummaries(new SessionFilterCollection())));
                // A new id above the old one shows the reopened file continues its id sequence
                // instead of starting over.
                Assert.True(History.Store(db, "next", "host1", DateTime.UtcNow, null) > id);
            }
        }

        [Fact]
        public void RecordsASessionThroughThePublicApiAndReadsItBack()
        {
            using (PlaybackHistoryDatabase db = History.Open(History.NewFolder()))
            {
                // Storing an unrelated script first means Login and Checkout do not get the first
                // script ids, so the ScriptId check below cannot pass by coincidence.
                db.StorePlaybackEvents(new PlaybackEvent[] { new ScriptUsedEvent("Setup") });
                long id = History.Record(db, "nightly");

                PlaybackSessionSummary summary = db.GetPlaybackSessionSummaries(new SessionFilterCollection()).Single();
                Assert.Equal(new object[] { "nightly", "host1", RunState.FAILED }, new object[] { summary.SessionName, summary.HostName, summary.RunState });

                // The sequence range 0 to long.MaxValue asks for the whole session.
                PlaybackSessionUpdate details = db.GetPlaybackSessionDetails(id, 0, long.MaxValue);
                ScriptRunDetails[] runs = details.ContextSwitches.Cast<ScriptRunDetails>().ToArray();
                Assert.Equal(new[] { "Login", "Checkout" }, runs.Select(r => r.Name));
                Assert.Equal(new[] { db.GetScriptId("Login"), db.GetScriptId("Checkout") }, runs.Select(r => (long?)r.ScriptId));
                StackFrameDetails[] frames = runs[0].StackFrames.ToArray();
                Assert.Equal(new[] { "Login", "EnterUser" }, frames.Select(f => f.Name));
                Assert.Equal(frames[0].ScriptLineRuns.ElementAt(1).Id, frames[1].CallingScriptLineRunId);
                Assert.Equal(new[] { 1, 2 }, frames[0].ScriptLineRuns.Select(l => l.LineNumber));
                Assert.Equal(MessageType.OUTPUT, frames[0].ScriptLineRuns.First().Messages.Single().Type);
                Assert.Equal("slow", frames[1].ScriptLineRuns.Single().Messages.Single().Text);
                ScriptLineRunDetails failed = runs[1].StackFrames.Single().ScriptLineRuns.Single();
                Assert.Equal(RunState.FAILED, failed.RunState);
                Assert.Equal(new[] { MessageType.OUTPUT, MessageType.UNHANDLED_ERROR }, failed.Messages.Select(m => m.Type).ToArray());
            }
        }

        [Fact]
        public void FiltersTheSessionList()
        {
            using (PlaybackHistoryDatabase db = History.Open(History.NewFolder()))
            {
                // Starts ten days, ten minutes and five minutes ago, on two hosts, with names that
                // differ in case so the name filters can show case handling.
                DateTime now = DateTime.UtcNow;
                long old = History.Store(db, "Weekly Backup", "hostA", now.AddDays(-10), RunState.SUCCEEDED);
                long recent = History.Store(db, "nightly smoke", "hostB", now.AddMinutes(-10), RunState.FAILED);
                long newest = History.Store(db, "Nightly full", "hostA", now.AddMinutes(-5), RunState.SUCCEEDED);

                // CountFilter(1) keeps only the most recently started session.
                Assert.Equal(new[] { newest }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new CountFilter(1)))));
                // DateRangeFilter takes local times, so the UTC bounds are converted; the window
                // from 11 to 9 days ago holds only the old session.
                Assert.Equal(new[] { old }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new DateRangeFilter(now.AddDays(-11).ToLocalTime(), now.AddDays(-9).ToLocalTime())))));
                // The last hour covers the two sessions from ten and five minutes ago.
                Assert.Equal(new[] { recent, newest }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new PresetDateFilter(PresetDateOption.InTheLastHour)))));
                // With the flag true the one-week filter returns only the ten-day-old session; the
                // one-day filter without it returns the two recent ones.
                Assert.Equal(new[] { old }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new RelativeDateFilter(1, UnitOfTime.Week, true)))));
                Assert.Equal(new[] { recent, newest }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new RelativeDateFilter(1, UnitOfTime.Day)))));
                // HostNameFilter with true keeps the hostA sessions, with false it keeps
                // everything else.
                Assert.Equal(new[] { old, newest }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new HostNameFilter(new[] { "hostA" }, true)))));
                Assert.Equal(new[] { recent }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new HostNameFilter(new[] { "hostA" }, false)))));
                Assert.Equal(new[] { recent }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new RunStateFilter(RunState.FAILED)))));
                Assert.Equal(new[] { old }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new SessionIdFilter(old)))));
                // With false, StartsWith matches case-exactly, so only "Nightly full" passes; with
                // true "nightly smoke" passes too.
                Assert.Equal(new[] { newest }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new SessionNameFilter(SessionFilter.ComparisonStyle.StartsWith, "Nightly", false)))));
                Assert.Equal(new[] { recent, newest }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new SessionNameFilter(SessionFilter.ComparisonStyle.StartsWith, "nightly", true)))));
                // Only "Weekly Backup" lacks "ightly", so NotContains leaves just that session.
                Assert.Equal(new[] { old }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new SessionNameFilter(SessionFilter.ComparisonStyle.NotContains, "ightly", false)))));
            }
        }

        [Fact]
        public void ServesDetailsIncrementally()
        {
            using (PlaybackHistoryDatabase db = History.Open(History.NewFolder()))
            {
                long id = History.Record(db, "incremental");
                // Flattens an update into the sequence numbers of all its line runs, walking runs,
                // then frames, then lines.
                Func<PlaybackSessionUpdate, long[]> lines = update => update.ContextSwitches.Cast<ScriptRunDetails>()
                    .SelectMany(r => r.StackFrames).SelectMany(f => f.ScriptLineRuns).Select(l => l.SequenceNumber).ToArray();

                PlaybackSessionUpdate all = db.GetPlaybackSessionDetails(id, 0, long.MaxValue);
                long middle = lines(all)[2];
                PlaybackSessionUpdate first = db.GetPlaybackSessionDetails(id, 0, middle - 1);
                PlaybackSessionUpdate rest = db.GetPlaybackSessionDetails(id, first.NextSequenceNumber, long.MaxValue);

                // Both parts together must equal the full set, with no line missing or repeated,
                // which needs NextSequenceNumber to point just past what the first request
                // returned.
                Assert.Equal(lines(all).OrderBy(s => s), lines(first).Concat(lines(rest)).OrderBy(s => s));
                // Asking from the full update's NextSequenceNumber returns no lines, since nothing
                // was recorded later.
                Assert.Empty(lines(db.GetPlaybackSessionDetails(id, all.NextSequenceNumber, long.MaxValue)));
            }
        }

        [Fact]
        public void SummarisesByDate()
        {
            using (PlaybackHistoryDatabase db = History.Open(History.NewFolder()))
            {
                // Noon UTC puts every start at least 12 hours from a UTC day boundary, so the
                // sessions stay on their own date when grouped.
                DateTime today = DateTime.UtcNow.Date.AddHours(12);
                History.Store(db, "a", "host1", today.AddDays(-2), RunState.SUCCEEDED);
                History.Store(db, "b", "host1", today, RunState.FAILED);
                History.Store(db, "c", "host1", today, RunState.CANCELED);
                History.Store(db, "d", "host1", today, null);

                // Two dates are expected: two days ago holds one success, and today holds one
                // failed, one canceled and one unended session counted as active.
                DateSummary[] dates = db.GetDateSummaries(new SessionFilterCollection()).OrderBy(d => d.Date).ToArray();
                Assert.Equal(2, dates.Length);
                Assert.Equal(new[] { 1, 0, 0, 0 }, new[] { dates[0].SuccessCount, dates[0].FailureCount, dates[0].CancelCount, dates[0].ActiveCount });
                Assert.Equal(new[] { 0, 1, 1, 1 }, new[] { dates[1].SuccessCount, dates[1].FailureCount, dates[1].CancelCount, dates[1].ActiveCount });
            }
        }

        [Fact]
        public void SummarisesByHostAndListsHostNames()
        {
            using (PlaybackHistoryDatabase db = History.Open(History.NewFolder()))
            {
                DateTime now = DateTime.UtcNow;
                History.Store(db, "a", "hostA", now, RunState.SUCCEEDED);
                History.Store(db, "b", "hostA", now, RunState.FAILED);
                History.Store(db, "c", "hostB", now, null);

                HostMachineSummary[] hosts = db.GetHostMachineSummaries(new SessionFilterCollection()).OrderBy(h => h.Name).ToArray();
                Assert.Equal(new[] { "hostA", "hostB" }, hosts.Select(h => h.Name));
                // hostA has one success, one failure and no unended session, so it is not active;
                // hostB's only session never ended, so it is.
                Assert.Equal(new object[] { 1, 1, false }, new object[] { hosts[0].SuccessCount, hosts[0].FailureCount, hosts[0].Active });
                Assert.True(hosts[1].Active);
                Assert.Equal(new[] { "hostA", "hostB" }, db.GetDistinctHostNames().OrderBy(h => h));
            }
        }

        [Fact]
        public void ReportsTheFailuresOfASession()
        {
            using (PlaybackHistoryDatabase db = History.Open(History.NewFolder()))
            {
                long id = History.Record(db, "failing");

                ScriptFailureDetails failure = db.GetScriptFailuresForPlaybackSession(id).Single();
                Assert.Equal("Checkout", failure.ScriptName);
                Assert.Equal(4, failure.FailedLine.LineNumber);
                Assert.Equal("total was 13.50", failure.FailedLine.Messages.Single().Text);
            }
        }

        [Fact]
        public void ServesTheLastLines()
        {
            using (PlaybackHistoryDatabase db = History.Open(History.NewFolder()))
            {
                long id = History.Record(db, "lines");

                ScriptLineRunDetails[] lines = db.GetLastLinesForPlaybackSession(id, 2);
                Assert.Equal(new[] { 4, 10 }, lines.Select(l => l.LineNumber).OrderBy(n => n));
                // A line with two messages comes back once, with both in order.
                Assert.Equal(new[] { "checking", "total was 13.50" }, lines.Single(l => l.LineNumber == 4).Messages.Select(m => m.Text));
            }
        }

        [Fact]
        public void ReadsLoadTestDetails()
        {
            using (PlaybackHistoryDatabase db = History.Open(History.NewFolder()))
            {
                // A load test session written through the collector with no project path; no Ended
                // call follows, yet the summary below is expected SUCCEEDED after
                // LogLoadTestCompleted.
                PlaybackSessionHistory session = PlaybackSessionHistory.LogPlaybackSessionStarted(new History.Factory(db), "load",
                    PlaybackSessionType.LOADTEST, "tester", false, "Shop", null, "host1", null, null, null, null);
                session.LogLoadTestCompleted(new[] { "Login" }, 50, 20, 900, 1000, 2000, 5, 80, 30, 2, 1);
                History.WaitForQueues();
                long id = db.GetPlaybackSessionSummaries(new SessionFilterCollection()).Single().DatabaseId;

                LoadTestPlaybackSessionDetails details = db.GetLoadTestPlaybackSessionDetails(id);
                // The ten figures must come back in the order they were passed, each in its own
                // property.
                Assert.Equal(new long[] { 50, 20, 900, 1000, 2000, 5, 80, 30, 2, 1 }, new long[] { details.TotalVirtualUsers, details.PeakConcurrentVirtualUsers,
                    details.NumPageHits, details.NumBytesSent, details.NumBytesReceived, details.MinResponseTimeMs, details.MaxResponseTimeMs,
                    details.AvgResponseTimeMs, details.NumWarnings, details.NumErrors });
                Assert.Equal(RunState.SUCCEEDED, details.Summary.RunState);
            }
        }

        [Fact]
        public void ChecksAndChangesTheRemovalPassword()
        {
            string folder = History.NewFolder();
            using (PlaybackHistoryDatabase db = History.Open(folder))
            {
                // A new database accepts the empty password, and a change given the wrong current
                // password returns false.
                Assert.True(db.IsDataRemovalPassword(""));
                Assert.False(db.ChangeDataRemovalPassword("wrong", "secret"));
                Assert.True(db.ChangeDataRemovalPassword("", "secret"));
                // The stored column must not hold the new password as plain text.
                Assert.NotEqual("secret", History.Sql(folder, "SELECT DATA_REMOVAL_PASSWORD FROM QAW_DB_VERSION"));
            }
            // Reopening shows the change was persisted and the old password no longer works.
            using (PlaybackHistoryDatabase db = History.Open(folder))
            {
                Assert.True(db.IsDataRemovalPassword("secret"));
                Assert.False(db.IsDataRemovalPassword(""));
            }
        }

        [Fact]
        public void RemovesSessionsOnlyWithTheRightPassword()
        {
            string folder = History.NewFolder();
            using (PlaybackHistoryDatabase db = History.Open(folder))
            {
                long removed = History.Record(db, "to remove");
                long kept = History.Store(db, "kept", "host1", DateTime.UtcNow, RunState.SUCCEEDED);
                db.ChangeDataRemovalPassword("", "secret");

                // A wrong password removes nothing, returns 0 and leaves both sessions listed.
                Assert.Equal(0, db.RemoveSessions(new[] { removed }, "wrong"));
                Assert.Equal(2, db.GetPlaybackSessionSummaries(new SessionFilterCollection()).Length);

                // The right password returns the count removed, and the summary list drops the
                // session at once.
                Assert.Equal(1, db.RemoveSessions(new[] { removed }, "secret"));
                Assert.Equal(new[] { kept }, History.Ids(db.GetPlaybackSessionSummaries(new SessionFilterCollection())));
                // Rows may leave the session table after the summaries change, so this polls the
                // file up to 100 times with 100 ms sleeps, about ten seconds in all.
                for (int i = 0; i < 100 && History.Count(folder, "QAW_PLAYBACK_SESSION") > 1; i++)
                {
                    Thread.Sleep(100);
                }
            }
            Assert.Equal(1, History.Count(folder, "QAW_PLAYBACK_SESSION"));
            // Only the recorded session had runs, frames, lines and messages, while the kept one
            // was stored bare, so all these child tables must end up empty.
            foreach (string table in new[] { "QAW_SCRIPT_RUN", "QAW_STACK_FRAME", "QAW_SCRIPT_LINE_RUN", "QAW_SCRIPT_LINE_RUN_MESSAGE" })
            {
                Assert.Equal(0, History.Count(folder, table));
            }
        }

        [Fact]
        public void SavesLoadsAndRunsTheRemovalSchedule()
        {
            string folder = History.NewFolder();
            string path = Path.Combine(folder, "schedule.xml");
            SessionFilterCollection failed = Filter(new RunStateFilter(RunState.FAILED));
            // A null database: this schedule is only saved and reloaded, never run.
            DataRemovalSchedule saved = new DataRemovalSchedule(path, null);
            // Weekly on Monday at 03:00 with the FAILED filter; after reload the next run must
            // fall on a Monday and keep that filter.
            saved.AddScheduleItem(new DataRemovalScheduleItem(failed, new WeeklyDataRemovalScheduleOptions(DateTime.Today.AddHours(3), DayOfWeek.Monday)));
            saved.Save();

            // A second schedule object reads the same file, so the options type, day and filter
            // must have been written by Save.
            DataRemovalScheduleItem loaded = new DataRemovalSchedule(path, null).ScheduledItems.Single();
            Assert.IsType<WeeklyDataRemovalScheduleOptions>(loaded.Options);
            Assert.Equal(DayOfWeek.Monday, loaded.NextScheduledRun.DayOfWeek);
            Assert.Equal(RunState.FAILED, loaded.SessionFilterCollection.GetFilterByType<RunStateFilter>().RunStates.Single());

            using (PlaybackHistoryDatabase db = History.Open(folder))
            {
                long success = History.Store(db, "ok", "host1", DateTime.UtcNow, RunState.SUCCEEDED);
                History.Store(db, "bad", "host1", DateTime.UtcNow, RunState.FAILED);
                // A separate file keeps the runnable schedule apart from schedule.xml, which the
                // database was opened with.
                DataRemovalSchedule due = new DataRemovalSchedule(Path.Combine(folder, "due.xml"), db);
                // Local time two minutes in the past, used for both option times, makes the
                // one-time item already due.
                DateTime past = DateTime.Now.AddMinutes(-2);
                due.AddScheduleItem(new DataRemovalScheduleItem(failed, new OneTimeDataRemovalScheduleOptions(past, past)));

                // Runs the timer handler now; the due item must remove only the failed session and
                // leave the item marked expired.
                History.Invoke(due, "timer_Elapsed");

                Assert.Equal(new[] { success }, History.Ids(db.GetPlaybackSessionSummaries(new SessionFilterCollection())));
                Assert.True(due.ScheduledItems.Single().Expired);
            }
        }

        [Fact]
        public void UpgradesAVersion3Database()
        {
            string folder = History.NewFolder();
            long id;
            using (PlaybackHistoryDatabase db = History.Open(folder))
            {
                // Starts from a current-format file with one session, then the SQL below adds
                // legacy tables with one run, line and message for it and sets the version to 3.
                id = History.Store(db, "old", "host1", DateTime.UtcNow, RunState.SUCCEEDED);
            }
            // Legacy rows, their foreign keys without ON DELETE CASCADE as version 3 had them.
            History.Sql(folder, "CREATE TABLE QAW_SCRIPT_RUN_V2 (SCRIPT_RUN_ID INTEGER PRIMARY KEY, PLAYBACK_SESSION_ID INTEGER REFERENCES QAW_PLAYBACK_SESSION (PLAYBACK_SESSION_ID) ON DELETE CASCADE, " +
                "SCRIPT_NAME VARCHAR(1024), START_TIME DATETIME, RUN_NUMBER INTEGER, SEQUENCE_NUMBER INTEGER);" +
                "CREATE TABLE QAW_SCRIPT_LINE_RUN_V2 (SCRIPT_LINE_RUN_ID INTEGER PRIMARY KEY, SCRIPT_RUN_ID INTEGER REFERENCES QAW_SCRIPT_RUN_V2 (SCRIPT_RUN_ID), PARENT_SCRIPT_LINE_RUN_ID INTEGER, " +
                "RUN_STATE SMALLINT, START_TIME DATETIME, END_TIME DATETIME, CONTEXT_SWITCH_NUMBER INTEGER, LINE_NUMBER INTEGER, LINE_TEXT VARCHAR(1024), SEQUENCE_NUMBER INTEGER);" +
                "CREATE UNIQUE INDEX IDX_QAWSLR_SEQ_V2 ON QAW_SCRIPT_LINE_RUN_V2 (SCRIPT_RUN_ID, SEQUENCE_NUMBER);" +
                "CREATE TABLE QAW_SCRIPT_LINE_RUN_MESSAGE_V2 (SCRIPT_LINE_RUN_MESSAGE_ID INTEGER PRIMARY KEY, SCRIPT_LINE_RUN_ID INTEGER REFERENCES QAW_SCRIPT_LINE_RUN_V2 (SCRIPT_LINE_RUN_ID), " +
                "SCRIPT_LINE_RUN_MESSAGE_TYPE SMALLINT, MESSAGE_TEXT VARCHAR(1024), SEQUENCE_NUMBER INTEGER);" +
                "CREATE UNIQUE INDEX IDX_QAWSLRM_SEQ_V2 ON QAW_SCRIPT_LINE_RUN_MESSAGE_V2 (SCRIPT_LINE_RUN_ID, SEQUENCE_NUMBER);" +
                "INSERT INTO QAW_SCRIPT_RUN_V2 VALUES (1, " + id + ", 'Main', '2020-01-01 00:00:00', 1, 1);" +
                "INSERT INTO QAW_SCRIPT_LINE_RUN_V2 VALUES (1, 1, NULL, 1, '2020-01-01 00:00:01', NULL, 0, 3, 'Go', 2);" +
                "INSERT INTO QAW_SCRIPT_LINE_RUN_MESSAGE_V2 VALUES (1, 1, 3, 'hello', 3);" +
                "UPDATE QAW_DB_VERSION SET DB_VERSION = '3'");

            // Opening runs the upgrade: the container id and the session must survive it.
            using (PlaybackHistoryDatabase db = History.Open(folder))
            {
                Assert.Equal(History.ContainerUid, db.ServerDatabaseUid);
                Assert.Single(db.GetPlaybackSessionSummaries(new SessionFilterCollection()));
            }
            Assert.Equal("4", History.Sql(folder, "SELECT DB_VERSION FROM QAW_DB_VERSION"));
            // The legacy message row still exists after the upgrade to version 4.
            Assert.Equal(1, History.Count(folder, "QAW_SCRIPT_LINE_RUN_MESSAGE_V2"));
        }

        [Fact]
        public void MarksASilentSessionInactive()
        {
            using (PlaybackHistoryDatabase db = History.Open(History.NewFolder()))
            {
                DateTime start = DateTime.UtcNow.AddMinutes(-40);
                long session = History.Store(db, "silent", "host1", start, null);
                long busy = History.Store(db, "busy", "host1", DateTime.UtcNow, null);
                // Events stored by hand carry parent ids and sequence numbers 1 to 3, building a
                // script, run, frame and one line for the silent session.
                long script = History.Id(db.StorePlaybackEvents(new PlaybackEvent[] { new ScriptUsedEvent("Main") })[0]);
                long run = History.Id(db.StorePlaybackEvents(new PlaybackEvent[] { new ScriptRunStartedEvent(session, script, start, 1, 1) { SequenceNumber = 1 } })[0]);
                long frame = History.Id(db.StorePlaybackEvents(new PlaybackEvent[] { new StackFrameCreatedEvent(run, script, null, "Main") { SequenceNumber = 2 } })[0]);
                db.StorePlaybackEvents(new PlaybackEvent[] { new ScriptLineRunStartedEvent(session, frame, start.AddMinutes(5), 1, "Wait") { SequenceNumber = 3 } });

                // Runs the private inactivity check now; only the silent session is expected to
                // become INACTIVE, while the busy one stays ACTIVE.
                History.Invoke(db, "UpdatePlaybackSessionRunStatesBasedOnInactivity");

                Assert.Equal(new[] { session }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new RunStateFilter(RunState.INACTIVE)))));
                Assert.Equal(new[] { busy }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new RunStateFilter(RunState.ACTIVE)))));
                // Ending an inactive session still sets its final state, so INACTIVE does not
                // block a later end event.
                db.StorePlaybackEvents(new PlaybackEvent[] { new PlaybackSessionEndedEvent(session, DateTime.UtcNow, RunState.SUCCEEDED) });
                Assert.Equal(new[] { session }, History.Ids(db.GetPlaybackSessionSummaries(Filter(new RunStateFilter(RunState.SUCCEEDED)))));
            }
        }
    }
}
