/*
 * Stores playback history in a relational database reached through an ADO.NET provider factory,
 * and reads it back. It serves SQLite, SQL Server, Oracle and PostgreSQL with one set of SQL
 * texts, and rewrites their '@' parameter markers only for Oracle. Construction picks the server
 * type, creates or upgrades the schema and seeds in-memory id counters from the table maxima; it
 * then starts a removal schedule, a removal worker and an activity monitor, each built with a
 * reference back to this instance. Writes arrive as batches of playback events stored in one
 * transaction. Reads go through PerformReadOnlySqlQuery, which takes a SQL format string, a
 * delegate that binds parameters and returns the WHERE text, and a delegate that turns the reader
 * into a result, and retries on transient errors. Removal is two-phase, flagging rows
 * MARKED_FOR_REMOVAL first and deleting them later, while three in-memory caches let the
 * last-lines and failure queries often skip the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using PlaybackHistory.PlaybackSessionFilters;
using Licensing;
using PlaybackHistory.DataRemovalSchedule;

namespace PlaybackHistory {
    /// <summary>
    /// Both records playback events and answers the history queries; Dispose(bool) releases the
    /// three background helpers the constructor creates.
    /// </summary>
    public class PlaybackHistoryDatabase : IPlaybackHistoryCollector, IDisposable {
        /// <summary>
        /// Schema version this code writes and expects. Initialize upgrades a lower stored version
        /// one step at a time up to this value, and returns an empty server id when the stored
        /// version is higher; a new database is stamped with it as text in QAW_DB_VERSION.
        /// </summary>
        private const int DATABASE_VERSION = 4;

        internal enum DatabaseServerType {
            SQLITE,
            SQLSERVER,
            ORACLE,
            POSTGRES
        }

        #region Internal Members
        /// <summary>
        /// Keeps its default, SQLITE, when the provider name matches none of the four strings
        /// checked in the constructor, so an unrecognised provider is handled with SQLite
        /// formatting and retry rules.
        /// </summary>
        internal readonly DatabaseServerType serverType;
        /// <summary>
        /// SQL text throughout is written with '@' markers; FormatSql and FormatParameter swap them
        /// for the Oracle prefix only when the server is Oracle, so the other three servers receive
        /// the text unchanged.
        /// </summary>
        private const char PARAMPREFIX_SQLITE = '@';
        private const char PARAMPREFIX_SQLSERVER = '@';
        private const char PARAMPREFIX_ORACLE = ':';

        /// <summary>
        /// ShouldTryAgain retries only while the failure count is below this limit, so an operation
        /// runs at most five times: failures one to four may retry, the fifth is logged and
        /// rethrown.
        /// </summary>
        private const int EXCEPTION_RETRY_LIMIT = 5;
        private const int EXCEPTION_MAX_WAIT_TIME_MS = 1000;
        /// <summary>
        /// Bounds of the random pause taken before retrying a locked SQLite database; Random.Next
        /// excludes its upper bound, so the pause is 50 to 999 ms.
        /// </summary>
        private const int EXCEPTION_MIN_WAIT_TIME_MS = 50;

        /// <summary>
        /// String parameters longer than these lengths are cut to this many characters by the
        /// matching Bind method instead of being rejected.
        /// </summary>
        private const int LENGTH_LONGSTRING = 1024;
        private const int LENGTH_SHORTSTRING = 256;
        private const int LENGTH_TTGUIDSTRING = 38;

        /// <summary>
        /// File under dbScriptsDirPath whose statements build an empty schema when QAW_DB_VERSION
        /// does not exist.
        /// </summary>
        private const string FILENAME_CREATIONSCRIPT = "QAWServerDbCreate.sql";
        /// <summary>
        /// Sessions the active-lines cache reports as quiet since this many minutes before now are
        /// set INACTIVE by UpdatePlaybackSessionRunStatesBasedOnInactivity.
        /// </summary>
        private const int INACTIVITY_TIMEOUT_MINUTES = 30;

        /// <summary>
        /// Receives every log line; all logging helpers check the stored delegate for null, so a
        /// null delegate drops messages without error.
        /// </summary>
        public delegate void LogMessageDelegate(string messageText, EventLogEntryType entryType);

        /// <summary>
        /// Log layout for queries: the SQL text, then the Environment.TickCount value at the start
        /// and the milliseconds elapsed.
        /// </summary>
        private const string LOG_QUERY_STRING = "Query:\n{0}\n\nStart Ticks = {1}\nElapsed Ticks = {2}\n";

        private readonly string connectionString = String.Empty;
        private readonly string dbScriptsDirPath = String.Empty;

        private LogMessageDelegate logMessageFn;
        private DbProviderFactory providerFactory;

        /// <summary>
        /// Built in the constructor with a reference to this instance, started there, and disposed
        /// in Dispose(bool).
        /// </summary>
        private readonly DataRemovalWorker dataRemovalWorker;
        private readonly PlaybackSessionActivityMonitor playbackSessionActivityMonitor;
        private readonly DataRemovalSchedule.DataRemovalSchedule dataRemovalSchedule;

        /// <summary>
        /// Query timing is logged only when this is above zero; exceptions and plain messages are
        /// logged regardless.
        /// </summary>
        private readonly int loggingLevel;

        /// <summary>
        /// Serializes SelectMaxIdFromTable so the max-id reads run one at a time.
        /// </summary>
        private object maxIdLock = new object();

        /// <summary>
        /// In-memory id counters, each guarded by its own lock object so different counters never
        /// block one another. They start at -1, InitializeNextIds sets each to the highest id
        /// already stored (0 for an empty table), and the GetNext methods pre-increment, so the
        /// first id handed out is one above the stored maximum.
        /// </summary>
        long nextPlaybackSessionId = -1;
        object nextPlaybackSessionIdLock = new object();
        long nextLoadTestId = -1;
        object nextLoadTestIdLock = new object();
        long nextScriptId = -1;
        object nextScriptIdLock = new object();
        long nextScriptRunId = -1;
        object nextScriptRunIdLock = new object();
        long nextScriptLineRunId = -1;
        object nextStackFrameIdLock = new object();
        long nextStackFrameId = -1;
        object nextScriptLineRunIdLock = new object();
        long nextScriptLineRunMessageId = -1;
        object nextScriptLineRunMessageIdLock = new object();

        /// <summary>
        /// Server id read from or written to QAW_DB_VERSION; Guid.Empty means Initialize could not
        /// read the version or found a newer one, and in that case the id counters were not seeded.
        /// </summary>
        readonly Guid serverDatabaseUid = Guid.Empty;
        readonly Guid serverContainerUid = Guid.Empty;

        /// <summary>
        /// Per-session caches: failures found by GetScriptFailuresForPlaybackSession, last lines of
        /// sessions no longer active, and lines of running sessions fed by the Cache methods.
        /// GetLastLinesForPlaybackSession looks in the active cache first, then in the last-lines
        /// cache.
        /// </summary>
        ScriptFailuresCache scriptFailuresCache = new ScriptFailuresCache();
        LastLinesCache lastLinesCache = new LastLinesCache();
        ActiveLinesCache activeLinesCache = new ActiveLinesCache();

        /// <summary>
        /// Order matters: the server type and factory must be set before any SQL runs, the
        /// directories must exist before the first connection, and the schema and id counters must
        /// be ready before the schedule, worker and monitor start. Cases Initialize handles itself
        /// return Guid.Empty instead of throwing, so the object can still be built; a connection
        /// failure or a DbException during an upgrade propagates out of the constructor.
        /// </summary>
        public PlaybackHistoryDatabase(DatabaseConnectionRequirements databaseConnectionRequirements, LogMessageDelegate logMessageFn, Guid serverContainerUid, string dataRemovalScheduleFilePath, int loggingLevel) {
            this.logMessageFn = logMessageFn;
            this.serverContainerUid = serverContainerUid;
            this.loggingLevel = loggingLevel;

            // Exact, case-sensitive comparison of the provider name; any other value leaves
            // serverType at SQLITE while still asking DbProviderFactories for that provider below.
            if (databaseConnectionRequirements.ProviderInvariantName == "System.Data.SQLite")
                serverType = DatabaseServerType.SQLITE;
            else if (databaseConnectionRequirements.ProviderInvariantName == "System.Data.SqlClient")
                serverType = DatabaseServerType.SQLSERVER;
            else if (databaseConnectionRequirements.ProviderInvariantName == "System.Data.OracleClient")
                serverType = DatabaseServerType.ORACLE;
            else if (databaseConnectionRequirements.ProviderInvariantName == "Npgsql")
                serverType = DatabaseServerType.POSTGRES;

            connectionString = databaseConnectionRequirements.ConnectionString;
            dbScriptsDirPath = databaseConnectionRequirements.DbScriptsDirPath;
            // DbProviderFactories.GetFactory throws when the invariant name is not registered, so
            // construction fails here for an unknown provider.
            providerFactory = DbProviderFactories.GetFactory(databaseConnectionRequirements.ProviderInvariantName);

            CreateRequiredDirectories(databaseConnectionRequirements.RequiredDirPaths);
            // Creates, or checks and upgrades, the schema and then seeds the id counters; the
            // returned id becomes ServerDatabaseUid.
            serverDatabaseUid = Initialize();

            dataRemovalSchedule = new DataRemovalSchedule.DataRemovalSchedule(dataRemovalScheduleFilePath, this);
            dataRemovalSchedule.Start();

            dataRemovalWorker = new DataRemovalWorker(this);
            // Called here as well as after RemoveSessionsInternal flags rows, so the worker also
            // gets a run at startup for rows flagged earlier.
            dataRemovalWorker.DeleteSessionsAsync();

            playbackSessionActivityMonitor = new PlaybackSessionActivityMonitor(this);
            playbackSessionActivityMonitor.Start();

            // Runs last: any session still ACTIVE in the database from an earlier run is set
            // INACTIVE, as the active-lines cache of this new instance starts empty.
            MarkAllActiveSessionsInactive();
        }

        /// <summary>
        /// One UPDATE in its own transaction. Failures are logged with the query and swallowed, so
        /// startup continues even if this update fails; success is logged only when loggingLevel is
        /// above zero.
        /// </summary>
        private void MarkAllActiveSessionsInactive() {
            int startTicks = Environment.TickCount;
            string commandText = "UPDATE QAW_PLAYBACK_SESSION SET RUN_STATE = @inactive WHERE RUN_STATE = @active";

            try {
                using (DbConnection connection = ProviderFactory.CreateConnection()) {
                    connection.ConnectionString = connectionString;
                    connection.Open();

                    using (DbTransaction transaction = connection.BeginTransaction()) {
                        using (DbCommand command = transaction.Connection.CreateCommand()) {
                            command.Transaction = transaction;
                            command.CommandText = FormatSql(commandText);
                            // Run states are stored as the Int16 numbers of the RunState enum;
                            // binding them directly gives the same value as
                            // BindRunStateParamToCommand.
                            BindInt16ParamToCommand(command, "@inactive", (short)RunState.INACTIVE);
                            BindInt16ParamToCommand(command, "@active", (short)RunState.ACTIVE);

                            command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                }

                LogQuery(commandText, startTicks);
            } catch (Exception e) {
                LogQueryPlusException(commandText, startTicks, e);
            }
        }

        public Guid ServerDatabaseUid {
            get {
                return serverDatabaseUid;
            }
        }
	    #endregion
		
	    #region IPlaybackHistoryCollector Methods

        /// <summary>
        /// Performs the necessary SQL statements in the database for each PlaybackEvent in <paramref name="events"/>.
        /// 
        /// If a SQL statement execption occurs (like timeout) then we try to perform the SQL statements again.
        /// 
        /// This also does not throw PlaybackHistoryDatabaseExpiredException because we cannot have partial success, we must have
        /// all successful or all failed.
        /// </summary>
        /// <param name="events"></param>
        public StorageResult[] StorePlaybackEvents(PlaybackEvent[] events) {
            // All events of a batch share one connection and one transaction, so either every
            // Store call commits or none does. On a retryable error the whole batch is stored
            // again from the first event into a fresh results array, and results of the failed
            // attempt are discarded. A non-retryable error, or the fifth failure, is logged and
            // rethrown, and disposing the uncommitted transaction rolls it back.
            StorageResult[] eventsResults = null;

            bool shouldTryAgain = true;
            int atemptCount = 0;

            while (shouldTryAgain) {
                shouldTryAgain = false;

                try {
                    eventsResults = new StorageResult[events.Length];

                    //try catch finally the connection and transaction are both disposed promptly.
                    using (DbConnection connection = ProviderFactory.CreateConnection()) {
                        connection.ConnectionString = connectionString;
                        connection.Open();

                        using (DbTransaction transaction = connection.BeginTransaction()) {
                            for (int i = 0; i < events.Length; i++) {
                                PlaybackEvent pbEvent = events[i];
                                // Each event writes itself using this instance and the shared
                                // transaction; its StorageResult lands at the same index as the
                                // event.
                                eventsResults[i] = pbEvent.Store(this, transaction);
                            }

                            transaction.Commit();
                        }
                    }
                } catch (Exception e) {
                    atemptCount++;
                    shouldTryAgain = ShouldTryAgain(e, atemptCount);

                    if (!shouldTryAgain) {
                        LogException(e);
                        // A bare throw keeps the original stack trace for the caller.
                        throw;
                    }
                }
            }

            return eventsResults;
        }

        /// <summary>
        /// Looks a script up by name without regard to case by applying UPPER to both the column
        /// and the parameter. Returns the SCRIPT_ID of the first row read, or null when no script
        /// has that name. A name over 1024 characters is cut before binding, so only its first 1024
        /// characters are compared.
        /// </summary>
        public Int64? GetScriptId(string scriptName) {
            string getScriptIdSql = @"SELECT SCRIPT_ID FROM QAW_SCRIPT {0}";

            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                string whereClause = "WHERE UPPER(SCRIPT_NAME) = UPPER(@scriptName)";
                BindLongStringParamToCommand(command, "@scriptName", scriptName);
                return whereClause;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                Int64? scriptId = null;

                if (reader.Read())
                    scriptId = GetNullableInt64Result(reader, "SCRIPT_ID");

                return scriptId;
            };

            // PerformReadOnlySqlQuery returns object here; the boxed long, or null, converts back
            // through 'as Int64?'.
            return PerformReadOnlySqlQuery(getScriptIdSql, getWhereClauseAndBindParameters, readResults) as Int64?;
        }

        /// <summary>
        /// Reads one session with its load-test totals. The LEFT JOIN keeps a session that has no
        /// QAW_LOAD_TEST row, and every counter then comes back as 0 through the Default readers.
        /// Returns null when the session id does not exist; this query does not filter on
        /// MARKED_FOR_REMOVAL.
        /// </summary>
        public LoadTestPlaybackSessionDetails GetLoadTestPlaybackSessionDetails(long sessionId) {
            string commandTextFormat = @"SELECT pbsession.PLAYBACK_SESSION_NAME, pbsession.START_TIME SESSION_START, pbsession.END_TIME SESSION_END, pbsession.RUN_STATE SESSION_STATE, pbsession.HOST_NAME,
                                                                 loadTest.TOTAL_VIRTUAL_USERS, loadTest.PEAK_CONCURRENT_VIRTUAL_USERS, loadTest.NUM_PAGE_HITS, loadTest.NUM_BYTES_SENT, loadTest.NUM_BYTES_RECEIVED, loadTest.MIN_RESPONSE_TIME_MS, loadTest.MAX_RESPONSE_TIME_MS, loadTest.AVG_RESPONSE_TIME_MS, loadTest.NUM_WARNINGS, loadTest.NUM_ERRORS
                                                                 FROM QAW_PLAYBACK_SESSION pbsession
                                                                 LEFT JOIN QAW_LOAD_TEST loadTest ON loadTest.PLAYBACK_SESSION_ID = pbsession.PLAYBACK_SESSION_ID
                                                                 {0}";

            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                string whereClause = "WHERE pbsession.PLAYBACK_SESSION_ID = @sessionId";
                BindInt64ParamToCommand(command, "@sessionId", sessionId);
                return whereClause;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                LoadTestPlaybackSessionDetails loadTestDetails = null;

                if (reader.Read()) {
                    var sessionStartTime = GetDateTimeResult(reader, "SESSION_START");
                    var sessionEndTime = GetNullableDateTimeResult(reader, "SESSION_END");
                    var runState = GetRunStateResult(reader, "SESSION_STATE");
                    // HOST_NAME is cast directly, so a NULL host name throws InvalidCastException.
                    var hostName = (string)reader["HOST_NAME"];
                    // The type is set to LOADTEST here whatever the session row holds, since
                    // PLAYBACK_SESSION_TYPE is not selected.
                    var sessionType = PlaybackSessionType.LOADTEST;
                    var sessionName = GetNullableStringResult(reader, "PLAYBACK_SESSION_NAME");

                    var sessionSummary = new PlaybackSessionSummary(sessionId, sessionName, sessionType, hostName,
                                                                    sessionStartTime, sessionEndTime, runState);
                    
                    var totalVirtualUsers = GetIntDefaultResult(reader, "TOTAL_VIRTUAL_USERS", 0);
                    var peakConcurrentVirtualUsers = GetIntDefaultResult(reader, "PEAK_CONCURRENT_VIRTUAL_USERS", 0);
                    var numPageHits = GetIntDefaultResult(reader, "NUM_PAGE_HITS", 0);
                    var numBytesSent = GetInt64DefaultResult(reader, "NUM_BYTES_SENT", 0);
                    var numBytesReceived = GetInt64DefaultResult(reader, "NUM_BYTES_RECEIVED", 0);
                    var minResponseTime = GetInt64DefaultResult(reader, "MIN_RESPONSE_TIME_MS", 0);
                    var maxResponseTime = GetInt64DefaultResult(reader, "MAX_RESPONSE_TIME_MS", 0);
                    var avgResponseTime = GetInt64DefaultResult(reader, "AVG_RESPONSE_TIME_MS", 0);
                    var totalWarnings = GetInt64DefaultResult(reader, "NUM_WARNINGS", 0);
                    var totalErrors = GetInt64DefaultResult(reader, "NUM_ERRORS", 0);

                    loadTestDetails = new LoadTestPlaybackSessionDetails(sessionSummary, totalVirtualUsers, peakConcurrentVirtualUsers, numPageHits, numBytesSent, numBytesReceived, minResponseTime, maxResponseTime, avgResponseTime, totalWarnings, totalErrors);
                }

                return loadTestDetails;
            };

            return PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults) as LoadTestPlaybackSessionDetails;
        }

        /// <summary>
        /// Returns the stored PROTOCOL_VERSION of a session, or -1 when no row has that id. The
        /// delegate returns a boxed int in both cases, so the unboxing cast at the end always
        /// succeeds.
        /// </summary>
        private int GetProtocolVersion(long sessionId) {
            string commandTextFormat = @"SELECT pbsession.PROTOCOL_VERSION FROM QAW_PLAYBACK_SESSION pbsession {0}";

            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                string whereClause = "WHERE pbsession.PLAYBACK_SESSION_ID = @sessionId";
                BindInt64ParamToCommand(command, "@sessionId", sessionId);
                return whereClause;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                int version = -1;

                if (reader.Read()) {
                    version = GetIntResult(reader, "PROTOCOL_VERSION");
                }

                return version;
            };
            return (int)PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults);
        }

        /// <summary>
        /// Chooses the reader by the protocol the session was recorded with: version 2 reads the
        /// _V2 tables, 3 and above read the stack-frame tables. Any other value, including -1 for a
        /// missing session, returns null. Both readers take the inclusive window
        /// startSequence..endSequence and set NextSequenceNumber on the update they return.
        /// </summary>
        public PlaybackSessionUpdate GetPlaybackSessionDetails(long sessionId, long startSequence, long endSequence) {
            PlaybackSessionUpdate playbackSessionDetails = null;
            int protocolVersion = GetProtocolVersion(sessionId);
            if (protocolVersion == 2) {
                playbackSessionDetails = GetPlaybackSessionDetailsV2(sessionId, startSequence, endSequence);
            }
            else if (protocolVersion >= 3) {
                playbackSessionDetails = GetPlaybackSessionDetailsV3(sessionId, startSequence, endSequence);
            }
            return playbackSessionDetails;
        }

        private void AddLineRunsToStackFrame(StackFrameDetails stackFrame, long startSequence, long endSequence, ref long highestSequenceNumber) {
            string commandTextFormat = @"SELECT line.SCRIPT_LINE_RUN_ID, line.LINE_NUMBER, line.LINE_TEXT, line.START_TIME LINE_START, line.RUN_STATE LINE_STATE, line.SEQUENCE_NUMBER LINE_SEQUENCE,
                                                message.MESSAGE_TEXT, message.SCRIPT_LINE_RUN_MESSAGE_TYPE, message.SEQUENCE_NUMBER MESSAGE_SEQUENCE
                                         FROM QAW_SCRIPT_LINE_RUN line
                                              LEFT JOIN QAW_SCRIPT_LINE_RUN_MESSAGE message ON line.SCRIPT_LINE_RUN_ID = message.SCRIPT_LINE_RUN_ID AND message.SEQUENCE_NUMBER BETWEEN @startSequence AND @endSequence
                                             {0}
                                             ORDER BY line.SEQUENCE_NUMBER";
            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                string whereClause = @"WHERE line.STACK_FRAME_ID = @frameId
                                            AND COALESCE(message.SEQUENCE_NUMBER, line.SEQUENCE_NUMBER) BETWEEN @startSequence AND @endSequence";
                BindInt64ParamToCommand(command, "@frameId", stackFrame.Id);
                BindInt64ParamToCommand(command, "@startSequence", startSequence);
                BindInt64ParamToCommand(command, "@endSequence", endSequence);
                return whereClause;
            };
            // Captured by readResults and copied into highestSequenceNumber only after the query,
            // because C# does not let an anonymous method use a ref parameter.
            long maxSequence = 0;
            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                var lineRunDictionary = new Dictionary<long, ScriptLineRunDetails>();
                while (reader.Read()) {
                    if (reader["SCRIPT_LINE_RUN_ID"] != DBNull.Value) {
                        var lineId = GetInt64Result(reader, "SCRIPT_LINE_RUN_ID");
                        // The join returns one row per in-window message, so a line can span
                        // several rows; only its first row builds the line and attaches it to the
                        // frame, and later rows only add messages.
                        if (!lineRunDictionary.ContainsKey(lineId)) {
                            var lineNumber = GetIntResult(reader, "LINE_NUMBER");
                            var lineText = (string)reader["LINE_TEXT"];
                            var lineState = GetRunStateResult(reader, "LINE_STATE");
                            var lineStart = GetDateTimeResult(reader, "LINE_START");
                            var lineSequence = GetInt64Result(reader, "LINE_SEQUENCE");
                            if (maxSequence < lineSequence) {
                                maxSequence = lineSequence;
                            }
                            ScriptLineRunDetails lineRun = new ScriptLineRunDetails(stackFrame.Id, lineId, lineSequence, lineNumber, lineText, lineStart, lineState);
                            lineRunDictionary[lineId] = lineRun;
                            stackFrame.AddScriptLineRun(lineRun);
                        }
                        // Null when the row's message columns are NULL, meaning the line has no
                        // message inside the window.
                        var messageRun = GetScriptLineRunMessageDetailsResult(reader);
                        if (messageRun != null) {
                            if (maxSequence < messageRun.SequenceNumber) {
                                maxSequence = messageRun.SequenceNumber;
                            }
                            lineRunDictionary[lineId].AddMessage(messageRun);
                        }
                    }
                }
                return null;
            };

            // readResults returns null; its output goes into stackFrame and maxSequence instead.
            this.PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults);
            if (highestSequenceNumber < maxSequence) {
                highestSequenceNumber = maxSequence;
            }
        }

        private Dictionary<long, long> GetMaxSequenceNumbersForStackFrames(long sessionId) {
            Dictionary<long, long> frameIdsToMaxSequence = new Dictionary<long, long>();
            string commandTextFormat = @"SELECT frame.STACK_FRAME_ID,
                                        MAX(COALESCE(message.SEQUENCE_NUMBER, line.SEQUENCE_NUMBER, frame.SEQUENCE_NUMBER)) MAX_SEQUENCE
                            FROM QAW_PLAYBACK_SESSION pbsession 
                                INNER JOIN QAW_SCRIPT_RUN scriptRun            ON pbsession.PLAYBACK_SESSION_ID = scriptRun.PLAYBACK_SESSION_ID
                                INNER JOIN QAW_STACK_FRAME frame               ON scriptRun.SCRIPT_RUN_ID = frame.SCRIPT_RUN_ID
                                LEFT JOIN QAW_SCRIPT_LINE_RUN line            ON frame.STACK_FRAME_ID = line.STACK_FRAME_ID
                                LEFT JOIN QAW_SCRIPT_LINE_RUN_MESSAGE message ON line.SCRIPT_LINE_RUN_ID = message.SCRIPT_LINE_RUN_ID
                                {0}
                            GROUP BY frame.STACK_FRAME_ID";
            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                string whereClause = @"WHERE pbsession.PLAYBACK_SESSION_ID = @sessionId";
                BindInt64ParamToCommand(command, "@sessionId", sessionId);
                return whereClause;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                while (reader.Read()) {
                    var scriptStackFrameId = GetInt64Result(reader, "STACK_FRAME_ID");
                    var maxSequenceNumber = GetInt64Result(reader, "MAX_SEQUENCE");
                    frameIdsToMaxSequence[scriptStackFrameId] = maxSequenceNumber;
                }
                return frameIdsToMaxSequence;
            };
            // The delegate fills and returns the same dictionary, so the cast only recovers it.
            frameIdsToMaxSequence = (Dictionary<long, long>)PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults);
            return frameIdsToMaxSequence;
        }

        /// <summary>
        /// Builds the update for protocol 3 and later in two stages. One query returns the session
        /// state with the script runs and stack frames up to the window's end; frames whose content
        /// ends before startSequence are dropped using the per-frame maxima. Each kept frame then
        /// gets its lines and messages from AddLineRunsToStackFrame, with one query per frame.
        /// Returns null when the session does not exist or is flagged for removal.
        /// </summary>
        private PlaybackSessionUpdate GetPlaybackSessionDetailsV3(long sessionId, long startSequence, long endSequence) {
            PlaybackSessionUpdate sessionUpdate = null;
            Dictionary<long, long> maxStackFrameSequenceNumbers = GetMaxSequenceNumbersForStackFrames(sessionId);
            long maxSequenceNumber = 0;
            // Highest sequence anywhere in the session's frames; stays 0 when the session has no
            // frames.
            foreach (long maxSeq in maxStackFrameSequenceNumbers.Values) {
                maxSequenceNumber = Math.Max(maxSequenceNumber, maxSeq);
            }
            // The window's end sits in the join conditions, not the WHERE, so the session row
            // still comes back with NULL script columns when nothing is in range, and that row
            // alone creates the update. Rows are ordered by frame sequence, or by script run
            // sequence when a run has no frame in range.
            string commandTextFormat = @"SELECT pbsession.END_TIME SESSION_END, pbsession.RUN_STATE SESSION_STATE,
                                                scriptRun.START_TIME SCRIPT_START, scriptRun.SCRIPT_RUN_ID, scriptRun.SCRIPT_ID, scriptRun.RUN_NUMBER, scriptRun.SEQUENCE_NUMBER SCRIPT_SEQUENCE,
                                                script.SCRIPT_NAME,
                                                frame.STACK_FRAME_ID, frame.DECLARING_SCRIPT_ID, frame.CALLING_SCRIPT_LINE_RUN_ID, frame.STACK_FRAME_NAME, frame.SEQUENCE_NUMBER STACK_FRAME_SEQUENCE
                                            FROM QAW_PLAYBACK_SESSION pbsession
                                                LEFT JOIN QAW_SCRIPT_RUN scriptRun            ON pbsession.PLAYBACK_SESSION_ID = scriptRun.PLAYBACK_SESSION_ID AND scriptRun.SEQUENCE_NUMBER <= @endSequence
                                                LEFT JOIN QAW_SCRIPT script                   ON scriptRun.SCRIPT_ID = script.SCRIPT_ID 
                                                LEFT JOIN QAW_STACK_FRAME frame               ON scriptRun.SCRIPT_RUN_ID = frame.SCRIPT_RUN_ID AND frame.SEQUENCE_NUMBER <= @endSequence
                                             {0}
                                             ORDER BY COALESCE(frame.SEQUENCE_NUMBER, scriptRun.SEQUENCE_NUMBER)";
            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                string whereClause = @"WHERE pbsession.PLAYBACK_SESSION_ID = @sessionId
                                           AND pbsession.MARKED_FOR_REMOVAL = @markedForRemoval";
                // The end is capped at the session's highest frame-level sequence. Example:
                // endSequence 500 with maxSequenceNumber 120 binds 120; with no frames the cap is
                // 0, so only script runs numbered 0 or lower qualify.
                long adjustedEndSequence = Math.Min(endSequence, maxSequenceNumber);
                BindInt64ParamToCommand(command, "@endSequence", adjustedEndSequence);
                BindInt64ParamToCommand(command, "@sessionId", sessionId);
                BindBoolParamToCommand(command, "@markedForRemoval", false);
                return whereClause;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                var scriptContextDictionary = new Dictionary<long, ScriptRunDetails>();
                var stackFrameDictionary = new Dictionary<long, StackFrameDetails>();
                while (reader.Read()) {
                    // The session columns repeat on every row; only the first row builds the
                    // update, seeding it with maxSequenceNumber.
                    if (sessionUpdate == null) {
                        var sessionEnd = GetNullableDateTimeResult(reader, "SESSION_END");
                        var sessionState = GetRunStateResult(reader, "SESSION_STATE");
                        sessionUpdate = new PlaybackSessionUpdate(sessionState, sessionEnd, maxSequenceNumber);
                    }
                    if (reader["SCRIPT_RUN_ID"] != DBNull.Value) {
                        var scriptContextId = GetInt64Result(reader, "SCRIPT_RUN_ID");
                        // A script run repeats on one row per frame; its first row becomes a
                        // context switch, added in row order, and raises NextSequenceNumber to its
                        // sequence when higher. Runs are added even when none of their frames lies
                        // in the window.
                        if (!scriptContextDictionary.ContainsKey(scriptContextId)) {
                            var scriptName = (string)reader["SCRIPT_NAME"];
                            var runNumber = GetIntResult(reader, "RUN_NUMBER");
                            var scriptRunSequence = GetInt64Result(reader, "SCRIPT_SEQUENCE");
                            if (sessionUpdate.NextSequenceNumber < scriptRunSequence) {
                                sessionUpdate.NextSequenceNumber = scriptRunSequence;
                            }
                            ScriptRunDetails scriptContext = new ScriptRunDetails(GetInt64Result(reader, "SCRIPT_ID"), scriptRunSequence, scriptName, runNumber);
                            scriptContextDictionary[scriptContextId] = scriptContext;
                            sessionUpdate.AddContextSwitch(scriptContext);
                        }
                        if (reader["STACK_FRAME_ID"] != DBNull.Value) {
                            var scriptStackFrameId = GetInt64Result(reader, "STACK_FRAME_ID");
                            long stackFrameMaxSequenceNumber;
                            // A frame is taken once, only when the per-frame maxima know its id,
                            // and only when its content reaches startSequence. Example: with
                            // startSequence 50, a frame whose maximum is 42 is skipped, since none
                            // of its lines or messages can lie in the window.
                            if (!stackFrameDictionary.ContainsKey(scriptStackFrameId)
                                && maxStackFrameSequenceNumbers.TryGetValue(scriptStackFrameId, out stackFrameMaxSequenceNumber)
                                && stackFrameMaxSequenceNumber >= startSequence) {
                                var declaringScriptId = GetNullableInt64Result(reader, "DECLARING_SCRIPT_ID");
                                var callingScriptLineRunId = GetNullableInt64Result(reader, "CALLING_SCRIPT_LINE_RUN_ID");
                                var stackFrameSeq = GetInt64Result(reader, "STACK_FRAME_SEQUENCE");
                                if (sessionUpdate.NextSequenceNumber < stackFrameSeq) {
                                    sessionUpdate.NextSequenceNumber = stackFrameSeq;
                                }
                                string stackFrameName = (string)reader["STACK_FRAME_NAME"];
                                StackFrameDetails stackFrame = new StackFrameDetails(scriptStackFrameId, stackFrameName, stackFrameSeq, scriptContextId, declaringScriptId, callingScriptLineRunId, stackFrameMaxSequenceNumber);
                                stackFrameDictionary[scriptStackFrameId] = stackFrame;
                                // The frame's script run was registered on this or an earlier row,
                                // so the dictionary lookup finds it.
                                scriptContextDictionary[scriptContextId].AddStackFrame(stackFrame);
                            }
                        }
                    }
                }
                return sessionUpdate;
            };

            // The delegate fills the captured sessionUpdate and also returns it; a null result
            // means no session row matched.
            sessionUpdate = (PlaybackSessionUpdate)PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults);
            if (sessionUpdate == null) {
                return null;
            }

            // Only ScriptRunDetails entries carry stack frames; other ContextSwitchDetails kinds
            // in the list are passed over.
            foreach (ContextSwitchDetails scriptRun in sessionUpdate.ContextSwitches) {
                if (scriptRun is ScriptRunDetails) {
                    foreach (var frame in ((ScriptRunDetails)scriptRun).StackFrames) {
                        if (frame.MaxSequenceNumber >= startSequence) {
                            long frameHighestSeqNumber = sessionUpdate.NextSequenceNumber;
                            // Each frame's line query stops at the lower of its own maximum and
                            // endSequence; frameHighestSeqNumber starts at the current
                            // NextSequenceNumber so it can only rise.
                            long upperBound = Math.Min(frame.MaxSequenceNumber, endSequence);
                            AddLineRunsToStackFrame(frame, startSequence, upperBound, ref frameHighestSeqNumber);
                            if (sessionUpdate.NextSequenceNumber < frameHighestSeqNumber) {
                                sessionUpdate.NextSequenceNumber = frameHighestSeqNumber;
                            }
                        }
                    }
                }
            }
            // Moves NextSequenceNumber one past the highest value it was raised to above, e.g. 87
            // becomes 88, as the first number the caller has not yet received.
            sessionUpdate.NextSequenceNumber++;
            return sessionUpdate;
        }

        /// <summary>
        /// Reads a protocol-2 session from the _V2 tables in one query. Each row is a script run,
        /// line run and message combination whose most specific sequence lies in the window, sorted
        /// by that sequence, so the loop sees items in recorded order. Context switches are rebuilt
        /// from CONTEXT_SWITCH_NUMBER on line rows and from parent line runs for function calls.
        /// Returns null when the session is missing or flagged for removal, or when nothing lies in
        /// the window, because the WHERE then filters out the session row as well.
        /// </summary>
        private PlaybackSessionUpdate GetPlaybackSessionDetailsV2(long sessionId, long startSequence, long endSequence) {
            PlaybackSessionUpdate sessionUpdate = null;
            // MAX_SEQUENCE is an uncorrelated subquery over the whole session, so it holds the
            // session's highest sequence on every row regardless of the window. The two parent
            // subqueries fetch the start time and sequence of PARENT_SCRIPT_LINE_RUN_ID, or NULL
            // when a line has no parent.
            string commandTextFormat = @"SELECT pbsession.END_TIME SESSION_END, pbsession.RUN_STATE SESSION_STATE,
                                             script.START_TIME SCRIPT_START, script.SCRIPT_RUN_ID, script.SCRIPT_NAME, script.RUN_NUMBER,
                                             line.SCRIPT_LINE_RUN_ID, line.PARENT_SCRIPT_LINE_RUN_ID, line.CONTEXT_SWITCH_NUMBER, line.LINE_NUMBER, line.LINE_TEXT, line.START_TIME LINE_START, line.RUN_STATE LINE_STATE,
                                             message.MESSAGE_TEXT, message.SCRIPT_LINE_RUN_MESSAGE_TYPE,
                                             line.SEQUENCE_NUMBER LINE_SEQUENCE, message.SEQUENCE_NUMBER MESSAGE_SEQUENCE, script.SEQUENCE_NUMBER SCRIPT_SEQUENCE,
                                             COALESCE(message.SEQUENCE_NUMBER, line.SEQUENCE_NUMBER, script.SEQUENCE_NUMBER) ALL_SEQUENCE_NUMBER,
                                             (SELECT parentScript.START_TIME FROM QAW_SCRIPT_LINE_RUN_V2 parentScript WHERE parentScript.SCRIPT_LINE_RUN_ID = line.PARENT_SCRIPT_LINE_RUN_ID) as PSCRIPT_LRUN_STIME,
                                             (SELECT parentScript.SEQUENCE_NUMBER FROM QAW_SCRIPT_LINE_RUN_V2 parentScript WHERE parentScript.SCRIPT_LINE_RUN_ID = line.PARENT_SCRIPT_LINE_RUN_ID) as PSCRIPT_LRUN_SEQNUM,
                                             (SELECT MAX(COALESCE(message.SEQUENCE_NUMBER, line.SEQUENCE_NUMBER, script.SEQUENCE_NUMBER))
                                             FROM QAW_PLAYBACK_SESSION pbsession
                                                LEFT JOIN QAW_SCRIPT_RUN_V2 script               ON pbsession.PLAYBACK_SESSION_ID = script.PLAYBACK_SESSION_ID
                                                LEFT JOIN QAW_SCRIPT_LINE_RUN_V2 line            ON script.SCRIPT_RUN_ID = line.SCRIPT_RUN_ID
                                                LEFT JOIN QAW_SCRIPT_LINE_RUN_MESSAGE_V2 message ON line.SCRIPT_LINE_RUN_ID = message.SCRIPT_LINE_RUN_ID
                                             WHERE pbsession.PLAYBACK_SESSION_ID = @sessionId) MAX_SEQUENCE
                                     FROM QAW_PLAYBACK_SESSION pbsession
                                        LEFT JOIN QAW_SCRIPT_RUN_V2 script               ON pbsession.PLAYBACK_SESSION_ID = script.PLAYBACK_SESSION_ID
                                        LEFT JOIN QAW_SCRIPT_LINE_RUN_V2 line            ON script.SCRIPT_RUN_ID = line.SCRIPT_RUN_ID
                                        LEFT JOIN QAW_SCRIPT_LINE_RUN_MESSAGE_V2 message ON line.SCRIPT_LINE_RUN_ID = message.SCRIPT_LINE_RUN_ID
                                     {0}
                                     ORDER BY ALL_SEQUENCE_NUMBER";
            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                string whereClause = @"WHERE pbsession.PLAYBACK_SESSION_ID = @sessionId
                                           AND pbsession.MARKED_FOR_REMOVAL = @markedForRemoval
                                           AND COALESCE(message.SEQUENCE_NUMBER, line.SEQUENCE_NUMBER, script.SEQUENCE_NUMBER) BETWEEN @startSequence AND @endSequence";
                BindInt64ParamToCommand(command, "@sessionId", sessionId);
                BindBoolParamToCommand(command, "@markedForRemoval", false);
                BindInt64ParamToCommand(command, "@startSequence", startSequence);
                BindInt64ParamToCommand(command, "@endSequence", endSequence);
                return whereClause;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                // Nested by script run id, then run number, then context switch number, so each
                // combination gets one ContextSwitchDetailsV2 that line runs are added to.
                var scriptContextDictionary = new Dictionary<long, Dictionary<int, Dictionary<int, ContextSwitchDetailsV2>>>();
                var scriptLineRunDictionary = new Dictionary<long, ScriptLineRunDetails>();
                // Number of the most recent context switch seen; a script-only row takes the next
                // number after it, and a line row resets it to the line's stored number.
                int lastContextSwitch = 0;
                while (reader.Read()) {
                    if (sessionUpdate == null) {
                        var sessionEnd = GetNullableDateTimeResult(reader, "SESSION_END");
                        var sessionState = GetRunStateResult(reader, "SESSION_STATE");
                        var maxSequenceNumber = GetNullableInt64Result(reader, "MAX_SEQUENCE");
                        sessionUpdate = new PlaybackSessionUpdate(sessionState, sessionEnd, maxSequenceNumber);
                        // NextSequenceNumber counts forward from startSequence and advances only
                        // when a row carries exactly that number, so it stops at the first gap.
                        // Example: startSequence 10 with rows numbered 10, 11 and 13 ends at 12.
                        sessionUpdate.NextSequenceNumber = startSequence;
                    }
                    if (reader["SCRIPT_RUN_ID"] != DBNull.Value) {
                        var scriptRunId = GetInt64Result(reader, "SCRIPT_RUN_ID");
                        if (!scriptContextDictionary.ContainsKey(scriptRunId)) {
                            scriptContextDictionary[scriptRunId] = new Dictionary<int, Dictionary<int, ContextSwitchDetailsV2>>();
                        }
                        var runNumber = GetIntResult(reader, "RUN_NUMBER");
                        var scriptRunSequence = GetInt64Result(reader, "SCRIPT_SEQUENCE");
                        // A script run repeats on many rows but advances the counter at most once,
                        // because after a match the counter has moved past its sequence and never
                        // goes back.
                        if (scriptRunSequence == sessionUpdate.NextSequenceNumber) {
                            sessionUpdate.NextSequenceNumber = sessionUpdate.NextSequenceNumber + 1;
                        }
                        // A NULL line run means the join found no line run for this script run, so
                        // the row stands for the script run itself and opens a new context switch.
                        if (reader["SCRIPT_LINE_RUN_ID"] == DBNull.Value) {
                            if (!scriptContextDictionary[scriptRunId].ContainsKey(runNumber)) {
                                scriptContextDictionary[scriptRunId][runNumber] = new Dictionary<int, ContextSwitchDetailsV2>();
                            }
                            var scriptRunStart = GetDateTimeResult(reader, "SCRIPT_START");
                            string scriptName = (string)reader["SCRIPT_NAME"];
                            int contextSwitchNumber = ++lastContextSwitch;
                            ContextSwitchDetailsV2 scriptRunContext = new ContextSwitchDetailsV2(scriptRunSequence, contextSwitchNumber, scriptName, runNumber);
                            scriptContextDictionary[scriptRunId][runNumber][contextSwitchNumber] = scriptRunContext;
                            sessionUpdate.AddContextSwitch(scriptRunContext);
                        }
                        else {
                            var scriptLinerunId = GetInt64Result(reader, "SCRIPT_LINE_RUN_ID");
                            if (!scriptLineRunDictionary.ContainsKey(scriptLinerunId)) {
                                // Only the first row of a line run builds it; the line's stored
                                // context switch number picks the switch it joins and becomes
                                // lastContextSwitch.
                                var contextSwitchNumber = GetIntResult(reader, "CONTEXT_SWITCH_NUMBER");
                                lastContextSwitch = contextSwitchNumber;
                                var parentScriptLinerunId = GetNullableInt64Result(reader, "PARENT_SCRIPT_LINE_RUN_ID");
                                if (!scriptContextDictionary[scriptRunId].ContainsKey(runNumber)) {
                                    scriptContextDictionary[scriptRunId][runNumber] = new Dictionary<int, ContextSwitchDetailsV2>();
                                }
                                if (!scriptContextDictionary[scriptRunId][runNumber].ContainsKey(contextSwitchNumber)) {
                                    ContextSwitchDetailsV2 contextSwitch = null;
                                    // A line run with a parent opens a function context switch
                                    // stamped with the parent line's sequence and start time from
                                    // the subqueries; without a parent the switch belongs to the
                                    // script run itself.
                                    if (parentScriptLinerunId != null) {
                                        var parentScriptStarted = GetDateTimeResult(reader, "PSCRIPT_LRUN_STIME");
                                        contextSwitch = new FunctionContextSwitchDetails(GetInt64Result(reader, "PSCRIPT_LRUN_SEQNUM"), contextSwitchNumber, parentScriptStarted);
                                    }
                                    else {
                                        var scriptRunStart = GetDateTimeResult(reader, "SCRIPT_START");
                                        string scriptName = (string)reader["SCRIPT_NAME"];
                                        contextSwitch = new ContextSwitchDetailsV2(scriptRunSequence, contextSwitchNumber, scriptName, runNumber);
                                    }
                                    scriptContextDictionary[scriptRunId][runNumber][contextSwitchNumber] = contextSwitch;
                                    sessionUpdate.AddContextSwitch(contextSwitch);
                                }
                                var lineDetails = GetScriptLineRunDetailsResult(reader, null);
                                
                                if (lineDetails.SequenceNumber == sessionUpdate.NextSequenceNumber) {
                                    sessionUpdate.NextSequenceNumber = sessionUpdate.NextSequenceNumber + 1;
                                }
                                scriptLineRunDictionary[scriptLinerunId] = lineDetails;
                                scriptContextDictionary[scriptRunId][runNumber][contextSwitchNumber].AddScriptLineRun(lineDetails);
                            }
                            // Each row carries at most one message, which is added to the line run
                            // built on that line's first row.
                            var messageRun = GetScriptLineRunMessageDetailsResult(reader);
                            if (messageRun != null) {
                                if (messageRun.SequenceNumber == sessionUpdate.NextSequenceNumber) {
                                    sessionUpdate.NextSequenceNumber = sessionUpdate.NextSequenceNumber + 1;
                                }
                                scriptLineRunDictionary[scriptLinerunId].AddMessage(messageRun);
                            }
                        }
                    }
                }
                return sessionUpdate;
            };

            sessionUpdate = (PlaybackSessionUpdate)PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults);
            return sessionUpdate;
        }

        /// <summary>
        /// Lists every host that has a session, flagged for removal or not, sorted by name. A NULL
        /// HOST_NAME would make the string cast throw.
        /// </summary>
        public string[] GetDistinctHostNames() {
            string getDistinctHostNamesSql = "SELECT DISTINCT HOST_NAME FROM QAW_PLAYBACK_SESSION ORDER BY HOST_NAME";

            // Returns an empty clause, and the SQL has no {0} placeholder, so String.Format leaves
            // the text unchanged.
            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                return String.Empty;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                List<string> hostNamesList = new List<string>();

                while (reader.Read()) {
                    string hostName = (string)reader["HOST_NAME"];
                    hostNamesList.Add(hostName);
                }

                return hostNamesList.ToArray();
            };

            return (string[])PerformReadOnlySqlQuery(getDistinctHostNamesSql, getWhereClauseAndBindParameters, readResults);
        }

            
        /// <summary>
        /// String.Equals compares ordinally and case-sensitively. A stored password that is NULL or
        /// empty matches a null or empty argument; otherwise the two strings must be equal.
        /// </summary>
        public bool IsDataRemovalPassword(string passwordToCheck) {
            string dataRemovalPassword = GetDataRemovalPassword();

            bool isDataRemovalPassword = false;

            if (String.IsNullOrEmpty(dataRemovalPassword) && String.IsNullOrEmpty(passwordToCheck)) {
                isDataRemovalPassword = true;
            } else if (String.Equals(dataRemovalPassword, passwordToCheck)) {
                isDataRemovalPassword = true;
            }

            return isDataRemovalPassword;
        }

        /// <summary>
        /// Decodes DATA_REMOVAL_PASSWORD from the first row of QAW_DB_VERSION. Returns an empty
        /// string when the table has no row or the column is NULL, which IsDataRemovalPassword
        /// treats as no password set.
        /// </summary>
        private string GetDataRemovalPassword() {
            string getDataRemovalPasswordSql = "SELECT DATA_REMOVAL_PASSWORD FROM QAW_DB_VERSION";

            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                return String.Empty;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                string dataRemovalPassword = String.Empty;

                if (reader.Read()) {
                    object dataRemovalPasswordEncodedObject = reader["DATA_REMOVAL_PASSWORD"];

                    if (dataRemovalPasswordEncodedObject == DBNull.Value)
                        dataRemovalPassword = String.Empty;
                    else
                        dataRemovalPassword = PasswordEncoder.AlreliaDecodePassword((String)dataRemovalPasswordEncodedObject);
                }

                return dataRemovalPassword;
            };

            return (string)PerformReadOnlySqlQuery(getDataRemovalPasswordSql, getWhereClauseAndBindParameters, readResults);
        }

        /// <summary>
        /// Returns true if the password in the database matches <paramref name="existingPassword"/>;
        /// otherwise returns false.
        /// </summary>
        /// <param name="existingPassword"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public bool ChangeDataRemovalPassword(string existingPassword, string newPassword) {
            // Returns false without touching the database when existingPassword does not match. A
            // null or empty newPassword stores NULL, after which empty input passes the password
            // check. The UPDATE has no WHERE; success is reported only when it changed exactly one
            // row. Database errors are logged and rethrown.
            bool isPasswordChanged = false;

            int startTicks = Environment.TickCount;
            string commandText = "UPDATE QAW_DB_VERSION SET DATA_REMOVAL_PASSWORD = @encryptedDataRemovalPassword";

            if (IsDataRemovalPassword(existingPassword)) {
                string encodedNewPassword = null;

                if (!String.IsNullOrEmpty(newPassword))
                    encodedNewPassword = PasswordEncoder.AlreliaEncodePassword(newPassword);

                try {
                    //try catch finally the connection and the transaction are both disposed promptly.
                    using (DbConnection connection = Connect()) {
                        using (DbTransaction transaction = connection.BeginTransaction()) {
                            using (DbCommand command = transaction.Connection.CreateCommand()) {
                                command.CommandText = FormatSql(commandText);
                                command.Transaction = transaction;

                                BindLongStringParamToCommand(command, "@encryptedDataRemovalPassword", encodedNewPassword);

                                if (command.ExecuteNonQuery() == 1)
                                    isPasswordChanged = true;
                            }

                            transaction.Commit();
                        }
                    }

                    LogQuery(commandText, startTicks);
                } catch (Exception e) {
                    LogQueryPlusException(commandText, startTicks, e);
                    throw;
                }
            }

            return isPasswordChanged;
        }

        /// <summary>
        /// Returns summaries of sessions not flagged for removal, newest START_TIME first. The
        /// filter collection adds its own WHERE fragment and parameters using the 'pbsession'
        /// alias. A CountFilter in it is applied while reading, not in SQL, so the reader stops
        /// after Count rows of the sorted result and returns the newest Count sessions.
        /// </summary>
        public PlaybackSessionSummary[] GetPlaybackSessionSummaries(SessionFilterCollection filter) {
            string getSessionSummaryListSql = @"SELECT pbsession.PLAYBACK_SESSION_ID, pbsession.PLAYBACK_SESSION_NAME, pbsession.PLAYBACK_SESSION_TYPE, pbsession.START_TIME, pbsession.END_TIME, pbsession.RUN_STATE, pbsession.HOST_NAME
                                             FROM QAW_PLAYBACK_SESSION pbsession {0}ORDER BY START_TIME DESC";

            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) { 
                    // The trailing space separates this text from the AND that may follow and from
                    // ORDER BY, which the format places directly after {0}.
                    string whereClause = "WHERE pbsession.MARKED_FOR_REMOVAL = @markedForRemoval ";
                    BindBoolParamToCommand(command, "@markedForRemoval", false);
                    if (filter != null) {
                        string filterWhereClause = filter.GetWhereClauseAndBindParameters(this, command, "pbsession");
                        if (!String.IsNullOrEmpty(filterWhereClause)) {
                            whereClause += "AND " + filterWhereClause;
                        }
                    }
                    return whereClause;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                CountFilter countFilter = null;
                if (filter != null) {
                    countFilter = filter.GetFilterByType<CountFilter>();
                }

                List<PlaybackSessionSummary> playbackSessions = new List<PlaybackSessionSummary>();
                // With a CountFilter of 0 the loop ends at once and the result is empty; without
                // one every row is read.
                while (reader.Read() && (countFilter == null || playbackSessions.Count < countFilter.Count)) {
                    var sessionId = GetInt64Result(reader, "PLAYBACK_SESSION_ID");
                    var sessionName = GetNullableStringResult(reader, "PLAYBACK_SESSION_NAME");
                    var sessionType = GetPlaybackSessionTypeResult(reader, "PLAYBACK_SESSION_TYPE");
                    var sessionStartTime = GetDateTimeResult(reader, "START_TIME");
                    var sessionEndTime = GetNullableDateTimeResult(reader, "END_TIME");
                    var runState = GetRunStateResult(reader, "RUN_STATE");
                    var hostName = (string)reader["HOST_NAME"];
                    var sessionSummary = new PlaybackSessionSummary(sessionId, sessionName, sessionType, hostName,
                                                                    sessionStartTime, sessionEndTime, runState);
                    playbackSessions.Add(sessionSummary);
                }

                return playbackSessions.ToArray();
            };

            return (PlaybackSessionSummary[])PerformReadOnlySqlQuery(getSessionSummaryListSql, getWhereClauseAndBindParameters, readResults);
        }

        /// <summary>
        /// Flags the given sessions only when the password matches; a wrong password returns 0, the
        /// same as when no row matched, and raises nothing.
        /// </summary>
        public int RemoveSessions(long[] sessionIds, string dataRemovalPassword) {
            int numberOfRowsEffected = 0;

            if (IsDataRemovalPassword(dataRemovalPassword)) {
                numberOfRowsEffected = RemoveSessionsInternal(sessionIds);
            } 

            return numberOfRowsEffected;
        }

        /// <summary>
        /// Flags rows instead of deleting them: flagged sessions drop out of the queries that
        /// filter on MARKED_FOR_REMOVAL at once, and the removal worker is then woken to delete
        /// them. The update commits in one transaction, exceptions go to the caller, and ids that
        /// do not exist add nothing to the returned count.
        /// </summary>
        internal int RemoveSessionsInternal(IList<long> sessionIds) {
            int numberOfRowsEffected = 0;

            using (DbConnection connection = Connect()) {
                using (DbTransaction transaction = connection.BeginTransaction()) {
                    using (DbCommand command = transaction.Connection.CreateCommand()) {
                        command.Transaction = transaction;

                        string commandTextFormat = @"UPDATE QAW_PLAYBACK_SESSION SET MARKED_FOR_REMOVAL = @markedForRemoval WHERE PLAYBACK_SESSION_ID ";
                        // Example: ids {7, 9} append 'IN (@sessionId0, @sessionId1) ' and bind
                        // both values; an empty list appends 'IN () '.
                        commandTextFormat += GenerateAndBindInt64InParameters(command, sessionIds, "@sessionId");
                        command.CommandText = FormatSql(commandTextFormat);

                        BindBoolParamToCommand(command, "@markedForRemoval", true);

                        numberOfRowsEffected = command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
            }

            // The worker is woken only when at least one row was flagged.
            if (numberOfRowsEffected > 0)
                dataRemovalWorker.DeleteSessionsAsync();

            return numberOfRowsEffected;
        }

        /// <summary>
        /// Returns the smallest id flagged for removal, or null when none is flagged, because MIN
        /// over no rows yields one row holding NULL.
        /// </summary>
        internal Int64? GetNextPlaybackSessionToDelete() {
            string commandTextFormat = @"SELECT MIN(PLAYBACK_SESSION_ID) as NEXT_SESSION_ID
                                             FROM QAW_PLAYBACK_SESSION {0}";

            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                string whereClause = "WHERE MARKED_FOR_REMOVAL = @markedForRemoval";
                BindBoolParamToCommand(command, "@markedForRemoval", true);
                return whereClause;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                Int64? playbackSessionId = null;

                if (reader.Read()) {
                    playbackSessionId = GetNullableInt64Result(reader, "NEXT_SESSION_ID");
                }

                return playbackSessionId;
            };

            return PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults) as Int64?;
        }

        /// <summary>
        /// Sets INACTIVE every session the active-lines cache reports as quiet since the cutoff,
        /// then moves those sessions' cached lines into the last-lines cache so
        /// GetLastLinesForPlaybackSession still finds them. Errors are logged and swallowed; the
        /// cache moves run only after the commit, so a failed update leaves both caches as they
        /// were.
        /// </summary>
        internal void UpdatePlaybackSessionRunStatesBasedOnInactivity() {
            // The cutoff is in UTC; a call at 14:00 UTC uses 13:30 UTC with the 30-minute timeout.
            DateTime cutOffTime = DateTime.UtcNow.AddMinutes(-INACTIVITY_TIMEOUT_MINUTES);
            long[] sessionsToMarkAsInactive = activeLinesCache.GetPlaybackSessionsToMarkAsInactive(cutOffTime);

            if (sessionsToMarkAsInactive.Length > 0) {
                string commandText = @"UPDATE QAW_PLAYBACK_SESSION SET RUN_STATE = @inactive 
                                                                        WHERE PLAYBACK_SESSION_ID ";
                var startTicks = Environment.TickCount;
                try {
                    using (DbConnection connection = Connect()) {
                        using (DbTransaction transaction = connection.BeginTransaction()) {
                            if (sessionsToMarkAsInactive.Length > 0) {
                                using (DbCommand command = transaction.Connection.CreateCommand()) {
                                    command.Transaction = transaction;
                                    commandText += GenerateAndBindInt64InParameters(command, sessionsToMarkAsInactive, "@sessionId");
                                    commandText = FormatSql(commandText);
                                    command.CommandText = commandText;

                                    BindRunStateParamToCommand(command, "@inactive", RunState.INACTIVE);

                                    command.ExecuteNonQuery();
                                }
                            }

                            transaction.Commit();
                        }
                    }
                    foreach (long playbackSessionId in sessionsToMarkAsInactive) {
                        ScriptLineRunDetails[] lastLineList = activeLinesCache.RemoveFromCache(playbackSessionId);
                        if (lastLineList != null) {
                            lastLinesCache.AddToCache(playbackSessionId, lastLineList);
                        }
                    }

                } catch (Exception e) {
                    LogQueryPlusException(commandText, startTicks, e);
                }
            }
        }

        /// <summary>
        /// Sets a session ACTIVE inside the caller's transaction, so the change commits or rolls
        /// back with the caller's writes. Errors are logged and not rethrown, and the command is
        /// disposed either way.
        /// </summary>
        public void MarkSessionAsActive(DbTransaction transaction, long sessionId) {
            using (var command = transaction.Connection.CreateCommand()) {
                string commandText = FormatSql(@"UPDATE QAW_PLAYBACK_SESSION SET RUN_STATE = @active 
                            WHERE PLAYBACK_SESSION_ID = @sessionId");
                var startTicks = Environment.TickCount;
                try {
                    command.Transaction = transaction;
                    command.CommandText = commandText;
                    BindInt64ParamToCommand(command, "@sessionId", sessionId);
                    BindRunStateParamToCommand(command, "@active", RunState.ACTIVE);
                    command.ExecuteNonQuery();
                } catch (Exception e) {
                    LogQueryPlusException(commandText, startTicks, e);
                }
            }
        }

        #endregion
	
	    #region Playback Session Removal
	    /// <summary>
	    /// Deletes the session row in its own transaction and reports true only when exactly one
	    /// row was removed. Errors are logged and swallowed, returning false.
	    /// </summary>
	    internal bool DeletePlaybackSession(long playbackSessionId) {
            const string deleteSessionSql = @"DELETE FROM QAW_PLAYBACK_SESSION WHERE PLAYBACK_SESSION_ID = @playbackSessionId";
            bool isSessionRemoved = false;

            int startTicks = Environment.TickCount;
            string commandText = deleteSessionSql;

            try {
                //try catch finally the connection and transaction are both disposed promptly.
                using (DbConnection connection = Connect()) {
                    using (DbTransaction transaction = connection.BeginTransaction()) {
                        using (DbCommand command = transaction.Connection.CreateCommand()) {
                            command.CommandText = FormatSql(commandText);
                            command.Transaction = transaction;

                            BindInt64ParamToCommand(command, "@playbackSessionId", playbackSessionId);

                            if (command.ExecuteNonQuery() == 1)
                                isSessionRemoved = true;
                        }

                        transaction.Commit();
                    }
                }

                LogQuery(commandText, startTicks);
            } catch (Exception e) {
                LogQueryPlusException(commandText, startTicks, e);
            }

            return isSessionRemoved;
        }

        #endregion
	
	    #region Methods For Reading Data From The Database

        /// <summary>
        /// Runs one SELECT with retries. Each attempt opens a new connection and command, lets
        /// getWhereClauseAndBindParameters bind parameters on that command and return the clause,
        /// puts the clause into the format's {0}, and hands the open reader to readResults. Both
        /// delegates therefore run again on every retry, and anything they capture and change is
        /// changed again. No transaction is used; the final error is logged with the query and
        /// rethrown.
        /// </summary>
        private T PerformReadOnlySqlQuery<T>(string commandTextFormat, Func<DbCommand, string> getWhereClauseAndBindParameters, Func<DbDataReader, T> readResults) {
            T results = default(T);
            bool shouldTryAgain = true;
            int atemptCount = 0;

            string commandText = String.Empty;

            int startTicks = Environment.TickCount;
            while (shouldTryAgain) {
                shouldTryAgain = false;

                try {
                    // Reset on each attempt so the logged elapsed time covers only the last
                    // attempt.
                    startTicks = Environment.TickCount;

                    //try catch finally the connection, the command, and the reader are all disposed promptly.
                    using (DbConnection connection = ProviderFactory.CreateConnection()) {
                        connection.ConnectionString = connectionString;
                        connection.Open();

                        using (DbCommand command = connection.CreateCommand()) {
                            // In seconds: a read may run up to two minutes before the provider
                            // times it out.
                            command.CommandTimeout = 120;
                            // Called before the text is built because it both binds parameters on
                            // this command and supplies the clause.
                            string whereClause = getWhereClauseAndBindParameters(command);

                            commandText = String.Empty;

                            if (serverType == DatabaseServerType.SQLITE)
                                commandText += "PRAGMA case_sensitive_like = true;\n";

                            commandText += String.Format(commandTextFormat, whereClause);

                            command.CommandText = FormatSql(commandText);

                            // readResults must finish all reading inside this call, since the
                            // reader and connection are disposed as soon as it returns.
                            using (DbDataReader reader = command.ExecuteReader()) {
                                results = readResults(reader);
                            }
                        }
                    }

                    LogQuery(commandText, startTicks);
                } catch (Exception e) {
                    atemptCount++;
                    shouldTryAgain = ShouldTryAgain(e, atemptCount);

                    if (!shouldTryAgain) {
                        LogQueryPlusException(commandText, startTicks, e);
                        throw;
                    }
                }
            }

            return results;
        }
        #endregion

        #region Internal Methods

        internal DbProviderFactory ProviderFactory {
            get {
                return providerFactory;
            }
        }

        internal string DbScriptsDirPath {
            get {
                return dbScriptsDirPath;
            }
        }

        /// <summary>
        /// The caller of this method is responsible for disposing of the DbConnection returned by this method.  This is meant to be used with a using statement.
        /// 
        /// <code>
        /// using(DbConnection connection = connection.Connect()) {
        ///     //  ...
        /// }
        /// </code>
        /// </summary>
        /// <returns></returns>
        internal DbConnection Connect() {
            // If creating, configuring or opening the connection fails, the partly built
            // connection is disposed before the exception is rethrown, so callers only dispose a
            // connection they actually received.
            DbConnection connection = null;

            try {
                connection = ProviderFactory.CreateConnection();
                connection.ConnectionString = connectionString;
                connection.Open();
            } catch (Exception) {
                if (connection != null)
                    connection.Dispose();

                throw;
            }

            return connection;
        }

        /// <summary>
        /// Pre-increments under the counter's own lock, so concurrent callers each get a distinct,
        /// increasing id. Example: once InitializeNextIds finds 41 in QAW_PLAYBACK_SESSION, the
        /// first call returns 42. Counters never go back, so an id drawn for a write that is later
        /// rolled back is not handed out again.
        /// </summary>
        internal Int64 GetNextPlaybackSessionId() {
            lock (nextPlaybackSessionIdLock) {
                nextPlaybackSessionId++;
                return nextPlaybackSessionId;
            }
        }

        /// <summary>
        /// Same pattern, seeded from the maximum of QAW_LOAD_TEST.
        /// </summary>
        internal Int64 GetNextLoadTestId() {
            lock (nextLoadTestIdLock) {
                nextLoadTestId++;
                return nextLoadTestId;
            }
        }

        internal Int64 GetNextScriptId() {
            lock (nextScriptIdLock) {
                nextScriptId++;
                return nextScriptId;
            }
        }

        /// <summary>
        /// Seeded with the larger of the QAW_SCRIPT_RUN and QAW_SCRIPT_RUN_V2 maxima, so new ids
        /// stay above the ids in both tables.
        /// </summary>
        internal Int64 GetNextScriptRunId() {
            lock (nextScriptRunIdLock) {
                nextScriptRunId++;
                return nextScriptRunId;
            }
        }

        internal Int64 GetNextStackFrameId() {
            lock (nextStackFrameIdLock) {
                nextStackFrameId++;
                return nextStackFrameId;
            }
        }

        /// <summary>
        /// Seeded with the larger of the QAW_SCRIPT_LINE_RUN and QAW_SCRIPT_LINE_RUN_V2 maxima.
        /// </summary>
        internal Int64 GetNextScriptLineRunId() {
            lock (nextScriptLineRunIdLock) {
                nextScriptLineRunId++;
                return nextScriptLineRunId;
            }
        }

        internal Int64 GetNextScriptLineRunMessageId() {
            lock (nextScriptLineRunMessageIdLock) {
                nextScriptLineRunMessageId++;
                return nextScriptLineRunMessageId;
            }
        }

        #endregion

        #region Internal Methods For Writing To The Database

        /// <summary>
        /// On Oracle every '@' in the text becomes ':', including any '@' inside string literals;
        /// on the other servers the text passes through unchanged.
        /// </summary>
        internal string FormatSql(string sql) {
            string formattedSql = sql;

            if (serverType == DatabaseServerType.ORACLE && sql != null)
                formattedSql = sql.Replace(PARAMPREFIX_SQLITE, PARAMPREFIX_ORACLE);

            return formattedSql;
        }

        /// <summary>
        /// The Bind helpers share one pattern: create a parameter on the command, rename it for the
        /// server through FormatParameter, set the value and add it. The name must match the marker
        /// in the SQL after FormatSql, and both methods translate '@' the same way.
        /// </summary>
        internal void BindInt64ParamToCommand(DbCommand command, string paramName, Int64 paramValue) {
            DbParameter param = command.CreateParameter();
            param.ParameterName = FormatParameter(paramName);
            param.Value = paramValue;
            command.Parameters.Add(param);
        }

        /// <summary>
        /// Null is sent as DBNull.Value, the ADO.NET value for SQL NULL.
        /// </summary>
        internal void BindNullableInt64ParamToCommand(DbCommand command, string paramName, Int64? paramValue) {
            DbParameter param = command.CreateParameter();
            param.ParameterName = FormatParameter(paramName);

            if (paramValue != null)
                param.Value = paramValue.Value;
            else
                param.Value = DBNull.Value;

            command.Parameters.Add(param);
        }

        /// <summary>
        /// Null becomes NULL, and longer text is cut to its first 1024 characters; a 1500-character
        /// string is stored as its first 1024.
        /// </summary>
        internal void BindLongStringParamToCommand(DbCommand command, string paramName, string paramValue) {
            DbParameter param = command.CreateParameter();
            param.ParameterName = FormatParameter(paramName);

            if (paramValue == null)
                param.Value = DBNull.Value;
            else if (paramValue.Length > LENGTH_LONGSTRING)
                param.Value = paramValue.Substring(0, LENGTH_LONGSTRING);
            else
                param.Value = paramValue;

            command.Parameters.Add(param);
        }

        /// <summary>
        /// Same rules as the long-string binder, with a 256-character limit.
        /// </summary>
        internal void BindShortStringParamToCommand(DbCommand command, string paramName, string paramValue) {
            DbParameter param = command.CreateParameter();
            param.ParameterName = FormatParameter(paramName);

            if (paramValue == null)
                param.Value = DBNull.Value;
            else if (paramValue.Length > LENGTH_SHORTSTRING)
                param.Value = paramValue.Substring(0, LENGTH_SHORTSTRING);
            else
                param.Value = paramValue;

            command.Parameters.Add(param);
        }

        /// <summary>
        /// The only binder here that sets DbType, fixing the parameter as DateTime instead of
        /// leaving the provider to infer it from the value.
        /// </summary>
        internal void BindDateTimeParamToCommand(DbCommand command, string paramName, DateTime paramValue) {
            DbParameter param = command.CreateParameter();
            param.DbType = DbType.DateTime;
            param.ParameterName = FormatParameter(paramName);
            param.Value = paramValue;
            command.Parameters.Add(param);
        }

        /// <summary>
        /// Binds SQL NULL without setting a DbType.
        /// </summary>
        internal void BindNullDateTimeParamToCommand(DbCommand command, string paramName) {
            DbParameter param = command.CreateParameter();
            param.ParameterName = FormatParameter(paramName);
            param.Value = DBNull.Value;
            command.Parameters.Add(param);
        }

        /// <summary>
        /// Enum values travel as their Int16 numbers, which GetEnumResult parses back from the
        /// column's text.
        /// </summary>
        internal void BindRunStateParamToCommand(DbCommand command, string paramName, RunState runState) {
            BindInt16ParamToCommand(command, paramName, (short)runState);
        }

        private void BindMessageTypeParmToCommand(DbCommand command, string paramName, MessageType messageType) {
            BindInt16ParamToCommand(command, paramName, (short)messageType);
        }

        internal void BindInt16ParamToCommand(DbCommand command, string paramName, Int16 paramValue) {
            DbParameter param = command.CreateParameter();
            param.ParameterName = FormatParameter(paramName);
            param.Value = paramValue;
            command.Parameters.Add(param);
        }

        internal void BindInt32ParamToCommand(DbCommand command, string paramName, Int32 paramValue) {
            DbParameter param = command.CreateParameter();
            param.ParameterName = FormatParameter(paramName);
            param.Value = paramValue;
            command.Parameters.Add(param);
        }

        internal void BindBoolParamToCommand(DbCommand command, string paramName, bool paramValue) {
            DbParameter param = command.CreateParameter();
            param.ParameterName = FormatParameter(paramName);
            param.Value = paramValue;
            command.Parameters.Add(param);
        }

        internal void BindNullableBoolParamToCommand(DbCommand command, string paramName, bool? paramValue) {
            DbParameter param = command.CreateParameter();
            param.ParameterName = FormatParameter(paramName);

            if (paramValue != null)
                param.Value = paramValue.Value;
            else
                param.Value = DBNull.Value;

            command.Parameters.Add(param);
        }
		
	    /// <summary>
	    /// String binder with a 38-character cap; null becomes NULL.
	    /// </summary>
	    internal void BindHelixALMGuidToCommand(DbCommand command, string paramName, string paramValue) {
		    var param = command.CreateParameter();
            param.ParameterName = FormatParameter(paramName);

            if (paramValue == null)
                param.Value = DBNull.Value;
            else if (paramValue.Length > LENGTH_TTGUIDSTRING)
                param.Value = paramValue.Substring(0, LENGTH_TTGUIDSTRING);
            else
                param.Value = paramValue;

            command.Parameters.Add(param);
	    }

        internal void BindNullableHelixALMRecordIdToCommand(DbCommand command, string paramName, int? paramValue) {
            var param = command.CreateParameter();
            param.ParameterName = FormatParameter(paramName);

            if (paramValue != null) 
                param.Value = paramValue.Value;
            else
                param.Value = DBNull.Value;

            command.Parameters.Add(param);
        }

        /// <summary>
        /// Builds an 'IN (...)' list with one short-string parameter per value, named prefix plus
        /// index. Unlike the numeric versions it returns an empty string for a null or empty array,
        /// so the caller's SQL then has no IN list at all.
        /// </summary>
        internal string GenerateAndBindStringInParameters(DbCommand command, string[] inParameters, string parameterPrefix) {
            StringBuilder whereClause = new StringBuilder();

            if (inParameters != null && inParameters.Length != 0) {
                int index = 0;
                whereClause.Append("IN (");
                string param = parameterPrefix + index;
                whereClause.Append(param);
                BindShortStringParamToCommand(command, param, inParameters[index]);
                for (index = 1; index < inParameters.Length; index++) {
                    whereClause.Append(", ");
                    param = parameterPrefix + index;
                    whereClause.Append(param);
                    BindShortStringParamToCommand(command, param, inParameters[index]);
                }
                whereClause.Append(") ");
            }

            return whereClause.ToString();
        }

        /// <summary>
        /// Builds 'IN (p0, p1, ...) ' and binds each value as Int64 under prefix plus index; a null
        /// or empty list still yields 'IN () '.
        /// </summary>
        internal string GenerateAndBindInt64InParameters(DbCommand command, IList<Int64> inParameters, string parameterPrefix) {
            StringBuilder whereClause = new StringBuilder();

            whereClause.Append("IN (");

            if (inParameters != null && inParameters.Count > 0) {
                int index = 0;

                string param = parameterPrefix + index;
                whereClause.Append(param);
                BindInt64ParamToCommand(command, param, inParameters[index]);

                for (index = 1; index < inParameters.Count; index++) {
                    whereClause.Append(", ");

                    param = parameterPrefix + index;
                    whereClause.Append(param);
                    BindInt64ParamToCommand(command, param, inParameters[index]);
                }
            }

            whereClause.Append(") ");

            return whereClause.ToString();
        }

        /// <summary>
        /// Int16 form of GenerateAndBindInt64InParameters, with the same output for an empty list.
        /// </summary>
        internal string GenerateAndBindInt16InParameters(DbCommand command, IList<Int16> inParameters, string parameterPrefix) {
            StringBuilder whereClause = new StringBuilder();

            whereClause.Append("IN (");

            if (inParameters != null && inParameters.Count > 0) {
                int index = 0;

                string param = parameterPrefix + index;
                whereClause.Append(param);
                BindInt16ParamToCommand(command, param, inParameters[index]);

                for (index = 1; index < inParameters.Count; index++) {
                    whereClause.Append(", ");

                    param = parameterPrefix + index;
                    whereClause.Append(param);
                    BindInt16ParamToCommand(command, param, inParameters[index]);
                }
            }

            whereClause.Append(") ");

            return whereClause.ToString();
        }

        /// <summary>
        /// Runs every command in one transaction, and only if the table exists. If any command
        /// fails, the exception propagates and disposing the uncommitted transaction rolls back the
        /// earlier commands. Foreign key checks are off on this connection, as the SQLite table
        /// rebuilds expect: a renamed table that still has child rows is dropped.
        /// </summary>
        internal void RunCommandsIfTableExists(string tableName, IEnumerable<string> commands) {
            using (DbConnection connection = Connect()) {
                if (TableExists(connection, tableName)) {
                    using (DbCommand command = connection.CreateCommand()) {
                        // Sent before BeginTransaction because SQLite ignores a foreign_keys
                        // change made inside a transaction. This statement bypasses FormatSql and
                        // is sent whatever the server type.
                        command.CommandText = "PRAGMA foreign_keys = OFF";
                        command.ExecuteNonQuery();
                    }
                    using (DbTransaction transaction = connection.BeginTransaction()) {
                        foreach (string commandText in commands) {
                            using (DbCommand command = transaction.Connection.CreateCommand()) {
                                command.Transaction = transaction;
                                command.CommandText = FormatSql(commandText);
                                command.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();
                    }
                }
            }
        }
        #endregion

        #region Methods For Reading From The Database
        /// <summary>
        /// NULL, or a value of a type GetNullableInt64Result does not convert, yields defaultValue.
        /// </summary>
        private static Int64 GetInt64DefaultResult(DbDataReader reader, string columnName, Int64 defaultValue) {
            Int64 resultValue = defaultValue;
            Int64? result = GetNullableInt64Result(reader, columnName);
            if (result != null) {
                resultValue = result.Value;
            }
            return resultValue;
        }

        /// <summary>
        /// Calls .Value on the nullable read, so a NULL or unconverted column throws
        /// InvalidOperationException.
        /// </summary>
        private static Int64 GetInt64Result(DbDataReader reader, string columnName) {
            return GetNullableInt64Result(reader, columnName).Value;
        }

        /// <summary>
        /// Accepts Int64, decimal (ToInt64 throws OverflowException outside the Int64 range), Int32
        /// and Int16; any other type, such as a string, returns null as if the column were NULL.
        /// </summary>
        internal static Int64? GetNullableInt64Result(DbDataReader reader, string columnName) {
            Int64? columnValue = null;

            object value = reader[columnName];

            if (value != DBNull.Value) {
                if (value is Int64) {
                    columnValue = (Int64)value;
                } else if (value is decimal) {
                    decimal decimalValue = (decimal)value;
                    columnValue = decimal.ToInt64(decimalValue);
                } else if (value is Int32) {
                    columnValue = (Int32)value;
                } else if (value is Int16) {
                    columnValue = (Int16)value;
                }
            }


            return columnValue;
        }

        /// <summary>
        /// An Int64 cast to int keeps only the low 32 bits in C#'s default unchecked context, while
        /// decimal goes through ToInt32, which throws when out of range. Any other type is unboxed
        /// as Int32, so a NULL column (DBNull) throws InvalidCastException.
        /// </summary>
        private static int GetIntResult(DbDataReader reader, string columnName) {
            int resultValue = 0;
            object value = reader[columnName];
            if (value is Int64) {
                resultValue = (int)(Int64)value;
            } else if (value is Int16) {
                resultValue = (Int16)value;
            } else if (value is decimal) {
                resultValue = decimal.ToInt32((decimal)value);
            }
            else {
                resultValue = (Int32)value;
            }
            return resultValue;
        }

        /// <summary>
        /// Unlike GetIntResult it never throws on NULL: DBNull and unknown types leave
        /// defaultValue, which GetLoadTestPlaybackSessionDetails uses when the LEFT JOIN finds no
        /// load-test row.
        /// </summary>
        private static int GetIntDefaultResult(DbDataReader reader, string columnName, int defaultValue) {
            int resultValue = defaultValue;
            object value = reader[columnName];
            if (value is Int32) {
                resultValue = (Int32)value;
            }
            else if (value is Int64) {
                resultValue = (int)(Int64)value;
            }
            else if (value is Int16) {
                resultValue = (Int16)value;
            } else if (value is decimal) {
                resultValue = decimal.ToInt32((decimal)value);
            }

            return resultValue;
        }

        /// <summary>
        /// Calls .Value, so a NULL column throws InvalidOperationException.
        /// </summary>
        private static DateTime GetDateTimeResult(DbDataReader reader, string columnName) {
            return GetNullableDateTimeResult(reader, columnName).Value;
        }

        /// <summary>
        /// Accepts a DateTime or any value whose text DateTime.Parse accepts under the current
        /// culture, and returns the result as UTC.
        /// </summary>
        private static DateTime? GetNullableDateTimeResult(DbDataReader reader, string columnName) {
            DateTime? columnValue = null;

            object value = reader[columnName];

            if (value != DBNull.Value) {
                if (value is DateTime)
                    columnValue = (DateTime)value;
                else
                    columnValue = DateTime.Parse(value.ToString());
            }

            //These methods are called for reading date times from both sqlserver and sqlite data providers.  sqlserver keeps track of
            //UTC/local time in the db, but sqlite doesn't, so we explicitly turn the timestamps from sqlite into UTC.
            if (columnValue != null) {
                // A Local value is not caught here and is converted by ToUniversalTime below; a
                // Utc value passes through unchanged.
                if (columnValue.Value.Kind == DateTimeKind.Unspecified) {
                    columnValue = DateTime.SpecifyKind(columnValue.Value, DateTimeKind.Utc);
                }

                columnValue = columnValue.Value.ToUniversalTime();
            }

            return columnValue;
        }

        /// <summary>
        /// Non-string values are turned into text with ToString; NULL gives null.
        /// </summary>
        private static string GetNullableStringResult(DbDataReader reader, string columnName) {
            string columnValue = null;

            object value = reader[columnName];
            if (value != DBNull.Value) {
                if (value is string)
                    columnValue = (string)value;
                else
                    columnValue = value.ToString();
            }

            return columnValue;
        }

        private static MessageType GetMessageTypeResult(DbDataReader reader, string columnName) {
            return GetEnumResult<MessageType>(reader, columnName);
        }

        private static PlaybackSessionType GetPlaybackSessionTypeResult(DbDataReader reader, string columnName) {
            return GetEnumResult<PlaybackSessionType>(reader, columnName);
        }

        private static RunState GetRunStateResult(DbDataReader reader, string columnName) {
            return GetEnumResult<RunState>(reader, columnName);
        }

        /// <summary>
        /// Enum.Parse accepts either a member name or a number in text, so a stored Int16 such as 3
        /// parses to the member with that value. A NULL column gives an empty string, on which
        /// Enum.Parse throws ArgumentException.
        /// </summary>
        private static T GetEnumResult<T>(DbDataReader reader, string columnName) {
            return (T)Enum.Parse(typeof(T), reader[columnName].ToString());
        }
        #endregion
	
	    #region Private Methods

        private string FormatParameter(string paramName) {
            string formattedParameter = paramName;

            if (serverType == DatabaseServerType.ORACLE && paramName != null)
                formattedParameter = PARAMPREFIX_ORACLE + paramName.Substring(1);

            return formattedParameter;
        }

        /// <summary>
        /// Runs a scalar MAX query inside a committed transaction and turns the result into Int64:
        /// NULL (an empty table) becomes 0, a decimal is converted, and a decimal beyond the Int64
        /// range falls back to 0. Any other result is unboxed as Int64, which throws
        /// InvalidCastException when the provider returned a different integer type.
        /// </summary>
        private Int64 SelectMaxIdFromTable(string queryText) {
            lock (maxIdLock) {
                Int64 maxId = 0;

                using (DbConnection connection = ProviderFactory.CreateConnection()) {
                    connection.ConnectionString = connectionString;
                    connection.Open();

                    using (DbTransaction transaction = connection.BeginTransaction()) {
                        // The command comes from the factory rather than the connection, so the
                        // connection and transaction are attached to it explicitly.
                        using (DbCommand command = ProviderFactory.CreateCommand()) {
                            command.CommandText = FormatSql(queryText);
                            command.Connection = connection;
                            command.Transaction = transaction;

                            object result = command.ExecuteScalar();

                            if (result == DBNull.Value) {
                                maxId = 0;
                            }
                            else if ((result is decimal)) {
                                decimal decimalResult = (decimal)result;
                                try {
                                    maxId = decimal.ToInt64(decimalResult);
                                }
                                catch (OverflowException) {
                                    maxId = 0;
                                }
                            }
                            else {
                                maxId = (Int64)result;
                            }
                        }
                        transaction.Commit();
                    }
                }

                return maxId;
            }
        }

        /// <summary>
        /// Creates each listed directory that is missing; Directory.CreateDirectory also creates
        /// missing parent directories.
        /// </summary>
        private static void CreateRequiredDirectories(IEnumerable<string> requiredDirPaths) {
            foreach (string requiredDirPath in requiredDirPaths) {
                if (!Directory.Exists(requiredDirPath))
                    Directory.CreateDirectory(requiredDirPath);
            }
        }

        /// <summary>
        /// Decides the database's state from QAW_DB_VERSION. Without the table it runs the creation
        /// script and stamps this container's id. With it, it reads the first row: a missing
        /// version, or one newer than DATABASE_VERSION, is logged and yields Guid.Empty; an older
        /// version is upgraded only when the stored SERVER_UID equals this container's id, and is
        /// otherwise used as it stands. Id counters are seeded only when the returned id is not
        /// empty.
        /// </summary>
        private Guid Initialize() {
            Guid serverUid = Guid.Empty;

            bool databaseVersionTableExists = false;
            // The existence check and the version read use separate connections, each disposed
            // right away.
            using (DbConnection connection = Connect()) {
                databaseVersionTableExists = DoesDBVersionTableExist(connection);
            }

            if (databaseVersionTableExists) {
                int currentDbVersion = -1;

                using (DbConnection connection = Connect()) {
                    using (DbTransaction transaction = connection.BeginTransaction()) {
                        using (DbCommand command = transaction.Connection.CreateCommand()) {
                            command.CommandText = FormatSql("SELECT DB_VERSION, SERVER_UID FROM QAW_DB_VERSION");
                            command.Transaction = transaction;

                            using (DbDataReader reader = command.ExecuteReader()) {
                                if (reader.Read()) {
                                    // Both columns are read with 'as string', so a non-text column
                                    // reads as null and leads to the version -1 path; int.Parse
                                    // throws on text that is not a number.
                                    string dbVersionString = reader["DB_VERSION"] as string;
                                    string serverUidString = reader["SERVER_UID"] as string;

                                    if (!String.IsNullOrEmpty(dbVersionString)) {
                                        currentDbVersion = int.Parse(dbVersionString);
                                    }
                                    if (!String.IsNullOrEmpty(serverUidString)) {
                                        serverUid = new Guid(serverUidString);
                                    }
                                }
                            }
                        }
                        transaction.Commit();
                    }
                }

                if (currentDbVersion == -1) {
                    string errMsg = "The QA Wizard Pro Server cannot determine the version of the database.";
                    LogMessage(errMsg);
                    serverUid = Guid.Empty;
                } else if (currentDbVersion < DATABASE_VERSION) {
                    // A database stamped by a different container is neither upgraded nor
                    // rejected, and its stored id is still returned.
                    if (serverUid == serverContainerUid) {
                        UpgradeToLatestVersion(currentDbVersion);
                    }
                } else if (currentDbVersion > DATABASE_VERSION) {
                    string errMsg = "The QA Wizard Pro Server is unable to start up because the database version is newer than its required database version.";
                    LogMessage(errMsg);
                    serverUid = Guid.Empty;
                }
      
            } else {
                // The new database gets this container's id, so a later start by the same
                // container passes the id check before any upgrade.
                CreateAllTablesAndInsertInitialData(serverContainerUid, 0);
                serverUid = serverContainerUid;
            }
            // Skipped for Guid.Empty, which leaves every counter at -1.
            if (serverUid != Guid.Empty) {
                InitializeNextIds();
            }
            return serverUid;
        }

        /// <summary>
        /// Executes the creation script through SqlScript, then inserts the QAW_DB_VERSION row with
        /// the current version, a NULL removal password, the server id and the given reference
        /// count. The INSERT names no columns, so its four values must follow the table's column
        /// order.
        /// </summary>
        private void CreateAllTablesAndInsertInitialData(Guid initialServerUid, int initialRefCount) {
            string creationScriptFilePath = GetCreationScriptFilePath();
            SqlScript creationScript = new SqlScript(creationScriptFilePath);
            creationScript.Execute(this, false);


            string insertInitialDataSql = "INSERT INTO QAW_DB_VERSION VALUES (@dbVersion, @dbRemovalPassword, @serverUid, @refCount)";

            using (DbConnection connection = Connect()) {
                using (DbTransaction transaction = connection.BeginTransaction()) {
                    using (DbCommand command = transaction.Connection.CreateCommand()) {
                        command.CommandText = FormatSql(insertInitialDataSql);
                        command.Transaction = transaction;

                        BindShortStringParamToCommand(command, "@dbVersion", DATABASE_VERSION.ToString());
                        BindLongStringParamToCommand(command, "@dbRemovalPassword", null);
                        BindShortStringParamToCommand(command, "@serverUid", initialServerUid.ToString());
                        BindInt32ParamToCommand(command, "@refCount", initialRefCount);

                        command.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Walks one version at a time: the factory supplies the upgrader for the current version
        /// and each success moves up one, so going from 2 to 4 runs the upgrader for 2 and then the
        /// one for 3. Only a DbException triggers rollback of the failing step; a failed rollback
        /// is logged, and the original exception is rethrown either way, so construction fails.
        /// Steps already completed stay applied.
        /// </summary>
        private void UpgradeToLatestVersion(int startingDbVersion) {
            LogMessage("The QA Wizard Pro Server database upgrade is in progress.");
            int currentDbVersion = startingDbVersion;
            while (currentDbVersion < DATABASE_VERSION) {
                DatabaseUpgrader databaseUpgrader = DatabaseUpgraderFactory.CreateDatabaseUpgrader(currentDbVersion);

                try {
                    databaseUpgrader.UpgradeToNextVersion(this);
                    currentDbVersion++;
                }
                catch (DbException) {
                    StringBuilder msg1 = new StringBuilder();
                    msg1.AppendFormat("The QA Wizard Pro Server failed to upgrade the database from version {0} to version {1}.", startingDbVersion, DATABASE_VERSION);
                    msg1.AppendLine();
                    msg1.AppendLine("Details:");
                    msg1.AppendFormat("currentDbVersion = {0}.  Attempting rollback to previous version.", currentDbVersion);
                    string errMsg1 = msg1.ToString();
                    LogMessage(errMsg1);

                    try {
                        databaseUpgrader.RollbackToPreviousVersion(this);
                        
                        StringBuilder msg2 = new StringBuilder();
                        msg2.AppendFormat("The QA Wizard Pro Server successfully rolled back to version {0}.", currentDbVersion);
                        string errMsg2 = msg2.ToString();
                        LogMessage(errMsg2);
                    }
                    catch (Exception e) {
                        StringBuilder msg3 = new StringBuilder();
                        msg3.AppendFormat("The QA Wizard Pro Server failed to roll back to version {0}.", currentDbVersion);
                        string errMsg3 = msg3.ToString();
                        LogMessagePlusException(errMsg3, e);
                    }

                    throw;
                }
            }
            StringBuilder msg = new StringBuilder();
            msg.AppendFormat("The QA Wizard Pro Server successfully upgraded the database from version {0} to version {1}.", startingDbVersion, DATABASE_VERSION);
            string infoMsg = msg.ToString();
            LogMessage(infoMsg);
        }

        private bool DoesDBVersionTableExist(DbConnection connection) {
            return TableExists(connection, "QAW_DB_VERSION");
        }

        /// <summary>
        /// SQLite, SQL Server and PostgreSQL use the provider's 'Tables' schema collection with the
        /// table name at restriction index 2; SQLite's collection takes four restrictions, the
        /// others three. PostgreSQL gets the name in lower case, as it folds unquoted identifiers
        /// to lower case. Oracle queries user_tables, so only tables owned by the connecting user
        /// count, matched by exact name.
        /// </summary>
        private bool TableExists(DbConnection connection, string tableName) {

            bool tableExists = false;

            if (serverType == DatabaseServerType.SQLITE || serverType == DatabaseServerType.SQLSERVER || serverType == DatabaseServerType.POSTGRES) {
                string[] restrictionValues = null;
                if (serverType == DatabaseServerType.SQLITE) {
                    restrictionValues = new string[4];
                    restrictionValues[0] = null;
                    restrictionValues[1] = null;
                    restrictionValues[2] = tableName;
                    restrictionValues[3] = null;
                } else if (serverType == DatabaseServerType.SQLSERVER) {
                    restrictionValues = new string[3];
                    restrictionValues[0] = null;
                    restrictionValues[1] = null;
                    restrictionValues[2] = tableName;
                } else if (serverType == DatabaseServerType.POSTGRES) {
                    restrictionValues = new string[3];
                    restrictionValues[0] = null;
                    restrictionValues[1] = null;
                    restrictionValues[2] = tableName.ToLower();
                }

                tableExists = connection.GetSchema("Tables", restrictionValues).Rows.Count > 0;
            } else if (serverType == DatabaseServerType.ORACLE) {
                using (var transaction = connection.BeginTransaction()) {
                    using (var command = connection.CreateCommand()) {
                        command.Transaction = transaction;
                        command.CommandText = FormatSql("SELECT table_name FROM user_tables WHERE table_name = @tableName");
                        BindShortStringParamToCommand(command, "@tableName", tableName);
                        using (var reader = command.ExecuteReader()) {
                            tableExists = reader.HasRows;
                        }
                    }
                    transaction.Commit();
                }
            }

            return tableExists;
        }


        /// <summary>
        /// The _V2 tables are read only when they exist. For script runs, line runs and messages
        /// the counter becomes the larger of the _V2 and current maxima: a _V2 maximum of 120 and a
        /// current maximum of 80 seed 120, so the next id is 121.
        /// </summary>
        private void InitializeNextIds() {
            bool hasRunStateTable = false;
            bool hasLineRunStateTable = false;
            bool hasMessageRunStateTable = false;

            using (DbConnection connection = Connect()) {
                hasRunStateTable = TableExists(connection, "QAW_SCRIPT_RUN_V2");
                hasLineRunStateTable = TableExists(connection, "QAW_SCRIPT_LINE_RUN_V2");
                hasMessageRunStateTable = TableExists(connection, "QAW_SCRIPT_LINE_RUN_MESSAGE_V2");
            }

            lock (nextPlaybackSessionIdLock) {
                nextPlaybackSessionId = SelectMaxIdFromTable("SELECT MAX(PLAYBACK_SESSION_ID) FROM QAW_PLAYBACK_SESSION");
            }

            lock (nextLoadTestIdLock) {
                nextLoadTestId = SelectMaxIdFromTable("SELECT MAX(LOAD_TEST_ID) FROM QAW_LOAD_TEST");
            }

            lock (nextScriptIdLock) {
                nextScriptId = SelectMaxIdFromTable("SELECT MAX(SCRIPT_ID) FROM QAW_SCRIPT");
            }

            lock (nextScriptRunIdLock) {
                if (hasRunStateTable) {
                    nextScriptRunId = SelectMaxIdFromTable("SELECT MAX(SCRIPT_RUN_ID) FROM QAW_SCRIPT_RUN_V2");
                }
                // When the _V2 table is missing the counter is still -1 here, so Math.Max takes
                // the current table's maximum, which is at least 0.
                nextScriptRunId = Math.Max(nextScriptRunId, SelectMaxIdFromTable("SELECT MAX(SCRIPT_RUN_ID) FROM QAW_SCRIPT_RUN"));
            }

            lock (nextStackFrameIdLock) {
                nextStackFrameId = SelectMaxIdFromTable("SELECT MAX(STACK_FRAME_ID) FROM QAW_STACK_FRAME");
            }

            lock (nextScriptLineRunIdLock) {
                if (hasLineRunStateTable) {
                    nextScriptLineRunId = SelectMaxIdFromTable("SELECT MAX(SCRIPT_LINE_RUN_ID) FROM QAW_SCRIPT_LINE_RUN_V2");
                }
                nextScriptLineRunId = Math.Max(nextScriptLineRunId, SelectMaxIdFromTable("SELECT MAX(SCRIPT_LINE_RUN_ID) FROM QAW_SCRIPT_LINE_RUN"));
            }

            lock (nextScriptLineRunMessageIdLock) {
                if (hasMessageRunStateTable) {
                    nextScriptLineRunMessageId = SelectMaxIdFromTable("SELECT MAX(SCRIPT_LINE_RUN_MESSAGE_ID) FROM QAW_SCRIPT_LINE_RUN_MESSAGE_V2");
                }
                nextScriptLineRunMessageId = Math.Max(nextScriptLineRunMessageId, SelectMaxIdFromTable("SELECT MAX(SCRIPT_LINE_RUN_MESSAGE_ID) FROM QAW_SCRIPT_LINE_RUN_MESSAGE"));
            }
        }

        /// <summary>
        /// Decides whether a failure is transient; only the first four failures of an operation can
        /// retry. Oracle retries on an int Code of 3114, SQL Server on an int Number of 10054, and
        /// SQLite when a SQLiteException message begins with one of the two lock texts; PostgreSQL
        /// never retries. The properties are read by reflection, so no provider type is named here,
        /// and an AmbiguousMatchException leaves the answer false.
        /// </summary>
        private bool ShouldTryAgain(Exception e, int exceptionCount) {
            bool shouldTryAgain = false;

            if (exceptionCount < EXCEPTION_RETRY_LIMIT && e != null) {
                if (serverType == DatabaseServerType.ORACLE) {
                    //ORA-03114 not connected to oracle

                    //if no code property or no code match then return false

                    try {
                        PropertyInfo codeProperty = e.GetType().GetProperty("Code");

                        if (codeProperty != null) {
                            object codeValue = codeProperty.GetValue(e, null);

                            if (codeValue is int) {
                                if ((int)codeValue == 3114)
                                    shouldTryAgain = true;
                            }
                        }
                    }
                    catch (AmbiguousMatchException) { }
                } else if (serverType == DatabaseServerType.SQLSERVER) {
                    //existing connection forced closed, because of connection reset

                    //if no Number property or number is not 10054, then return false.

                    try {
                        PropertyInfo numberProperty = e.GetType().GetProperty("Number");

                        if (numberProperty != null) {
                            object numberValue = numberProperty.GetValue(e, null);

                            if (numberValue is int) {
                                if ((int)numberValue == 10054)
                                    shouldTryAgain = true;
                            }
                        }
                    } catch (AmbiguousMatchException) { }
                }
                else if (serverType == DatabaseServerType.SQLITE) {
                    Type exceptionType = e.GetType();

                    if ((e is DbException) && exceptionType.Name == "SQLiteException") {
                        try {
                            var messageProperty = exceptionType.GetProperty("Message");

                            if (messageProperty != null) {
                                var messageValue = messageProperty.GetValue(e, null) as string;

                                if (messageValue.StartsWith("The database file is locked") || messageValue.StartsWith("A table in the database is locked")) {
                                    shouldTryAgain = true;
                                    // Only the SQLite lock case waits, 50 to 999 ms at random,
                                    // before the caller tries again.
                                    Thread.Sleep(new Random().Next(EXCEPTION_MIN_WAIT_TIME_MS, EXCEPTION_MAX_WAIT_TIME_MS));
                                }
                            }

                        }  catch (AmbiguousMatchException) { }
                    }
                }
            }

            return shouldTryAgain;
        }

        private void LogException(Exception e) {
            LogMessagePlusException(null, e);
        }

        private void LogMessage(string message) {
            LogMessagePlusException(message, null);
        }

        /// <summary>
        /// Elapsed time is the TickCount difference in milliseconds.
        /// </summary>
        private void LogQuery(string query, int startTicks) {
            if (loggingLevel > 0) {
                int elapsedTicks = Environment.TickCount - startTicks;
                String queryFormatted = String.Format(LOG_QUERY_STRING, query, startTicks, elapsedTicks);
                if (logMessageFn != null) {
                    this.logMessageFn(queryFormatted, EventLogEntryType.Information);
                }
            }
        }

        /// <summary>
        /// Always logged as a Warning whatever loggingLevel is: the query layout followed by the
        /// exception type, message and stack trace.
        /// </summary>
        private void LogQueryPlusException(string query, int startTicks, Exception e) {
            //at this point we WANT to serialize because we are writing to an eventlog not our database.  This property getter in Exception
            //defaults to true and is only sometimes overridden by derived classes.
            int elapsedTicks = Environment.TickCount - startTicks;
            StringBuilder message = new StringBuilder(String.Format(LOG_QUERY_STRING, query, startTicks, elapsedTicks));
            message.Append(e.GetType().FullName);
            message.Append("\n");
            message.Append(e.Message);
            message.Append("\n");
            message.Append(e.StackTrace.ToString());
            if (logMessageFn != null) {
                this.logMessageFn(message.ToString(), EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Builds an optional message line followed by the exception details; with both null the
        /// text is empty and nothing is logged.
        /// </summary>
        private void LogMessagePlusException(string message, Exception e) {
            StringBuilder messageTextBuilder = new StringBuilder();

            if (message != null) {
                messageTextBuilder.AppendLine(message);
            }

            if (e != null) {
                //at this point we WANT to serialize because we are writing to an eventlog not our database.  This property getter in Exception
                //defaults to true and is only sometimes overridden by derived classes.
                messageTextBuilder.Append(e.GetType().FullName);
                messageTextBuilder.Append("\n");
                messageTextBuilder.Append(e.Message);
                messageTextBuilder.Append("\n");
                messageTextBuilder.Append(e.StackTrace.ToString());
            }

            if (logMessageFn != null) {
                string messageText = messageTextBuilder.ToString();
                // Empty text is never sent to the log delegate.
                if(messageText.Length > 0)
                    this.logMessageFn(messageText, EventLogEntryType.Warning);
            }
        }

        private string GetCreationScriptFilePath() {
            return Path.Combine(dbScriptsDirPath, FILENAME_CREATIONSCRIPT);
        }

        #endregion

        #region PasswordEncoder class

        /// <summary>
        /// This should be the only class in the entire codebase that has knowledge of how to encode passwords.
        /// </summary>
        private static class PasswordEncoder {
            /// <summary>
            /// Turns the password into UTF-16 bytes, passes them through
            /// LicenseController.EncodeSerialNumber and stores the resulting bytes as Base64 text.
            /// </summary>
            internal static string AlreliaEncodePassword(string passwordDecoded) {
                Byte[] encryptedPassword = LicenseController.EncodeSerialNumber(new UnicodeEncoding().GetBytes(passwordDecoded));
                return Convert.ToBase64String(encryptedPassword);
            }

            /// <summary>
            /// Reads the stored form back: Base64 to bytes, the same EncodeSerialNumber call, then
            /// UTF-16 text. It gives back the original password only if applying that call twice
            /// returns its input.
            /// </summary>
            internal static string AlreliaDecodePassword(string passwordEncoded) {
                Byte[] decodedBytes = LicenseController.EncodeSerialNumber(Convert.FromBase64String(passwordEncoded));
                return new UnicodeEncoding().GetString(decodedBytes);
            }
        }

        #endregion

        #region IDisponse Methods

        /// <summary>
        /// Runs once: IsDisposed is set first, so later calls do nothing. The background helpers
        /// are disposed only on the explicit Dispose path.
        /// </summary>
        protected virtual void Dispose(bool isDisposing) {
            if (!IsDisposed) {
                IsDisposed = true;

                if (isDisposing) {
                    dataRemovalWorker.Dispose();
                    playbackSessionActivityMonitor.Dispose();
                    dataRemovalSchedule.Dispose();
                }
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public bool IsDisposed { get; set; }
        #endregion

        #region REST Methods

        /// <summary>
        /// Reads the start time and run state of every session not flagged for removal and passes
        /// each pair to DateSummaryCollection, whose output becomes the result. The removal-flag
        /// test is always present, so the WHERE is never empty.
        /// </summary>
        public DateSummary[] GetDateSummaries(SessionFilterCollection filter) {
            string commandTextFormat = @"SELECT pbsession.PLAYBACK_SESSION_ID, pbsession.RUN_STATE, pbsession.START_TIME 
                                         FROM QAW_PLAYBACK_SESSION pbsession
                                         WHERE {0}";

            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                string whereClause = "pbsession.MARKED_FOR_REMOVAL = @markedForRemoval ";
                BindBoolParamToCommand(command, "@markedForRemoval", false);
                if (filter != null) {
                    string filterWhereClause = filter.GetWhereClauseAndBindParameters(this, command, "pbsession");
                    if (!String.IsNullOrEmpty(filterWhereClause)) {
                        whereClause += "AND " + filterWhereClause;
                    }
                }
                return whereClause;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                DateSummaryCollection results = new DateSummaryCollection();
                while (reader.Read()) {
                    var sessionId = GetInt64Result(reader, "PLAYBACK_SESSION_ID");
                    var runState = GetRunStateResult(reader, "RUN_STATE");
                    var sessionStartTime = GetDateTimeResult(reader, "START_TIME");

                    results.Add(sessionStartTime, runState);

                }

                return results.ToArray();
            };

            return (DateSummary[])PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults);
        }

        /// <summary>
        /// Counts sessions per host and run state. This format supplies only the first column; the
        /// delegate returns the rest of the statement, five correlated COUNT subqueries plus FROM,
        /// WHERE and ORDER BY, which PerformReadOnlySqlQuery places into {0}.
        /// </summary>
        public HostMachineSummary[] GetHostMachineSummaries(SessionFilterCollection filter) {
            string commandTextFormat = @"SELECT DISTINCT pbsession.HOST_NAME, {0}";

            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                string whereClause = "pbsession.MARKED_FOR_REMOVAL = @markedForRemoval";
                BindBoolParamToCommand(command, "@markedForRemoval", false);

                // Here {0} takes the outer WHERE and {1} the condition added inside each subquery.
                string subQueryColumnsFormat = @"(SELECT COUNT(1) FROM QAW_PLAYBACK_SESSION qawpbsession WHERE qawpbsession.RUN_STATE = @failed AND qawpbsession.HOST_NAME = pbsession.HOST_NAME AND {1}) AS FAIL_COUNT,
                                 (SELECT COUNT(1) FROM QAW_PLAYBACK_SESSION qawpbsession WHERE qawpbsession.RUN_STATE = @succeeded AND qawpbsession.HOST_NAME = pbsession.HOST_NAME AND {1}) AS SUCCEED_COUNT,
                                 (SELECT COUNT(1) FROM QAW_PLAYBACK_SESSION qawpbsession WHERE qawpbsession.RUN_STATE = @inactive AND qawpbsession.HOST_NAME = pbsession.HOST_NAME AND {1}) AS INACTIVE_COUNT,
                                 (SELECT COUNT(1) FROM QAW_PLAYBACK_SESSION qawpbsession WHERE qawpbsession.RUN_STATE = @canceled AND qawpbsession.HOST_NAME = pbsession.HOST_NAME AND {1}) AS CANCELED_COUNT,
                                 (SELECT COUNT(1) FROM QAW_PLAYBACK_SESSION qawpbsession WHERE qawpbsession.RUN_STATE = @active AND qawpbsession.HOST_NAME = pbsession.HOST_NAME AND {1}) AS ACTIVE_COUNT
                                 FROM QAW_PLAYBACK_SESSION pbsession 
                                 WHERE {0}
                                 ORDER BY pbsession.HOST_NAME";

                // Without a filter both positions get the plain removal-flag clause, which names
                // the outer pbsession alias.
                string pbsessionColumns = whereClause;
                string qawpbsessionColumns = whereClause;
                if (filter != null) {
                    // The filter is asked for a fragment whose alias is the literal '{0}', so the
                    // same text can be formatted once with 'pbsession' for the outer query and
                    // once with 'qawpbsession' for the subqueries. Its parameters are bound once
                    // and shared by all six uses, which named parameters allow.
                    string filterWhereClause = filter.GetWhereClauseAndBindParameters(this, command, "{0}");
                    if (!String.IsNullOrEmpty(filterWhereClause)) {
                        whereClause += " AND " + filterWhereClause;
                        pbsessionColumns = String.Format(whereClause, "pbsession");
                        qawpbsessionColumns = String.Format(whereClause, "qawpbsession");
                    }
                }
                BindAllRunStatesAsParameters(command);

                return String.Format(subQueryColumnsFormat, pbsessionColumns, qawpbsessionColumns);
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                List<HostMachineSummary> results = new List<HostMachineSummary>();
                while (reader.Read()) {
                    string hostName = (string)reader["HOST_NAME"];
                    int failCount = GetIntResult(reader, "FAIL_COUNT");
                    int successCount = GetIntResult(reader, "SUCCEED_COUNT");
                    int inactiveCount = GetIntResult(reader, "INACTIVE_COUNT");
                    int canceledCount = GetIntResult(reader, "CANCELED_COUNT");
                    int activeCount = GetIntResult(reader, "ACTIVE_COUNT");
                    // A host counts as running when any of its matching sessions is ACTIVE.
                    bool running = activeCount > 0;

                    HostMachineSummary summary = new HostMachineSummary(hostName, successCount, failCount, canceledCount, inactiveCount, running);
                    results.Add(summary);
                }

                return results.ToArray();
            };

            return (HostMachineSummary[])PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults);
        }

        /// <summary>
        /// Binds the five named run states used by the host summary subqueries.
        /// </summary>
        private void BindAllRunStatesAsParameters(DbCommand command) {
            BindRunStateParamToCommand(command, "@failed", RunState.FAILED);
            BindRunStateParamToCommand(command, "@succeeded", RunState.SUCCEEDED);
            BindRunStateParamToCommand(command, "@inactive", RunState.INACTIVE);
            BindRunStateParamToCommand(command, "@canceled", RunState.CANCELED);
            BindRunStateParamToCommand(command, "@active", RunState.ACTIVE);
        }

        /// <summary>
        /// Looks in the active-lines cache, then the last-lines cache, and only then the database;
        /// a cache hit is returned as stored, whatever numberOfLines asks for. From the database it
        /// takes the ids of the session's numberOfLines latest line runs, loads them with their
        /// messages in ascending sequence order, and stores the result, an empty array included, in
        /// the last-lines cache.
        /// </summary>
        public ScriptLineRunDetails[] GetLastLinesForPlaybackSession(long sessionId, int numberOfLines) {
            var results = activeLinesCache.TryGetFromCache(sessionId);
            if (results == null) {
                results = lastLinesCache.TryGetFromCache(sessionId);
                if (results == null) {
                    results = new ScriptLineRunDetails[] { };

                    string commandTextFormat = @"SELECT line.SCRIPT_LINE_RUN_ID, line.SEQUENCE_NUMBER
                                            FROM QAW_PLAYBACK_SESSION pbsession
                                            INNER JOIN QAW_SCRIPT_RUN script               ON pbsession.PLAYBACK_SESSION_ID = script.PLAYBACK_SESSION_ID
                                            INNER JOIN QAW_STACK_FRAME frame              ON script.SCRIPT_RUN_ID = frame.SCRIPT_RUN_ID
                                            INNER JOIN QAW_SCRIPT_LINE_RUN line            ON frame.STACK_FRAME_ID = line.STACK_FRAME_ID
                                         {0}
                                         ORDER BY line.SEQUENCE_NUMBER DESC";
                    Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                        string whereClause = "WHERE pbsession.PLAYBACK_SESSION_ID = @sessionId";
                        BindInt64ParamToCommand(command, "@sessionId", sessionId);
                        return whereClause;
                    };
                    Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                        List<long> lineIds = new List<long>();
                        while (reader.Read()) {
                            long lineId = GetInt64Result(reader, "SCRIPT_LINE_RUN_ID");
                            GetInt64Result(reader, "SEQUENCE_NUMBER");
                            lineIds.Add(lineId);
                            // The query sorts newest first and reading stops once numberOfLines
                            // ids are collected; because the check follows an Add, a numberOfLines
                            // of 0 or less never stops early and reads every line.
                            if (lineIds.Count == numberOfLines) {
                                break;
                            }
                        }
                        return lineIds.ToArray();
                    };
                    // The delegate returns long[], which the cast views as IList<long> for
                    // GetLineDetails.
                    var lineIdsToGet = (IList<long>)PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults);
                    if (lineIdsToGet.Count > 0) {
                        results = GetLineDetails(lineIdsToGet);
                    }
                    lastLinesCache.AddToCache(sessionId, results);
                }
            }
            return results;
        }

        /// <summary>
        /// Returns, for each failed script run of the session, its latest handled or unhandled
        /// error message on a failed line, with the script and declaring script names. The first
        /// result for a session is stored in scriptFailuresCache, and later calls are answered from
        /// the cache without querying.
        /// </summary>
        public ScriptFailureDetails[] GetScriptFailuresForPlaybackSession(long sessionId) {
            var cached = scriptFailuresCache.TryGetFromCache(sessionId);
            if (cached == null) {

                string commandTextFormat = @"
                     SELECT scriptRun.SCRIPT_RUN_ID,
                            script.SCRIPT_NAME,
                            declaringScript.SCRIPT_NAME DECLARING_SCRIPT_NAME,
                            frame.DECLARING_SCRIPT_ID,
                            line.SCRIPT_LINE_RUN_ID, line.LINE_NUMBER, line.LINE_TEXT, line.START_TIME LINE_START, line.RUN_STATE LINE_STATE, line.SEQUENCE_NUMBER LINE_SEQUENCE,
                            message.MESSAGE_TEXT, message.SCRIPT_LINE_RUN_MESSAGE_TYPE, message.SEQUENCE_NUMBER MESSAGE_SEQUENCE
                                                            FROM QAW_PLAYBACK_SESSION pbsession
                                                            INNER JOIN QAW_SCRIPT_RUN scriptRun            ON pbsession.PLAYBACK_SESSION_ID = scriptRun.PLAYBACK_SESSION_ID AND scriptRun.RUN_STATE = @failed
                                                            INNER JOIN QAW_SCRIPT script                   ON scriptRun.SCRIPT_ID = script.SCRIPT_ID
                                                            INNER JOIN QAW_STACK_FRAME frame               ON scriptRun.SCRIPT_RUN_ID = frame.SCRIPT_RUN_ID
                                                            INNER JOIN QAW_SCRIPT declaringScript          ON frame.DECLARING_SCRIPT_ID = declaringScript.SCRIPT_ID
                                                            INNER JOIN QAW_SCRIPT_LINE_RUN line            ON frame.STACK_FRAME_ID = line.STACK_FRAME_ID AND line.RUN_STATE = @failed
                                                            INNER JOIN QAW_SCRIPT_LINE_RUN_MESSAGE message ON line.SCRIPT_LINE_RUN_ID = message.SCRIPT_LINE_RUN_ID AND (message.SCRIPT_LINE_RUN_MESSAGE_TYPE = @unhandledError OR message.SCRIPT_LINE_RUN_MESSAGE_TYPE = @handledError)
                            {0}
                            ORDER BY scriptRun.SCRIPT_RUN_ID, message.SEQUENCE_NUMBER DESC";

                Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                    string whereClause = "WHERE pbsession.PLAYBACK_SESSION_ID = @sessionId";
                    BindInt64ParamToCommand(command, "@sessionId", sessionId);

                    BindRunStateParamToCommand(command, "@failed", RunState.FAILED);
                    BindMessageTypeParmToCommand(command, "@unhandledError", MessageType.UNHANDLED_ERROR);
                    BindMessageTypeParmToCommand(command, "@handledError", MessageType.HANDLED_ERROR);
                    return whereClause;
                };

                // Typed to the array, so PerformReadOnlySqlQuery's T is inferred and the result
                // needs no cast.
                Func<DbDataReader, ScriptFailureDetails[]> readResults = delegate(DbDataReader reader) {
                    var failures = new Dictionary<long, ScriptFailureDetails>();
                    while (reader.Read()) {
                        var scriptRunId = GetInt64Result(reader, "SCRIPT_RUN_ID");
                        // Rows come sorted by script run and then by message sequence descending,
                        // so the first row of each run carries its most recent error message; the
                        // run's later rows are skipped.
                        if (!failures.ContainsKey(scriptRunId)) {
                            string scriptName = (string)reader["SCRIPT_NAME"];
                            string declaringScriptName = (string)reader["DECLARING_SCRIPT_NAME"];
                            ScriptLineRunDetails lineRun = GetScriptLineRunDetailsResult(reader, null);
                            lineRun.AddMessage(GetScriptLineRunMessageDetailsResult(reader));
                            failures[scriptRunId] = new ScriptFailureDetails(scriptName, declaringScriptName, lineRun);
                        }
                    }
                    return new List<ScriptFailureDetails>(failures.Values).ToArray();
                };

                cached = PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults);
                scriptFailuresCache.AddToCache(sessionId, cached);
            }
            return cached;
        }

        /// <summary>
        /// Loads the given line runs with all their messages, ordered by line sequence, using one
        /// IN parameter per id. An empty list would produce 'IN () ', and the only caller checks
        /// the count first.
        /// </summary>
        private ScriptLineRunDetails[] GetLineDetails(IList<long> lineIds) {
            string commandTextFormat = @"SELECT line.SCRIPT_LINE_RUN_ID, line.LINE_NUMBER, line.LINE_TEXT, line.START_TIME LINE_START, line.RUN_STATE LINE_STATE, line.SEQUENCE_NUMBER LINE_SEQUENCE,
                                                message.MESSAGE_TEXT, message.SCRIPT_LINE_RUN_MESSAGE_TYPE, message.SEQUENCE_NUMBER MESSAGE_SEQUENCE
                                         FROM QAW_SCRIPT_LINE_RUN line
                                              LEFT JOIN QAW_SCRIPT_LINE_RUN_MESSAGE message ON line.SCRIPT_LINE_RUN_ID = message.SCRIPT_LINE_RUN_ID
                                             {0}
                                             ORDER BY line.SEQUENCE_NUMBER";
            Func<DbCommand, string> getWhereClauseAndBindParameters = delegate(DbCommand command) {
                string whereClause = "WHERE line.SCRIPT_LINE_RUN_ID " + GenerateAndBindInt64InParameters(command, lineIds, "@lineId");
                return whereClause;
            };

            Func<DbDataReader, object> readResults = delegate(DbDataReader reader) {
                List<ScriptLineRunDetails> results = new List<ScriptLineRunDetails>();
                Dictionary<long, ScriptLineRunDetails> linesById = new Dictionary<long, ScriptLineRunDetails>();
                while (reader.Read()) {
                    ScriptLineRunDetails lineDetails;
                    // The join gives a row per message, so a line's later rows only add messages.
                    if (!linesById.TryGetValue(GetInt64Result(reader, "SCRIPT_LINE_RUN_ID"), out lineDetails)) {
                        lineDetails = GetScriptLineRunDetailsResult(reader, null);
                        linesById.Add(lineDetails.Id, lineDetails);
                        results.Add(lineDetails);
                    }
                    ScriptLineRunMessageDetails messageDetails = GetScriptLineRunMessageDetailsResult(reader);
                    if (messageDetails != null) {
                        lineDetails.AddMessage(messageDetails);
                    }
                }
                return results.ToArray();
            };

            return (ScriptLineRunDetails[])PerformReadOnlySqlQuery(commandTextFormat, getWhereClauseAndBindParameters, readResults);

        }

        /// <summary>
        /// Null when MESSAGE_TEXT is NULL, which is how a LEFT JOIN row without a message arrives;
        /// otherwise MESSAGE_SEQUENCE must be present or GetInt64Result throws.
        /// </summary>
        private static ScriptLineRunMessageDetails GetScriptLineRunMessageDetailsResult(DbDataReader reader) {
            ScriptLineRunMessageDetails messageDetails = null;
            object messageTextValue = reader["MESSAGE_TEXT"];
            if (messageTextValue != DBNull.Value) {
                string messageText = messageTextValue.ToString();
                MessageType messageType = GetMessageTypeResult(reader, "SCRIPT_LINE_RUN_MESSAGE_TYPE");
                messageDetails = new ScriptLineRunMessageDetails(GetInt64Result(reader, "MESSAGE_SEQUENCE"), messageText, messageType);
            }
            return messageDetails;
        }

        /// <summary>
        /// Reads the aliased columns LINE_START, LINE_STATE and LINE_SEQUENCE, so any query using
        /// it must select those aliases. Every caller in this class passes null for
        /// parentStackFrameId.
        /// </summary>
        private static ScriptLineRunDetails GetScriptLineRunDetailsResult(DbDataReader reader, Int64? parentStackFrameId) {
            Int64 lineId = GetInt64Result(reader, "SCRIPT_LINE_RUN_ID");
            Int32 lineNumber = GetIntResult(reader, "LINE_NUMBER");
            String lineText = (string)reader["LINE_TEXT"];
            RunState lineState = GetRunStateResult(reader, "LINE_STATE");
            DateTime lineStart = GetDateTimeResult(reader, "LINE_START");
            long lineSequence = GetInt64Result(reader, "LINE_SEQUENCE");
            return new ScriptLineRunDetails(parentStackFrameId, lineId, lineSequence, lineNumber, lineText, lineStart, lineState);
        }

        #endregion

        #region Caching Methods
        /// <summary>
        /// Drops the session from the active-lines cache; only a CANCELED end keeps those lines,
        /// moving them into the last-lines cache.
        /// </summary>
        public void CachePlaybackSessionEnded(long playbackSessionId, RunState finalRunState) {
            ScriptLineRunDetails[] removedLines = activeLinesCache.RemoveFromCache(playbackSessionId);
            if (finalRunState == RunState.CANCELED && removedLines != null) {
                lastLinesCache.AddToCache(playbackSessionId, removedLines);
            }
        }

        /// <summary>
        /// Registers the session in the active-lines cache so its line runs are tracked from the
        /// start.
        /// </summary>
        public void CachePlaybackSessionStarted(long playbackSessionId) {
            activeLinesCache.AddSession(playbackSessionId);
        }

        /// <summary>
        /// When the cache's AddScriptLineRun returns false, the session is set ACTIVE in the
        /// database within the caller's transaction, so the state change commits with the line run.
        /// </summary>
        public void CacheScriptLineRun(long playbackSessionId, ScriptLineRunDetails details, DbTransaction transaction) {
            if (!activeLinesCache.AddScriptLineRun(playbackSessionId, details, lastLinesCache)) {
                MarkSessionAsActive(transaction, playbackSessionId);
            }
        }

        /// <summary>
        /// Message, run-state and message-type changes here update only the in-memory active-lines
        /// cache.
        /// </summary>
        public void CacheMessage(long playbackSessionId, Int64 scriptLineRunId, ScriptLineRunMessageDetails details) {
            activeLinesCache.AddMessage(playbackSessionId, scriptLineRunId, details);
        }

        public void CacheUpdatedRunState(long playbackSessionId, Int64 scriptLineRunId, RunState finalRunState) {
            activeLinesCache.UpdateRunState(playbackSessionId, scriptLineRunId, finalRunState);
        }

        public void CacheUpdatedMessageType(long playbackSessionId, Int64 scriptRunLineId, Int64 scriptLineRunMessageId, MessageType newMessageType) {
            activeLinesCache.UpdateMessageType(playbackSessionId, scriptRunLineId, scriptLineRunMessageId, newMessageType);
        }

        #endregion
    }
}
