/*
 * Holds one comic's details, its episode list and download counters, and drives saving it. Save
 * goes through the base GetData. When episodes or the author are missing, GetData first fills the
 * comic by running a ComicPage analysis. It then saves each episode in list order, attaching this
 * comic's image and episode events to each one first. The cover path is resolved lazily: a cached
 * file is used if present, otherwise a download is queued and the remote address returned. Refresh
 * re-runs the fill and marks a newly added episode, while StartInform and StopInform keep at most
 * one Informer per comic.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Text;
using System.Threading;
using ComicDown.Model;
using HtmlAgilityPack;
using IComparer = System.Collections.IComparer;

namespace ComicDown.Model
{
    public class Comic : DataModelBase
    {
        private List<Episode> _episodes;
        /// <summary>
        /// Never returns null: a missing list, including one cleared by assigning null, is replaced
        /// by a new empty list on the next read.
        /// </summary>
        public List<Episode> Episodes
        {
            get
            {
                if (_episodes == null)
                {
                    _episodes = new List<Episode>();
                }
                return _episodes;
            }
            set
            {
                _episodes = value;
            }
        }

        public NameValue Name
        {
            get;
            set;
        }


        public string CoverImageBasePath
        {
            get
            {
                return Config.CoverBasePath;
            }
        }
        /// <summary>
        /// Returns the local cover file when it exists and is non-empty. Otherwise it queues a
        /// background download to that file and returns the remote address so the cover can still
        /// be shown. With no cover URI it returns an empty string. The file name is the comic name,
        /// an underscore and the last segment of the URI path, e.g. comic A with a path ending in
        /// cover.jpg gives A_cover.jpg in the cover folder.
        /// </summary>
        public string CoverImagePath
        {
            get
            {
                if (CoverImageUri == null)
                {
                    return string.Empty;
                }
                string name = System.IO.Path.GetFileName(CoverImageUri.AbsolutePath);
                name = (string)Name + "_" + name;
                string filename = Path.Combine(CoverImageBasePath, name);
                FileInfo fi = new FileInfo(filename);
                if (fi.Exists && fi.Length > 0)
                {
                    return filename;
                }
                // The folder has to exist before the download can write the file into it.
                if (!Directory.Exists(CoverImageBasePath))
                {
                    Directory.CreateDirectory(CoverImageBasePath);
                }
                // Each read made while the file is still missing or empty queues another download
                // job on the cover pool.
                CoverImageThreadPool.Add((o) =>
                {
                    WebClient wc = new WebClient();
                    // The client is disposed only when its asynchronous download completes,
                    // because it has to stay alive until then.
                    wc.DownloadFileCompleted += (s, e) => wc.Dispose();
                    wc.DownloadFileAsync(CoverImageUri, filename);
                });
                return CoverImageUri.ToString();
            }
        }
        /// <summary>
        /// Static, so this one pool serves cover downloads for every comic.
        /// </summary>
        private static ThreadPool CoverImageThreadPool = new ThreadPool(2, 1);

        public Uri CoverImageUri { get; set; }

        public string Author { get; set; }

        /// <summary>
        /// Empty until NewestEpisode is set, for example by Refresh.
        /// </summary>
        public string Newest
        {
            get
            {
                if (NewestEpisode != null)
                {
                    return NewestEpisode.Name;
                }
                return string.Empty;
            }
        }

        public string FinishStatus { get; set; }

        public string Introduction { get; set; }

        public Uri PageUrl { get; set; }

        public Site Site { get; set; }

        /// <summary>
        /// Checks the folder that GetPath would give, without creating it.
        /// </summary>
        public bool DirectoryExists
        {
            get
            {
                string path = this.GetPath();
                return Directory.Exists(path);
            }
        }


        public Comic()
        {

        }

        /// <summary>
        /// Derives the pinyin form of the name and passes everything on to the four-argument
        /// constructor.
        /// </summary>
        public Comic(string name, Uri url, Site site)
            : this(name, Utilities.ChineseCharHelper.GetPinyin(name), url, site)
        {

        }

        public Comic(string name, string pinyin, Uri url, Site site)
        {
            // The name goes through ClearFileName because it becomes part of folder and file
            // names. The pinyin is attached to that cleaned result.
            Name = Utilities.FileHelper.ClearFileName(name);
            Name.PinYinName = pinyin;
            PageUrl = url;
            Site = site;
        }

        /// <summary>
        /// Builds the comic folder under Config.BasePath. With FolderWithSiteName set, the site
        /// name follows in brackets, e.g. comic A on site S gives A[S]; otherwise the folder is
        /// just A.
        /// </summary>
        public string GetPath()
        {
            if (Config.FolderWithSiteName)
            {
                string name = string.Format("{1}[{0}]", Site.Name, Name);
                return Path.Combine(Config.BasePath, name);
            }
            else
            {
                return Path.Combine(Config.BasePath, Name);
            }
        }

        /// <summary>
        /// Merges under a lock on the list, skipping any episode whose page URL matches one already
        /// held according to UriHelper.EqualPages. This also drops duplicates within the incoming
        /// set, since each is added before the next is checked. The list is then sorted by Index
        /// ascending; that sort is not stable, so equal indexes may swap order.
        /// </summary>
        public void AddEpisodes(IEnumerable<Episode> episodes)
        {
            lock (Episodes)
            {
                foreach (Episode episode in episodes)
                {
                    if (Episodes.Find(o => Utilities.UriHelper.EqualPages(o.PageUrl, episode.PageUrl)) == null)
                    {
                        Episodes.Add(episode);
                    }
                }
                Episodes.Sort((a, b) => a.Index.CompareTo(b.Index));
            }
        }

        public event ComicEvent OnComicSaveStart;
        public event ComicEvent OnComicSaveEnd;

        public event EpisodeEvent OnEpisodeSaveStart;
        public event EpisodeEvent OnEpisodeSaveEnd;

        public event ImageEvent OnImageSaveStart;
        public event ImageEvent OnImageSaveEnd;

        /// <summary>
        /// If the comic is already filled, its episodes are saved on the calling thread. Otherwise
        /// the save is queued on the comic pool, so OnComicSaveEnd can be raised before any episode
        /// has been saved.
        /// </summary>
        public void Save()
        {
            if (OnComicSaveStart != null)
            {
                OnComicSaveStart(this);
            }
            GetData((data) =>
            {
                SaveEpisodes();
            });
            if (OnComicSaveEnd != null)
            {
                OnComicSaveEnd(this);
            }
        }

        /// <summary>
        /// Episodes are processed in list order. Each episode.Save runs its own GetData, so image
        /// saving may continue after this method returns.
        /// </summary>
        private void SaveEpisodes()
        {
            foreach (Episode episode in Episodes)
            {
                // Taken off first, so a second Save does not attach the handlers twice.
                episode.OnImageSaveStart -= OnImageSaveStart;
                episode.OnImageSaveEnd -= OnImageSaveEnd;
                episode.OnEpisodeSaveStart -= OnEpisodeSaveStart;
                episode.OnEpisodeSaveEnd -= OnEpisodeSaveEnd;
                episode.OnImageSaveStart += OnImageSaveStart;
                episode.OnImageSaveEnd += OnImageSaveEnd;

                episode.OnEpisodeSaveStart += OnEpisodeSaveStart;
                episode.OnEpisodeSaveEnd += OnEpisodeSaveEnd;

                episode.Save();
            }
        }

        /// <summary>
        /// Filled only with at least one episode and a non-empty author; anything less makes
        /// GetData run FillData.
        /// </summary>
        public override bool IsFilled
        {
            get
            {
                if (Episodes.Count == 0)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(Author))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Runs a ComicPage analysis on the calling thread with this comic attached, raising the
        /// global count of comics under analysis meanwhile. Any exception is caught and discarded,
        /// so the decrement still runs. A failed fill leaves the comic as it was, and the GetData
        /// callback still runs afterwards.
        /// </summary>
        protected override void FillData()
        {
            Interlocked.Increment(ref SystemStatus.AnalyseingComicCount);
            int failTime = 0;
            try
            {
                var cp = new ComicPage()
                {

                    Url = PageUrl,
                    Comic = this,
                    Site = Site
                };
                cp.RunAnalyseNoThread();
            }
            catch
            {
                failTime++;
            }
            Interlocked.Decrement(ref SystemStatus.AnalyseingComicCount);
        }

        protected override ThreadPool ThreadPool
        {
            get
            {
                return ThreadPoolFactory.ThreadPoolForComic;
            }
        }

        /// <summary>
        /// The comic itself is the key for its jobs in the comic pool; Episode uses this same comic
        /// as its key in the episode pool.
        /// </summary>
        protected override object ThreadKey
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Public counters read by IsDownloadDone; nothing in this class updates them.
        /// </summary>
        public int AnalysingEpisodeCount;
        public int AlldownloadEpisodeCount;
        public int AllDownloadImageCount;
        public int DownloadingImageCount;
        public int FinishedImageCount;
        public bool IsDownloading;

        /// <summary>
        /// True only while downloading, with no episode still being analysed and finished images
        /// equal to all images. For example, 40 of 40 gives true and 39 of 40 gives false.
        /// </summary>
        public bool IsDownloadDone
        {
            get
            {
                bool ret = this.IsDownloading;
                ret = ret && this.AnalysingEpisodeCount == 0;
                ret = ret && this.AllDownloadImageCount == this.FinishedImageCount;
                return ret;
            }
        }

        public bool IsStopped { get; set; }

        public int DownloadTimes { get; set; }
        public int EpisodeDownloadTimes { get; set; }

        private string _lastDownloadEpisodeName = string.Empty;
        /// <summary>
        /// Prefers the name of LastDownloadEpisode, which Episode.Save keeps at the highest-indexed
        /// episode saved. Without it, the stored name is used, then a fixed placeholder text. The
        /// setter only changes that stored fallback.
        /// </summary>
        public string LastDownloadEpisodeName
        {
            get
            {
                if (LastDownloadEpisode == null)
                {
                    if (string.IsNullOrEmpty(_lastDownloadEpisodeName))
                    {
                        return "没有记录";
                    }
                    return _lastDownloadEpisodeName;
                }
                return LastDownloadEpisode.Name;
            }
            set
            {
                _lastDownloadEpisodeName = value;
            }
        }

        public Episode LastDownloadEpisode { get; set; }

        public bool IsFavourite { get; set; }

        /// <summary>
        /// Hashes the comic name text followed by the site name, so equal names on different sites
        /// usually hash differently. Name and Site must not be null here.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder(Name.ToString());
            sb.Append(Site.Name);
            return sb.ToString().GetHashCode();
        }

        public bool IsInformed { get; set; }
        private Informer _informer { get; set; }
        public Episode NewestEpisode { get; set; }
        /// <summary>
        /// Stops any running informer before creating a new one, so a comic has at most one. The
        /// arguments go straight to Informer.
        /// </summary>
        public void StartInform(int second, InformEvent inform, bool isDownload)
        {
            StopInform();
            _informer = new Informer(this, second, inform, isDownload);
        }

        public void StopInform()
        {
            if (_informer != null)
            {
                _informer.Stop();
                _informer = null;
            }
        }

        /// <summary>
        /// Snapshots the episode list and re-runs FillData on the calling thread. If the list grew,
        /// it walks the list from the end and takes the first episode absent from the snapshot as
        /// NewestEpisode. When episodes arrive through AddEpisodes, which sorts by Index, this is
        /// the highest-indexed new one; e.g. 10 growing to 12 picks the last entry if it is new.
        /// With no growth, NewestEpisode is left unchanged.
        /// </summary>
        public void Refresh()
        {
            Episode[] eps = new Episode[Episodes.Count];
            Episodes.CopyTo(eps);

            FillData();
            if (Episodes.Count > eps.Length)
            {
                for (int i = Episodes.Count - 1; i >= 0; i--)
                {
                    Episode ep = Episodes[i];
                    if (!Utilities.ArrayHelper.Contains<Episode>(eps, ep))
                    {
                        NewestEpisode = ep;
                        return;
                    }
                }
            }
        }
    }
}
