/*
 * Holds what a database connection needs: the provider name, the connection string, the scripts
 * directory and a list of required directory paths.
 */
using System.Collections.Generic;

namespace PlaybackHistory
{
    public class DatabaseConnectionRequirements
    {
        private List<string> requiredDirPaths;

        public DatabaseConnectionRequirements(string providerInvariantName, string connectionString,
                                              string dbScriptsDirPath, IEnumerable<string> requiredDirPaths)
        {
            ProviderInvariantName = providerInvariantName;
            ConnectionString = connectionString;
            DbScriptsDirPath = dbScriptsDirPath;
            // Copies the paths so later changes to the caller's collection don't show up here; a
            // null argument throws at this point.
            this.requiredDirPaths = new List<string>(requiredDirPaths);
        }

        public string ProviderInvariantName { get; private set; }
        public string ConnectionString { get; private set; }
        public string DbScriptsDirPath { get; private set; }
        public IEnumerable<string> RequiredDirPaths { get { return requiredDirPaths; } }
    }
}
