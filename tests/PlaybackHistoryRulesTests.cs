/*
 * Tests the rules the playback history database applies when it opens, upgrades and reports
 * sessions, using helpers on History to create folders, open databases and run raw SQL. Most tests
 * set up a database, close it, change its tables or version row with SQL, and reopen it so the
 * opening code sees the prepared state. Session tests log events through PlaybackSessionHistory
 * and wait for the event queues to drain before they read the results or dispose the database.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PlaybackHistory;
using PlaybackHistory.PlaybackSessionFilters;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in the "PlaybackHistory" collection run one at a time, because
    /// PlaybackEventQueue.Pause and Resume act on shared static state.
    /// </summary>
    [Collection("PlaybackHistory")]
    public class PlaybackHistoryRulesTests
    {
        /// <summary>
        /// The database is created, closed, and its single version row overwritten, so the next
        /// Open sees the chosen version. The string is inserted into the SQL text as given.
        /// </summary>
        private static string DatabaseAtVersion(string version)
        {
            string folder = History.NewFolder();
            History.Open(folder).Dispose();
            History.Sql(folder, "UPDATE QAW_DB_VERSION SET DB_VERSION = '" + version + "'");
            return folder;
        }

        [Fact]
        public void RefusesADatabaseNewerThanVersion4()
        {
            using (PlaybackHistoryDatabase db = History.Open(DatabaseAtVersion("5")))
            {
                // A database newer than version 4 still opens, but without the container's UID,
                // which shows it was not adopted.
                Assert.Equal(Guid.Empty, db.ServerDatabaseUid);
            }
        }

        [Fact]
        public void CannotUpgradeAVersion2Database()
        {
            // Opening a version 2 database fails with DirectoryNotFoundException.
            Assert.Throws<DirectoryNotFoundException>(() => History.Open(DatabaseAtVersion("2")));
        }

        [Fact]
        public void UpgradesOnlyADatabaseOfTheSameContainer()
        {
            string folder = DatabaseAtVersion("3");
            // The Guid passed here differs from the one the database was created with. The UID
            // stays History.ContainerUid and the version row stays "3", which shows no upgrade
            // happened.
            using (PlaybackHistoryDatabase db = History.Open(folder, Guid.NewGuid()))
            {
                Assert.Equal(History.ContainerUid, db.ServerDatabaseUid);
            }
            Assert.Equal("3", History.Sql(folder, "SELECT DB_VERSION FROM QAW_DB_VERSION"));
        }

        [Fact]
        public void NumbersNewMessagesAfterTheLegacyMessages()
        {
            string folder = History.NewFolder();
            History.Open(folder).Dispose();
            // This creates the legacy message table with one message whose ID is 500, so reopening
            // the database finds old messages to carry over.
            History.Sql(folder, "CREATE TABLE QAW_SCRIPT_LINE_RUN_MESSAGE_V2 (SCRIPT_LINE_RUN_MESSAGE_ID INTEGER, SCRIPT_LINE_RUN_ID INTEGER, " +
                "SCRIPT_LINE_RUN_MESSAGE_TYPE SMALLINT, MESSAGE_TEXT VARCHAR(1024), SEQUENCE_NUMBER INTEGER)");
            History.Sql(folder, "INSERT INTO QAW_SCRIPT_LINE_RUN_MESSAGE_V2 VALUES (500, 7, 3, 'old', 1)");

            using (PlaybackHistoryDatabase db = History.Open(folder))
            {
                History.Record(db, "after upgrade");
            }
            // New messages must take IDs above the highest legacy ID, here 500, so the two sets
            // cannot collide.
            Assert.True(Convert.ToInt64(History.Sql(folder, "SELECT MIN(SCRIPT_LINE_RUN_MESSAGE_ID) FROM QAW_SCRIPT_LINE_RUN_MESSAGE")) > 500);
        }

        [Fact]
        public void ShowsARunningSessionAsActiveUntilTheServerRestarts()
        {
            string folder = History.NewFolder();
            long id;
            using (PlaybackHistoryDatabase db = History.Open(folder))
            {
                // A session stored with no end time counts as running. It shows as ACTIVE while
                // the database that started it is still open.
                id = History.Store(db, "running", "host1", DateTime.UtcNow, null);
                Assert.Equal(RunState.ACTIVE, db.GetPlaybackSessionSummaries(new SessionFilterCollection()).Single().RunState);
            }
            using (PlaybackHistoryDatabase db = History.Open(folder))
            {
                // After the database is reopened, the same unfinished session is reported as
                // INACTIVE, since it cannot still be running.
                Assert.Equal(RunState.INACTIVE, db.GetPlaybackSessionSummaries(new SessionFilterCollection()).Single().RunState);
            }
        }
        [Fact]
        public void RecordsAScriptRunCalledFromOutsideTheSession()
        {
            using (PlaybackHistoryDatabase db = History.Open(History.NewFolder()))
            {
                PlaybackSessionHistory session = PlaybackSessionHistory.LogPlaybackSessionStarted(new History.Factory(db), "called",
                    PlaybackSessionType.RUN, "tester", false, "Shop", "/projects/Shop.qawp", "host1", false, null, null, null);
                session.LogScriptRunStarted("Main", 1);
                ScriptRunHistory main = session.CurrentScriptRun;
                main.PushStackFrame("Main", "Main", "Driver", 3, false);
                // The frame is pushed before any script line has run in this session, so it has no
                // calling line run.
                Assert.Null(main.CurrentStackFrame.CallingScriptLineRun);
                main.PopStackFrame(false);
                main.Ended(false);
                session.Ended();
                // Waiting for the queues before the using block ends lets queued history writes
                // finish before the database is disposed.
                History.WaitForQueues();
            }
        }

        [Fact]
        public void PausingAQueueCreatedPausedDoesNotBlock()
        {
            using (PlaybackHistoryDatabase db = History.Open(History.NewFolder()))
            {
                PlaybackEventQueue.Pause();
                PlaybackSessionHistory session = PlaybackSessionHistory.LogPlaybackSessionStarted(new History.Factory(db), "paused",
                    PlaybackSessionType.RUN, "tester", false, "Shop", "/projects/Shop.qawp", "host1", false, null, null, null);
                // A second Pause, run on another thread while the queue is already paused, must
                // return within 10 seconds instead of blocking.
                Assert.True(Task.Run(() => PlaybackEventQueue.Pause()).Wait(TimeSpan.FromSeconds(10)));
                PlaybackEventQueue.Resume();
                session.Ended();
                History.WaitForQueues();
                // After Resume and Ended, the queued events are written, so the one session is
                // reported as SUCCEEDED.
                Assert.Equal(RunState.SUCCEEDED, db.GetPlaybackSessionSummaries(new SessionFilterCollection()).Single().RunState);
            }
        }
    }
}
