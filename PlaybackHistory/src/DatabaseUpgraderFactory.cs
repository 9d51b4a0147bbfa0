/*
 * Maps the current schema version to the upgrader that moves it up one step. Only 1, 2 and 3 are
 * handled; any other version yields null, which callers must check.
 */
namespace PlaybackHistory
{
    static class DatabaseUpgraderFactory
    {
        public static DatabaseUpgrader CreateDatabaseUpgrader(int fromVersionNumber)
        {
            DatabaseUpgrader upgrader = null;

            if (fromVersionNumber == 1)
            {
                upgrader = new DatabaseUpgraderV1ToV2();
            }
            else if (fromVersionNumber == 2)
            {
                upgrader = new DatabaseUpgraderV2ToV3();
            }
            else if (fromVersionNumber == 3)
            {
                upgrader = new DatabaseUpgraderV3ToV4();
            }

            return upgrader;
        }
    }
}
