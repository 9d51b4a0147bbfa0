/*
 * Scripts-only upgrade from version 1, reading the folder named 1.
 */
namespace PlaybackHistory
{
    internal class DatabaseUpgraderV1ToV2 : DatabaseUpgraderScriptsOnly
    {
        public DatabaseUpgraderV1ToV2() : base(1)
        {

        }
    }
}
