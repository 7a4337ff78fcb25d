/*
 * Exposes application settings as static properties. Most of them read and write one named key
 * through ConfigHelper, passing a default to the reader and storing every typed value as its
 * ToString text. Enum settings are parsed back case-insensitively, and numeric and boolean
 * settings use typed defaults. A few values are computed rather than stored: some from the working
 * directory, some from the fixed Host root, some from other settings. The last-selected comic is
 * stored only as a hash code and found again by searching SystemData.ComicList. The machine key is
 * computed once and cached in a static field.
 */
using System;
using System.IO;
using System.Drawing;
using System.Linq;
using Utilities;

namespace ComicDown.Model
{
    public static class Config
    {
        #region Local Save

        #region BasePath
        /// <summary>
        /// 保存漫画的根目录
        /// 如果OK有问题，返回当前系统目录
        /// </summary>
        public static string BasePath
        {
            // Falls back to the current working directory when the stored folder does not exist,
            // and writes that fallback back so the stored value and later reads agree. For
            // example, a stored path on a removed drive is replaced by the working directory on
            // the next read.
            get
            {
                string str = ConfigHelper.GetConfig("BasePath", Environment.CurrentDirectory);
                if (Directory.Exists(str))
                    return str;
                ConfigHelper.SetConfig("BasePath", Environment.CurrentDirectory);
                return Environment.CurrentDirectory;
            }
            set
            {
                ConfigHelper.SetConfig("BasePath", value);
            }
        }
        #endregion

        #region CoverBasePath
        /// <summary>
        /// 封面的保存目录
        /// </summary>
        public static string CoverBasePath
        {
            get
            {
                // Not configurable: this is always the covers subfolder of the current working
                // directory, so it moves if the process starts from another folder.
                return Path.Combine(Environment.CurrentDirectory, "covers");
            }
        }
        #endregion

        #region Order
        public static Order Order
        {
            get
            {
                string str = ConfigHelper.GetConfig("Order", Order.Asc.ToString());
                // Case-insensitive parse of the stored name. Text that names no Order member makes
                // Enum.Parse throw rather than fall back to Asc.
                Order o = (Order)Enum.Parse(typeof(Order), str, true);
                return o;
            }
            set
            {
                ConfigHelper.SetConfig("Order", value.ToString());
            }
        }
        #endregion

        #region Page_ThreadLimit

        public static int Page_ThreadLimit
        {
            get
            {
                // Default 5. ThreadPoolFactory uses this as the runner count of the comic pool and
                // as the per-runner thread limit of the episode and image-analysis pools, read
                // once when each pool is first created.
                return ConfigHelper.GetConfig("Page_ThreadLimit", 5);
            }
            set
            {
                ConfigHelper.SetConfig("Page_ThreadLimit", value.ToString());
            }
        }
        #endregion

        #region Image_ThreadLimit

        public static int Image_ThreadLimit
        {
            get
            {
                // Default 2. This sizes the image download pool and also divides
                // ConnectionSpeedLimit in ThreadConnectionSpeedLimit.
                return ConfigHelper.GetConfig("Image_ThreadLimit", 2);
            }
            set
            {
                ConfigHelper.SetConfig("Image_ThreadLimit", value.ToString());
            }
        }
        #endregion

        #region Retry_Times

        public static int Retry_Times
        {
            get
            {
                // Default 3, stored as text like the other numeric settings.
                return ConfigHelper.GetConfig("Retry_Times", 3);
            }
            set
            {
                ConfigHelper.SetConfig("Retry_Times", value.ToString());
            }
        }
        #endregion

        #region CreateFolderPerEpisode
        /// <summary>
        /// 每个章节分别创建一个文件夹
        /// </summary>
        public static bool CreateFolderPerEpisode
        {
            get
            {
                return ConfigHelper.GetConfig("CreateFolderPerEpisode", true);
            }
            set
            {
                ConfigHelper.SetConfig("CreateFolderPerEpisode", value.ToString());
            }
        }
        #endregion

        #region LastComicName
        public static string LastComicName
        {
            get
            {
                return ConfigHelper.GetConfig("LastComicName", "");
            }
            set
            {
                ConfigHelper.SetConfig("LastComicName", value);
            }
        }
        #endregion

