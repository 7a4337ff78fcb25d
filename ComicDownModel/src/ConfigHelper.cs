/*
 * Keeps application settings in a static name–value collection that is loaded from the SQLite
 * store on first use of the class, and typed getters read from it with fallbacks. SetConfig
 * changes only the in-memory collection, and nothing reaches the database until Save writes the
 * whole collection back. The string constants are the keys callers pass to SetConfig and
 * GetConfig.
 */
using System;
using System.Collections.Specialized;
using Utilities;

namespace ComicDown.Model
{
    public static class ConfigHelper
    {
        public const String BasePath = "BasePath";
        public const String Order = "Order";
        public const String Page_ThreadLimit = "Page_ThreadLimit";
        public const String Image_ThreadLimit = "Image_ThreadLimit";
        public const String Retry_Times = "Retry_Times";
        public const String CreateFolderPerEpisode = "CreateFolderPerEpisode";
        public const String LastComicName = "LastComicName";
        public const String LastComicOrder = "LastComicOrder";
        public const String LastEpisodeOrder = "LastEpisodeOrder";
        public const String DBVersion = "DBVersion";
        public const String LastComicHashCode = "LastComicHashCode";
        public const String LastComicListRadio = "LastComicListRadio";
        public const String ProxySelectIndex = "ProxySelectIndex";
        public const String ProxyAddress = "ProxyAddress";
        public const String ProxyPort = "ProxyPort";
        public const String ProxyUsername = "ProxyUsername";
        public const String ProxyPassword = "ProxyPassword";
        public const String ConnectionSpeedLimit = "ConnectionSpeedLimit";
        public const String ConnectionSpeedLimitNotCheck = "ConnectionSpeedLimitNotCheck";
        public const String PromptWhileDownloadDone = "PromptWhileDownloadDone";
        public const String FolderWithSiteName = "FolderWithSiteName";

        /// <summary>
        /// The static constructor replaces this with whatever SQLite returns, and the getters treat
        /// a null collection as a signal to use the default.
        /// </summary>
        private static NameValueCollection configs = new NameValueCollection();

        public static SQLite SQL = SQLite.Instance;

        static ConfigHelper()
        {
            // Runs once, before the first member access; SQL is already set because its
            // initializer comes before this constructor body.
            configs = SQL.GetConfigs();
        }

        public static void Save()
        {
            // The shared counter goes up for the length of the write and comes back down in
            // finally, so it is restored even when InsertOrUpdateAll throws.
            System.Threading.Interlocked.Increment(ref SystemStatus.UpdatingSqlCount);
            try
            {
                SQL.InsertOrUpdateAll(configs);
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref SystemStatus.UpdatingSqlCount);
            }
        }

        public static void SetConfig(String key, String value)
        {
            configs[key] = value;
        }

        /// <summary>
        /// A missing key and an empty string both yield defaultValue, so a stored empty string
        /// cannot be read back as empty.
        /// </summary>
        public static String GetConfig(String key, String defaultValue)
        {
            if (configs == null)
            {
                return defaultValue;
            }
            String value = configs[key];
            if (String.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return value;
        }


        public static bool GetConfig(String key, bool defaultValue)
        {
            if (configs == null)
            {
                return defaultValue;
            }
            // Reads through the string overload, so a missing or empty value becomes the default's
            // text and parses back to it; "True" or "false" in any case parse, while something
            // like "yes" falls to defaultValue.
            String value = GetConfig(key, defaultValue.ToString());
            bool result = false;
            if (bool.TryParse(value, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static Int32 GetConfig(String key, Int32 defaultValue)
        {
            if (configs == null)
            {
                return defaultValue;
            }
            // Example: a stored "8" returns 8, while "abc" or a value outside Int32 range fails
            // TryParse and returns defaultValue.
            String value = GetConfig(key, defaultValue.ToString());
            Int32 result = 0;
            if (Int32.TryParse(value, out result))
            {
                return result;
            }
            return defaultValue;
        }
    }
}
