/*
 * Holds process-wide counters for pages, comics, episodes and images being analysed or downloaded,
 * and derives progress and done flags from them. The fields are public and static; Comic.FillData
 * changes its comic counter with Interlocked.
 */
namespace ComicDown.Model {
    /// <summary>
    /// 系统状态
    /// </summary>
    public static class SystemStatus {
        /// <summary>
        /// 正在更新数据库条数
        /// </summary>
        public static int UpdatingSqlCount;

        /// <summary>
        /// 正在分析的页面数
        /// </summary>
        public static int AnalyseingPageCount = 0;
        /// <summary>
        /// 正在分析的漫画数
        /// </summary>
        public static int AnalyseingComicCount = 0;

        /// <summary>
        /// 是否正在分析导航中的漫画
        /// </summary>
        public static bool IsAnalysingComicList = false;

        /// <summary>
        /// 分配下载的漫画总数
        /// </summary>
        public static int AllDownloadComicCount = 0;

        /// <summary>
        /// Subtracts the size of SystemData.DownloadingComic from the assigned total, e.g. 5
        /// assigned with 2 in that collection gives 3.
        /// </summary>
        public static int DownloadingComicCount {
            get { return AllDownloadComicCount - SystemData.DownloadingComic.Count; }
        }

        /// <summary>
        /// 系统是否处于下载中
        /// </summary>
        public static bool IsDownloading {
            // True while any episode is still being analysed, any image is downloading, or any
            // image is being analysed.
            get { return !IsAnalyseEpisodeDone || !IsDownloadImageDone || AnalyseingImageCount != 0; }
        }


        /// <summary>
        /// 需要下载章节数
        /// </summary>
        public static int AnalyseingEpisodeCount = 0;
        /// <summary>
        /// 分析中的图片数
        /// </summary>
        public static int AnalyseingImageCount = 0;
        /// <summary>
        /// 下载中的图片数
        /// </summary>
        public static int DownloadingImageCount = 0;

        /// <summary>
        /// 分配下载的章节总数
        /// </summary>
        public static int AllAnalyseEpisodeCount = 0;
        /// <summary>
        /// 分配下载的图片总数
        /// </summary>
        public static int AllDownloadImageCount = 0;

        /// <summary>
        /// 已经下载的章节数
        /// </summary>
        public static int FinishedAnalyseEpisodeCount {
            // Total minus those still in analysis, e.g. 10 assigned with 3 in analysis gives 7.
            get { return AllAnalyseEpisodeCount - AnalyseingEpisodeCount; }
        }
        public static bool IsAnalyseEpisodeDone {
            // Equal exactly when AnalyseingEpisodeCount is zero, whatever the total.
            get { return AllAnalyseEpisodeCount == FinishedAnalyseEpisodeCount; }
        }
        public static int FinishedDownloadImageCount {
            get { return AllDownloadImageCount - DownloadingImageCount; }
        }
        public static bool IsDownloadImageDone {
            // Likewise true exactly when DownloadingImageCount is zero.
            get { return AllDownloadImageCount == FinishedDownloadImageCount; }
        }


    }
}