        #region LastComicOrder
        public static Order LastComicOrder
        {
            get
            {
                // Stored under its own key, separate from Order and LastEpisodeOrder, so each list
                // keeps its own sort direction. It is parsed the same way as Order.
                string str = ConfigHelper.GetConfig("LastComicOrder", Order.Asc.ToString());
                Order o = (Order)Enum.Parse(typeof(Order), str, true);
                return o;
            }
            set
            {
                ConfigHelper.SetConfig("LastComicOrder", value.ToString());
            }
        }
        #endregion

        #region LastEpisodeOrder
        public static Order LastEpisodeOrder
        {
            get
            {
                string str = ConfigHelper.GetConfig("LastEpisodeOrder", Order.Asc.ToString());
                Order o = (Order)Enum.Parse(typeof(Order), str, true);
                return o;
            }
            set
            {
                ConfigHelper.SetConfig("LastEpisodeOrder", value.ToString());
            }
        }
        #endregion

        #region UniqueKey
        /// <summary>
        /// Cache for UniqueKey; an empty value means it has not been computed yet.
        /// </summary>
        static string _uniqueKey = string.Empty;
        public static string UniqueKey
        {
            get
            {
                // Returns the cached value after the first computation, so the hardware queries
                // run once per process.
                if (!string.IsNullOrEmpty(_uniqueKey)) return _uniqueKey;
                _uniqueKey = MachineCodeHelper.GetCpuCode() + MachineCodeHelper.GetHardiskCode();
                // If both hardware codes come back empty, the key falls back to a fixed
                // placeholder. Because the placeholder is not empty, later reads use the cache
                // instead of querying again.
                if (string.IsNullOrEmpty(_uniqueKey))
                    _uniqueKey = "Unkown";
                return _uniqueKey;
            }
        }
        #endregion

        #endregion

        public static Version Version
        {
            get
            {
                // Hard-coded application version. It appears in FormTitle and is sent as the
                // version parameter of SoftWindowUrl.
                return new Version("1.6.8.0");
            }
        }

        public static string Host
        {
            get
            {
                // Root address that every URL in the HostRelated region is appended to. It ends
                // with a slash so the relative file names join directly.
                return "http://comic.calretro.example/";
            }
        }

        #region HostRelated
        public static string VersionUrl
        {
            get
            {
                return Host + "v.php";
            }
        }

        public static string LogUrl
        {
            get
            {
                return Host + "log1_5.php";
            }
        }

        public static string ListUrl
        {
            get
            {
                return Host + "list1_6.php";
            }
        }

        public static string TestConnectionUrl
        {
            get
            {
                return Host + "status.html";
            }
        }

        public static string SoftWindowUrl
        {
            get
            {
                // Builds the query from three values: the system Control colour as an HTML colour
                // with its first character dropped, the cached UniqueKey, and Version.
                return Host + string.Format("softwindow.php?bgcolor={0}&userkey={1}&version={2}", ColorHelper.ToHtmlColor(SystemColors.Control).Substring(1), UniqueKey, Version);
            }
        }
        #endregion

        #region Other

        public static int LogBufferAmount
        {
            get
            {
                // Fixed at 10 and not read from the configuration.
                return 10;
            }
        }

        public static string FormTitle
        {
            get
            {
                return "漫画下载器 " + Version + " - Calretro.Cn";
            }
        }
        #endregion
        
        #region DataSource

        public static string DBPath
        {
            get
            {
                // Data folder under the current working directory; like CoverBasePath, it is not
                // configurable.
                return Path.Combine(Environment.CurrentDirectory, "Data");
            }
        }

        public static Version DBVersion
        {
            get
            {
                // Default 1.0.0.0. The stored text goes straight to the Version constructor, which
                // throws on malformed text.
                return new Version(ConfigHelper.GetConfig("DBVersion", "1.0.0.0"));
            }
            set
            {
                ConfigHelper.SetConfig("DBVersion", value.ToString());
            }
        }
        #endregion

        public static Comic LastSelectedComic
        {
            get
            {
                // Only the hash code of the selected comic is stored, so the lookup succeeds only
                // when a comic in SystemData.ComicList returns the same GetHashCode value as when
                // it was saved. Otherwise the result is null, and also when nothing was stored
                // (default 0) and no comic hashes to 0.
                int hashcode = ConfigHelper.GetConfig("LastComicHashCode", 0);

                return SystemData.ComicList.FirstOrDefault(o => o.GetHashCode() == hashcode);
            }
            set
            {
                // Null is ignored, so clearing the selection leaves the previously stored hash
                // code in place.
                if (value == null) return;
                ConfigHelper.SetConfig("LastComicHashCode", value.GetHashCode().ToString());
            }
        }

