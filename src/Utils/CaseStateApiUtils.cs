using System;

namespace Quadavan.CaseStateApi.Utils
{
    /// <summary>
    /// Reads the app settings, which the Functions host hands to the app as environment variables.
    /// </summary>
    public static class CaseStateApiUtils
    {
        private const string SqlDbConnectionStringSetting = "SqlDbConnectionString";
        private const string SqlDbConnectionTimeoutSetting = "SqlDbConnectionTimeout";

        public static string GetSqlDbConnectionString()
        {
            return Environment.GetEnvironmentVariable(SqlDbConnectionStringSetting);
        }

        /// <summary>
        /// The command timeout in seconds; null, Dapper's default, when the setting is missing or
        /// not a number.
        /// </summary>
        public static int? GetSqlDbConnectionTimeout()
        {
            int timeout;
            if (int.TryParse(Environment.GetEnvironmentVariable(SqlDbConnectionTimeoutSetting), out timeout))
                return timeout;
            return null;
        }
    }
}
