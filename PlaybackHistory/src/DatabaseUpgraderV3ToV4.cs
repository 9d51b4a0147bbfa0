/*
 * Moves the schema from version 3 to 4. On SQLite it rebuilds the script line run and message
 * tables so their foreign keys cascade on delete. It then removes script run and load test rows
 * whose playback session is gone, and vacuums. On every server type it finally writes version 4;
 * rollback does nothing, so the step is one-way.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace PlaybackHistory
{
    /// <summary>
    /// Transitions from version 3 to 4, which adds an 'ON DELETE CASCADE' flag onto the
    /// script line run tables and the foreign key for these relationships. For SQLite,
    /// this requres each table be rebuilt from scratch.
    /// </summary>
    internal class DatabaseUpgraderV3ToV4 : DatabaseUpgrader
    {
        public DatabaseUpgraderV3ToV4() : base(3)
        {

        }
         
        /// <summary>
        /// The steps run in a fixed order: table rebuilds, orphan cleanup, vacuum, then the version
        /// update.
        /// </summary>
        public override void UpgradeToNextVersion(PlaybackHistoryDatabase db)
        {
            // Other server types skip the rebuild and get only the version update below.
            if (db.serverType == PlaybackHistoryDatabase.DatabaseServerType.SQLITE)
            {
                ///// Rebuild SQLite tables with "ON DELETE CASCADE" to make deleting things easier /////

                // QAW_SCRIPT_LINE_RUN_V2
                List<String> lineSqlCommands = new List<String>();
                // SQLite index names are database-wide, so the old index is dropped before the
                // same name is recreated on the new table.
                lineSqlCommands.Add(@"DROP INDEX IDX_QAWSLR_SEQ_V2;");
                // Renaming keeps the existing rows in a temporary table while a table with the
                // original name is created with the cascading key.
                lineSqlCommands.Add(@"ALTER TABLE ""QAW_SCRIPT_LINE_RUN_V2"" RENAME TO QAW_SCRIPT_LINE_RUN_TEMP;");

                // Only the SCRIPT_RUN_ID key cascades. The self-reference to a parent line run
                // does not, so deleting a parent line run is not carried to its children by that
                // key.
                lineSqlCommands.Add(@"CREATE TABLE ""QAW_SCRIPT_LINE_RUN_V2"" (
                                            ""SCRIPT_LINE_RUN_ID"" INTEGER NOT NULL,
                                            ""SCRIPT_RUN_ID"" INTEGER NOT NULL,
                                            ""PARENT_SCRIPT_LINE_RUN_ID"" INTEGER,
                                            ""RUN_STATE"" INTEGER NOT NULL,
                                            ""START_TIME"" TEXT NOT NULL,      
                                            ""END_TIME"" TEXT,
                                            ""CONTEXT_SWITCH_NUMBER"" INTEGER NOT NULL,
                                            ""LINE_NUMBER"" INTEGER NOT NULL,
                                            ""LINE_TEXT"" TEXT NOT NULL,
                                            ""SEQUENCE_NUMBER"" INTEGER NOT NULL,
                                            CONSTRAINT ""PK_QAW_SCRIPT_LINE_RUN"" PRIMARY KEY (""SCRIPT_LINE_RUN_ID""),
                                            FOREIGN KEY (""SCRIPT_RUN_ID"") REFERENCES ""QAW_SCRIPT_RUN_V2"" (""SCRIPT_RUN_ID"") ON DELETE CASCADE,
                                            FOREIGN KEY (""PARENT_SCRIPT_LINE_RUN_ID"") REFERENCES ""QAW_SCRIPT_LINE_RUN_V2"" (""SCRIPT_LINE_RUN_ID""));");
                
                // The INSERT has no column list, so the SELECT must name the columns in exactly
                // the order the new table declares them.
                lineSqlCommands.Add(@"INSERT INTO ""QAW_SCRIPT_LINE_RUN_V2""
                                            SELECT
                                                ""SCRIPT_LINE_RUN_ID"",
                                                ""SCRIPT_RUN_ID"",
                                                ""PARENT_SCRIPT_LINE_RUN_ID"",
                                                ""RUN_STATE"",
                                                ""START_TIME"",
                                                ""END_TIME"",
                                                ""CONTEXT_SWITCH_NUMBER"",
                                                ""LINE_NUMBER"",
                                                ""LINE_TEXT"",
                                                ""SEQUENCE_NUMBER""
                                                    FROM ""QAW_SCRIPT_LINE_RUN_TEMP"";");

                lineSqlCommands.Add(@"DROP TABLE ""QAW_SCRIPT_LINE_RUN_TEMP"";");
                // The recreated unique index again allows only one sequence number per script run.
                lineSqlCommands.Add("CREATE UNIQUE INDEX \"IDX_QAWSLR_SEQ_V2\" ON \"QAW_SCRIPT_LINE_RUN_V2\" (\"SCRIPT_RUN_ID\" ASC,\"SEQUENCE_NUMBER\" ASC);");

                // QAW_SCRIPT_LINE_MESSAGE_V2
                List<String> msgSqlCommands = new List<String>();
                // Uses the same sequence as the line run table: drop the index, rename, create,
                // copy, drop the temp table, recreate the index.
                msgSqlCommands.Add(@"DROP INDEX IDX_QAWSLRM_SEQ_V2;");
                msgSqlCommands.Add(@"ALTER TABLE ""QAW_SCRIPT_LINE_RUN_MESSAGE_V2"" RENAME TO QAW_SCRIPT_LINE_RUN_MESSAGE_TEMP;");

                // Messages cascade from their line run. With enforcement on, deleting a script run
                // removes its line runs and then their messages.
                msgSqlCommands.Add(@"CREATE TABLE ""QAW_SCRIPT_LINE_RUN_MESSAGE_V2"" (
                                                        ""SCRIPT_LINE_RUN_MESSAGE_ID"" INTEGER NOT NULL,
                                                        ""SCRIPT_LINE_RUN_ID"" INTEGER NOT NULL,
                                                        ""SCRIPT_LINE_RUN_MESSAGE_TYPE"" INTEGER NOT NULL,
                                                        ""MESSAGE_TEXT"" TEXT NOT NULL,
                                                        ""SEQUENCE_NUMBER"" INTEGER NOT NULL,
                                                        CONSTRAINT ""PK_QAW_SCRIPT_LINE_RUN_MESSAGE"" PRIMARY KEY (""SCRIPT_LINE_RUN_MESSAGE_ID""),
                                                        FOREIGN KEY (""SCRIPT_LINE_RUN_ID"") REFERENCES ""QAW_SCRIPT_LINE_RUN_V2"" (""SCRIPT_LINE_RUN_ID"") ON DELETE CASCADE);");

                msgSqlCommands.Add(@"INSERT INTO ""QAW_SCRIPT_LINE_RUN_MESSAGE_V2""
                                                SELECT
                                                    ""SCRIPT_LINE_RUN_MESSAGE_ID"",
                                                    ""SCRIPT_LINE_RUN_ID"",
                                                    ""SCRIPT_LINE_RUN_MESSAGE_TYPE"",
                                                    ""MESSAGE_TEXT"",
                                                    ""SEQUENCE_NUMBER""
                                                        FROM ""QAW_SCRIPT_LINE_RUN_MESSAGE_TEMP"";");
                // The temp table is dropped only after its rows are copied; dropping it earlier
                // would lose the messages.
                msgSqlCommands.Add(@"DROP TABLE ""QAW_SCRIPT_LINE_RUN_MESSAGE_TEMP"";");

                msgSqlCommands.Add(@"CREATE UNIQUE INDEX ""IDX_QAWSLRM_SEQ_V2"" ON ""QAW_SCRIPT_LINE_RUN_MESSAGE_V2"" (""SCRIPT_LINE_RUN_ID"" ASC,""SEQUENCE_NUMBER"" ASC);");

                // QAW_SCRIPT_RUN_V2 - Must delete all tuples w/o a corresponding row in the PLAYBACK_SESSION relation before turning
                //on constraint checking
                List<String> srSqlCommands = new List<String>();
                // Removes script runs whose playback session no longer exists, so existing rows
                // don't break the key once constraint checking is on.
                srSqlCommands.Add(@"DELETE 
                                             FROM QAW_SCRIPT_RUN_V2
                                             WHERE NOT EXISTS (SELECT PLAYBACK_SESSION_ID FROM QAW_PLAYBACK_SESSION WHERE QAW_PLAYBACK_SESSION.PLAYBACK_SESSION_ID= QAW_SCRIPT_RUN_V2.PLAYBACK_SESSION_ID);");
                
                // PLAYBACK_SESSION - Tables with a relationship to PLAYBACK_SESSION must have their relations cleaned before turning constraint
                // checking back on
                List<String> psSqlCommands = new List<String>();
                // Applies the same orphan cleanup to the older script run table.
                psSqlCommands.Add(@"DELETE 
                                            FROM QAW_SCRIPT_RUN
                                            WHERE NOT EXISTS (SELECT PLAYBACK_SESSION_ID FROM QAW_PLAYBACK_SESSION WHERE QAW_PLAYBACK_SESSION.PLAYBACK_SESSION_ID= QAW_SCRIPT_RUN.PLAYBACK_SESSION_ID);");
                // Load test rows without a session are removed the same way.
                psSqlCommands.Add(@"DELETE 
                                            FROM QAW_LOAD_TEST
                                            WHERE NOT EXISTS (SELECT PLAYBACK_SESSION_ID FROM QAW_PLAYBACK_SESSION WHERE QAW_PLAYBACK_SESSION.PLAYBACK_SESSION_ID= QAW_LOAD_TEST.PLAYBACK_SESSION_ID);");

                // Each batch is passed together with the table it depends on. The line run table
                // is rebuilt before the message table, because the new message key references it.
                db.RunCommandsIfTableExists("QAW_SCRIPT_LINE_RUN_V2", lineSqlCommands);
                db.RunCommandsIfTableExists("QAW_SCRIPT_LINE_RUN_MESSAGE_V2", msgSqlCommands);
                db.RunCommandsIfTableExists("QAW_SCRIPT_RUN_V2", srSqlCommands);
                // The session batch is guarded by the session table, which its subqueries read.
                db.RunCommandsIfTableExists("QAW_PLAYBACK_SESSION", psSqlCommands);

                // Vacuum the database after changes to table structure
                using (DbConnection connection = db.Connect())
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        // VACUUM rebuilds the database file to reclaim the space left by the
                        // dropped temp tables. It runs on its own connection with no transaction,
                        // because SQLite rejects VACUUM inside one.
                        cmd.CommandText = db.FormatSql(@"VACUUM;");
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            
            // Set version
            using (DbConnection connection = db.Connect())
            {
                // The version update is committed in its own transaction after all structural
                // changes. If anything above throws, this line is never reached and the version
                // stays at 3.
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    using (DbCommand cmd = transaction.Connection.CreateCommand())
                    {
                        // The value is written as the string '4', and with no WHERE clause every
                        // row in the version table is set.
                        cmd.CommandText = db.FormatSql("UPDATE QAW_DB_VERSION SET DB_VERSION = '4'");
                        cmd.Transaction = transaction;
                        cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// This is empty, so calling rollback leaves a version 4 database unchanged.
        /// </summary>
        public override void RollbackToPreviousVersion(PlaybackHistoryDatabase db)
        {
            // Do nothing because we don't support writing remote playback history
        }
    }
}
