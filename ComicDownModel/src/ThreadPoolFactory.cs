/*
 * Holds four process-wide pools as lazily created statics, sized from Config when each is first
 * read. Comic work gets Page_ThreadLimit runners of one thread each. Episode and image analysis
 * each get one runner with Page_ThreadLimit, and image download one runner with Image_ThreadLimit.
 * Changing a setting later does not resize a pool that already exists. Stop and StopAll forward to
 * every pool.
 */
using System.Collections.Generic;

namespace ComicDown.Model
{
    public static class ThreadPoolFactory
    {
        static ThreadPool _threadPoolForComic;
        public static ThreadPool ThreadPoolForComic
        {
            get
            {
                if(_threadPoolForComic == null)
                    _threadPoolForComic = new ThreadPool(Config.Page_ThreadLimit, 1);
                return _threadPoolForComic;
            }
        }

        static ThreadPool _threadPoolForEpisode;
        public static ThreadPool ThreadPoolForEpisode
        {
            get
            {
                if (_threadPoolForEpisode == null)
                    _threadPoolForEpisode = new ThreadPool(1, Config.Page_ThreadLimit);
                return _threadPoolForEpisode;
            }
        }

        static ThreadPool _threadPoolForImageAnalyze;
        public static ThreadPool ThreadPoolForImageAnalyze
        {
            get
            {
                if (_threadPoolForImageAnalyze == null)
                    _threadPoolForImageAnalyze = new ThreadPool(1, Config.Page_ThreadLimit);
                return _threadPoolForImageAnalyze;
            }
        }

        static ThreadPool _threadPoolForImageDownload;
        public static ThreadPool ThreadPoolForImageDownload
        {
            get
            {
                if(_threadPoolForImageDownload == null)
                    _threadPoolForImageDownload = new ThreadPool(1, Config.Image_ThreadLimit);
                return _threadPoolForImageDownload;
            }
        }

        /// <summary>
        /// Enumerating this reads each property, so it creates any pool not yet built; stopping
        /// therefore also instantiates pools that were never used.
        /// </summary>
        static IEnumerable<ThreadPool> AllPools
        {
            get
            {
                yield return ThreadPoolForComic;
                yield return ThreadPoolForEpisode;
                yield return ThreadPoolForImageAnalyze;
                yield return ThreadPoolForImageDownload;
            }
        }

        public static void Stop(object key)
        {
            foreach (ThreadPool p in AllPools)
                p.Stop(key);
        }

        public static void StopAll()
        {
            foreach (ThreadPool p in AllPools)
                p.StopAll();
        }
    }
}
