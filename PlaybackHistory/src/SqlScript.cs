/*
 * Runs the statements of a SQL script file against the database, one command at a time over a
 * single connection. Execute has ParseSqlCommandsFromSqlScript split the file into commands, then
 * runs each one with ExecuteNonQuery. An instance can run only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data.Common;

namespace PlaybackHistory
{
    /// <summary>
    /// Representation of a single SQL script to be run.
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    internal class SqlScript
    {
        /// <summary>
        /// Set in the finally block, so even a failed run counts as executed, and any later Execute
        /// call throws.
        /// </summary>
        private bool hasBeenExecuted = false;

        private readonly string filePath = string.Empty;

        public SqlScript(string filePath)
        {
            this.filePath = filePath;
            hasBeenExecuted = false;
        }

        public void Execute(PlaybackHistoryDatabase db, bool onErrorResumeNext)
        {
            // Scripts can only be executed once
            if (hasBeenExecuted)
            {
                throw new System.InvalidOperationException("SqlScript.Execute may only be called once.");
            }

            // The finally block marks the script executed whether reading the file, connecting or
            // running a command failed.
            try
            {
                IEnumerable<string> sqlCommands = ParseSqlCommandsFromSqlScript(filePath);

                using (DbConnection conn = db.Connect())
                {
                    foreach (string sqlCommand in sqlCommands)
                    {
                        try
                        {
                            using (DbCommand command = conn.CreateCommand())
                            {
                                command.CommandText = sqlCommand;
                                command.ExecuteNonQuery();
                            }
                        }
                        catch (DbException)
                        {
                            // With onErrorResumeNext, a DbException from one statement is
                            // swallowed and the next statement runs; other exception types still
                            // propagate. Without it, the first database error is rethrown and ends
                            // the loop.
                            if (onErrorResumeNext)
                            {
                                // Simply skip to the next SQL command and keep going
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            finally
            {
                hasBeenExecuted = true;
            }
        }

        private static IEnumerable<string> ParseSqlCommandsFromSqlScript(string sqlScriptFilePath)
        {
            List<string> sqlCommands = new List<string>();
            string[] lines = File.ReadAllLines(sqlScriptFilePath);

            StringBuilder sqlCommand = new StringBuilder();

            for (int lineNum = 0; lineNum < lines.Length; lineNum++)
            {
                string line = lines[lineNum];
                bool endOfCommand = false;

                if (line.EndsWith(";"))
                {
                    endOfCommand = true;

                    // TrimEnd strips every trailing semicolon, so a line of just ";" adds no text
                    // but still ends the command.
                    string commandSnippet = line.TrimEnd(';');

                    if (!string.IsNullOrEmpty(commandSnippet))
                    {
                        sqlCommand.AppendLine(commandSnippet);
                    }
                }
                else
                {
                    if (!line.StartsWith("/*") && line.Length > 0)
                    {
                        sqlCommand.AppendLine(line);
                    }
                }

                // Closing at the last line keeps a final statement that lacks a semicolon.
                if (lineNum == lines.Length - 1)
                {
                    endOfCommand = true;
                }

                if (endOfCommand)
                {
                    string cmdText = sqlCommand.ToString();
                    // Empty text, for example from two semicolon-only lines in a row, is not added
                    // as a command.
                    if (!string.IsNullOrEmpty(cmdText))
                    {
                        sqlCommands.Add(cmdText);
                    }
                    sqlCommand.Length = 0;
                }
            }

            return sqlCommands;
        }
    }
}