        public static SelectType LastComicListRadio
        {
            get
            {
                string str = ConfigHelper.GetConfig("LastComicListRadio", SelectType.All.ToString());
                // Defaults to SelectType.All and is parsed case-insensitively like the Order
                // settings.
                SelectType o = (SelectType)Enum.Parse(typeof(SelectType), str, true);
                return o;
            }
            set
            {
                ConfigHelper.SetConfig("LastComicListRadio", value.ToString());
            }
        }

        #region Proxy Config
        public static int ProxySelectIndex
        {
            get
            {
                // The proxy settings are kept as an index plus raw strings, with 0 and empty
                // strings as defaults. The port is stored as text and is not validated here.
                return ConfigHelper.GetConfig("ProxySelectIndex", 0);
            }
            set
            {
                ConfigHelper.SetConfig("ProxySelectIndex", value.ToString());
            }
        }

        public static string ProxyAddress
        {
            get
            {
                return ConfigHelper.GetConfig("ProxyAddress", "");
            }
            set
            {
                ConfigHelper.SetConfig("ProxyAddress", value);
            }
        }

        public static string ProxyPort
        {
            get
            {
                return ConfigHelper.GetConfig("ProxyPort", "");
            }
            set
            {
                ConfigHelper.SetConfig("ProxyPort", value);
            }
        }

        public static string ProxyUsername
        {
            get
            {
                return ConfigHelper.GetConfig("ProxyUsername", "");
            }
            set
            {
                ConfigHelper.SetConfig("ProxyUsername", value);
            }
        }

        public static string ProxyPassword
        {
            get
            {
                return ConfigHelper.GetConfig("ProxyPassword", "");
            }
            set
            {
                ConfigHelper.SetConfig("ProxyPassword", value);
            }
        }
        #endregion
        #region ConnectionSpeedLimit

        public static decimal ThreadConnectionSpeedLimit
        {
            get
            {
                // Splits the overall limit evenly across the image download threads using decimal
                // division. For example, 2048 with the default 2 threads gives 1024 per thread.
                return ConnectionSpeedLimit / Config.Image_ThreadLimit;
            }
        }

        public static decimal ConnectionSpeedLimit
        {
            get
            {
                // Default 2048; stored as text through value.ToString(), fraction included.
                decimal limit;
                // TryParse makes unparseable stored text fall back to 2048 instead of throwing,
                // unlike the Enum and Version settings.
                return decimal.TryParse(ConfigHelper.GetConfig("ConnectionSpeedLimit", "2048"), out limit) ? limit : 2048;
            }
            set
            {
                ConfigHelper.SetConfig("ConnectionSpeedLimit", value.ToString());
            }
        }

        #endregion

        public static bool ConnectionSpeedLimitNotCheck
        {
            get
            {
                return ConfigHelper.GetConfig("ConnectionSpeedLimitNotCheck", true);
            }
            set
            {
                ConfigHelper.SetConfig("ConnectionSpeedLimitNotCheck", value.ToString());
            }
        }

        public static bool PromptWhileDownloadDone
        {
            get
            {
                return ConfigHelper.GetConfig("PromptWhileDownloadDone", true);
            }
            set
            {
                ConfigHelper.SetConfig("PromptWhileDownloadDone", value.ToString());
            }
        }

        public static bool FolderWithSiteName
        {
            get
            {
                // Defaults to false, unlike the other boolean settings here, which default to
                // true.
                return ConfigHelper.GetConfig("FolderWithSiteName", false);
            }
            set
            {
                ConfigHelper.SetConfig("FolderWithSiteName", value.ToString());
            }
        }

        public static string WebBrowserDefaultValue
        {
            get
            {
                // Fixed HTML content, not read from the configuration.
                return "<div style='text-align:left;margin-bottom:5px;'>有什么意见和建议，请到我的博客留言。</div>" +
                    "\r\n<div style='text-align:right;'>我的博客：<a href='http://calretro.example/'>http://calretro.example</a></div>";
            }
        }
    }
}
