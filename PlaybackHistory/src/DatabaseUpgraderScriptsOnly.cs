/*
 * Runs the SQL files in the version folder for both upgrade and rollback, so subclasses only need
 * to pick their starting version.
 */
namespace PlaybackHistory
{
    /// <summary>
    /// Handles standard upgrades that just consist of SQL scripts.
    /// </summary>
    abstract class DatabaseUpgraderScriptsOnly : DatabaseUpgrader
    {
        public DatabaseUpgraderScriptsOnly(int fromVersionNumber) : base(fromVersionNumber)
        {

        }

        public override void UpgradeToNextVersion(PlaybackHistoryDatabase db)
        {
            // Both paths come from db.DbScriptsDirPath and this upgrader's starting version.
            string dbScriptUpdateTablesFilePath = GetUpdateTablesUpgradeScriptFilePath(db.DbScriptsDirPath);
            string dbScriptUpdateDataFilePath = GetUpdateDataUpgradeScriptFilePath(db.DbScriptsDirPath);

            SqlScript updateDbTablesScript = new SqlScript(dbScriptUpdateTablesFilePath);
            SqlScript upgradeDataScript = new SqlScript(dbScriptUpdateDataFilePath);

            // The tables script runs before the data script, so the data updates run against the
            // new table layout.
            updateDbTablesScript.Execute(db, false);
            upgradeDataScript.Execute(db, false);
        }

        public override void RollbackToPreviousVersion(PlaybackHistoryDatabase db)
        {
            // Rollback uses only the rollback-tables file; no data script runs on the way down.
            string rollbackPath = GetRollbackTablesUpgradeScriptFilePath(db.DbScriptsDirPath);
            SqlScript script = new SqlScript(rollbackPath);
            script.Execute(db, true);
        }
    }
}
