/*
 * Base for one-step schema upgrades, each bound to the version it upgrades from. Script paths are
 * built as dbScriptsDirPath/fromVersion/fileName, so "scripts" with version 2 gives
 * scripts/2/QAWServerDbUpdateTables.sql.
 */
using System.IO;

namespace PlaybackHistory
{
    abstract class DatabaseUpgrader
    {
        private const string FILENAME_UPGRADEROLLBACKTABLES = "QAWServerDbRollbackTables.sql";
        private const string FILENAME_UPGRADEUPDATEDATA = "QAWServerDbUpdateData.sql";
        private const string FILENAME_UPGRADEUPDATETABLES = "QAWServerDbUpdateTables.sql";

        public abstract void UpgradeToNextVersion(PlaybackHistoryDatabase db);
        public abstract void RollbackToPreviousVersion(PlaybackHistoryDatabase db);

        /// <summary>
        /// The -1 initializer is always overwritten by the constructor.
        /// </summary>
        protected readonly int fromVersionNumber = -1;

        public DatabaseUpgrader(int fromVersionNumber)
        {
            this.fromVersionNumber = fromVersionNumber;
        }

        protected string GetUpdateTablesUpgradeScriptFilePath(string dbScriptsDirPath)
        {
            return GetUpgradeScriptFilePath(dbScriptsDirPath, FILENAME_UPGRADEUPDATETABLES);
        }

        protected string GetUpdateDataUpgradeScriptFilePath(string dbScriptsDirPath)
        {
            return GetUpgradeScriptFilePath(dbScriptsDirPath, FILENAME_UPGRADEUPDATEDATA);
        }

        protected string GetRollbackTablesUpgradeScriptFilePath(string dbScriptsDirPath)
        {
            return GetUpgradeScriptFilePath(dbScriptsDirPath, FILENAME_UPGRADEROLLBACKTABLES);
        }

        private string GetUpgradeScriptFilePath(string dbScriptsDirPath, string upgradeScriptFileName)
        {
            // The nested Combine puts the version folder between the scripts directory and the
            // file name. The three file names are the same for every version, so only the folder
            // tells versions apart.
            return Path.Combine(Path.Combine(dbScriptsDirPath, fromVersionNumber.ToString()), upgradeScriptFileName);
        }
    }
}
