using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace PlaybackHistory
{
    /// <summary>
    /// Event that occurs when a script is used to playback a recording.
    /// </summary>
    [Serializable]
    public class ScriptUsedEvent : IdProvidingPlaybackEvent
    {
        /// <summary>
        /// Script name used in playback. Could be the name of a child script.
        /// </summary>
        readonly string scriptName;

        public ScriptUsedEvent(string scriptName)
        {
            this.scriptName = scriptName;
        }

        internal override StorageResult Store(PlaybackHistoryDatabase db, DbTransaction transaction)
        {
            bool succeeded = false;

            //Check if the script has already been recorded
            //get script id

            long? scriptId = null;

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                // Script names are unique, so an existing row's id is reused and each script is
                // stored once.
                command.CommandText = db.FormatSql("SELECT SCRIPT_ID FROM QAW_SCRIPT WHERE SCRIPT_NAME = @scriptName");
                command.Transaction = transaction;

                db.BindLongStringParamToCommand(command, "@scriptName", scriptName);

                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // A row with a null SCRIPT_ID is handled like a missing script, and a new
                        // row is inserted.
                        scriptId = PlaybackHistoryDatabase.GetNullableInt64Result(reader, "SCRIPT_ID");
                    }
                }
            }

            if (scriptId.HasValue)
            {
                //script already exists in database, no need to save it again
                succeeded = true;
            }
            else
            {
                //need to save script to database
                scriptId = db.GetNextScriptId();

                //do insert with unique id
                using (DbCommand command = transaction.Connection.CreateCommand())
                {
                    command.CommandText = db.FormatSql("INSERT INTO QAW_SCRIPT VALUES (@scriptId, @scriptName)");
                    command.Transaction = transaction;

                    db.BindInt64ParamToCommand(command, "@scriptId", scriptId.Value);
                    db.BindLongStringParamToCommand(command, "@scriptName", scriptName);

                    // Exactly one inserted row counts as success; otherwise a null id is returned.
                    if (command.ExecuteNonQuery() == 1)
                    {
                        succeeded = true;
                    }
                }
            }

            long? useScriptId = null;
            if (succeeded)
            {
                useScriptId = scriptId.Value;
            }
            return new ScriptUsedStorageResult(useScriptId);
        }
    }
}
