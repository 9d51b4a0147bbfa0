/*
 * Scripts-only upgrade from version 2, reading the folder named 2.
 */
namespace PlaybackHistory
{
    internal class DatabaseUpgraderV2ToV3 : DatabaseUpgraderScriptsOnly
    {
        public DatabaseUpgraderV2ToV3() : base(2)
        {

        }
    }
}
