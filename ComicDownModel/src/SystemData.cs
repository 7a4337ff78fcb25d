/*
 * Holds the program-wide shared state: the supported sites, the main comic list, and lists of
 * downloading and already-notified comics. The comic list can be loaded from SQLite, refreshed
 * page by page through a pool, or filled from each site's own comic events. It can then be written
 * back to SQLite on a separate thread.
 */
using Utilities;
using System;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Collections.Generic;

namespace ComicDown.Model
{
    public static class SystemData
    {
        #region 属性
        /// <summary>
        /// 网站列表
        /// </summary>
        static Site[] _siteList;
        /// <summary>
        /// Built on the first read and then reused; the array order decides which site GetSite
        /// returns when several match.
        /// </summary>
        public static Site[] SiteList
        {
            get
            {
                if (_siteList == null)
                {
                    _siteList = new Site[]
                    {
                        new Site("漫点", "http://www.comicspot.net/",new ComicPotAnalyzer(), Encoding.UTF8),
                        new Site("笨狗漫画","http://www.bengou.com/",new BenGouAnalyzer(),Encoding.UTF8),
                        new Site("漫漫看","http://www.manmankan.com/",new ManmankanAnalyzer()),
                        new Site("Kukudm","http://comic.kukudm.com/",new KuKuDmAnalyzer()),
                        new Site("有妖气","http://www.u17.com/", new U17Analyzer(), Encoding.UTF8),
                        new Site("Veryim","http://www.veryim.com/", new VeryimAnalyzer(), Encoding.UTF8),
                        new Site("动漫屋", "http://www.dm5.com/", new Dm5Analyzer(), Encoding.UTF8)
                    };
                }
                return _siteList;
            }
        }
        /// <summary>
        /// Returns the first site whose Url shares a domain with the comic address, or null if none
        /// does.
        /// </summary>
        public static Site GetSite(Uri comicUri)
        {
            return SiteList.Where(o => Utilities.UriHelper.IsSameDomain(o.Url, comicUri)).FirstOrDefault();
        }

        /// <summary>
        /// 漫画列表
        /// </summary>
        public static ComicList ComicList = new ComicList();
        /// <summary>
        /// Shared by every job in the page chain that RefreshComicList starts.
        /// </summary>
        static ThreadPool ThreadPool = new ThreadPool(1, 2);
        #endregion

        #region 方法
        /// <summary>
        /// Returns at once; the write runs on a background thread.
        /// </summary>
        public static void UpdateComicListToSQLite()
        {
            new Thread(() =>
            {
                // Other code can read this counter to see that a SQLite write is in progress. The
                // finally block keeps it balanced when UpdateComics throws.
                System.Threading.Interlocked.Increment(ref SystemStatus.UpdatingSqlCount);
                try
                {
                    ConfigHelper.SQL.UpdateComics(ComicList);
                }
                finally
                {
                    System.Threading.Interlocked.Decrement(ref SystemStatus.UpdatingSqlCount);
                }
            }).Run();
        }
        public delegate void DoneEvent();
        /// <summary>
        /// 刷新漫画
        /// </summary>
        /// <param name="done"></param>
        public static void RefreshComicList(DoneEvent done)
        {
            // Page 0 starts the chain; later pages are reached only through each page's GetNext.
            _refreshComicListFromPage(0, done);
        }
        /// <summary>
        /// Pages form a chain starting at index 0. Each page queues the next through GetNext as a
        /// new pool job rather than looping here. done runs when a page reports Done or fails. The
        /// return value is always 0.
        /// </summary>
        static int _refreshComicListFromPage(int index, DoneEvent done)
        {
            ThreadPool.Add(o =>
            {
                // Any exception ends the chain at this page; done still runs.
                try
                {
                    var listPage = new ListPage();
                    listPage.Encoding = Encoding.UTF8;
                    listPage.Url = new Uri(Config.ListUrl);
                    // The field is read when the job runs, so pages already queued keep adding to
                    // whichever list the field held at that time, even if InitComicList replaces
                    // it later.
                    listPage.ComicList = ComicList;
                    listPage.PageIndex = index;
                    // Calling GetNext(i) queues page i as another pool job and passes the same
                    // done along, so the last page of the chain still reaches it.
                    listPage.GetNext = i =>
                    {
                        _refreshComicListFromPage(i, done);
                        return 0;
                    };
                    listPage.Done = () =>
                    {
                        if (done != null)
                        {
                            done();
                        }
                        return 0;
                    };
                    // The analysis runs inside this pool job; any call to GetNext or Done happens
                    // from here.
                    listPage.RunAnalyseNoThread();
                }
                catch
                {
                    if (done != null)
                    {
                        done();
                    }
                }
            });
            return 0;
        }
        public static void RefreshComicListFromSource()
        {
            foreach (var site in SiteList)
            {
                // Taken off first, so a second call does not attach the handler twice.
                site.OnComicsAdded -= AddSiteComics;
                site.OnComicsAdded += AddSiteComics;
                // Comics reach the shared list when the site raises OnComicsAdded, not when this
                // call returns.
                site.LoadComics();
            }
        }
        static void AddSiteComics(Site s)
        {
            // Appends the site's whole Comics collection each time the event fires.
            ComicList.AddRange(s.Comics);
        }
        /// <summary>
        /// 初始化列表
        /// </summary>
        public static void InitComicList()
        {
            var comics = SQLite.Instance.GetComics();
            // Replaces the field rather than filling the old list, so anything still holding the
            // previous list keeps the old contents.
            ComicList = new ComicList(comics,false);
        }
        /// <summary>
        /// 当前正在下载的漫画
        /// </summary>
        public static ComicList DownloadingComic = new ComicList();
        /// <summary>
        /// 已通知的漫画
        /// </summary>
        public static ComicList InformedComics = new ComicList();
        #endregion


    }
}
