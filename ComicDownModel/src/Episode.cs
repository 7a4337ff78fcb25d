/*
 * Represents one chapter of a comic: its page URL, index, name and the image list parsed from that
 * page. Save fills the image list through GetData, running an EpisodePage analysis on the episode
 * pool when the list is empty. It then saves each image in order with this episode's image events
 * attached. The two SetEvents methods remove each handler before adding it, and the episode save
 * and analyse events frame this work.
 */
using ComicDown.Model.Exceptions;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Utilities;


namespace ComicDown.Model {
    public class Episode : DataModelBase {
        #region 属性
        /// <summary>
        /// 漫画
        /// </summary>
        public Comic Comic { get; set; }

        private List<Image> _images;
        /// <summary>
        /// 当前章节图片列表
        /// </summary>
        public List<Image> Images {
            get {
                if (_images == null)
                    _images = new List<Image>();
                return _images;
            }
            set { _images = value; }
        }
        /// <summary>
        /// 章节序号
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 章节名称
        /// </summary>
        public string Name { get; set; }

        private bool isDownloading = false;

        /// <summary>
        ///  保存章节内所有图片的档案夹名
        /// </summary>
        public string FileName {
            // Zero-pads the index to three digits before the name, e.g. index 7 and name X gives
            // 007_X; wider indexes keep all their digits. Requires Comic to be set even though it
            // is not part of the result.
            get {
                if (Comic == null)
                    throw new Exception("Comic is null!");
                return string.Format("{0:D3}_{1}", Index, Name);
            }
        }
        /// <summary>
        /// 章节所在页面
        /// </summary>
        public Uri PageUrl { get; set; }
        #endregion

        #region 构造方法
        /// <summary>
        /// 只有name时的构造方法
        /// </summary>
        /// <param name="comic"></param>
        /// <param name="name"></param>
        public Episode(Comic comic, Uri url, string name) {
            this.Name = name;
            // Index comes from the name through the GetNumber extension, so image and episode
            // ordering follows that number.
            this.Index = name.GetNumber();
            this.Comic = comic;
            this.PageUrl = url;
        }

        /// <summary>
        /// 有name和index的构造方法
        /// </summary>
        /// <param name="comic"></param>
        /// <param name="name"></param>
        /// <param name="index"></param>
        public Episode(Comic comic, Uri url, string name, int index) {
            this.Name = name;
            this.Index = index;
            this.Comic = comic;
            this.PageUrl = url;
        }
        #endregion

        #region 文件
        /// <summary>
        /// 获取Episode档案夹名
        /// </summary>
        /// <returns></returns>
        public string GetPath() {
            // Nests the episode folder inside the comic folder, e.g. A[S] then 007_X when site
            // names are in folder names.
            return Path.Combine(Comic.GetPath(), FileName);
        }

        #endregion

        #region Person
        /// <summary>
        /// 向Episode添加images
        /// </summary>
        /// <param name="images"></param>
        public void AddImages(IEnumerable<Image> images) {
            // Under a lock on the list, an image is skipped only when one already held has the
            // same page by UriHelper.EqualPages and a non-null, equal Url. An existing image with
            // a null Url never counts as a match. The list is then sorted by Index.
            lock (Images) {
                foreach (var image in images) {
                    if (Images.Find(o => UriHelper.EqualPages(o.PageUrl, image.PageUrl) && (o.Url != null && o.Url.Equals(image.Url))) == null)
                        Images.Add(image);
                }
                Images.Sort(CompareImage);
            }
        }

        /// <summary>
        /// Orders by Index ascending; equal indexes compare equal, so their relative order after
        /// sorting is not fixed.
        /// </summary>
        private int CompareImage(Image a, Image b) {
            if (a.Index != b.Index)
                return a.Index < b.Index ? -1 : 1;
            else
                return 0;
        }
        #endregion

        #region 保存Episode

        /// <summary>
        /// 保存Episode所有图片
        /// </summary>
        public void Save() {
            // While isDownloading is set, another Save returns at once without doing anything.
            if (isDownloading)
                return;
            isDownloading = true;
            // Keeps the comic's LastDownloadEpisode at the highest Index saved so far; an equal
            // index does not replace it.
            if (Comic.LastDownloadEpisode == null) {
                Comic.LastDownloadEpisode = this;
            } else {
                if (Comic.LastDownloadEpisode.Index < this.Index)
                    Comic.LastDownloadEpisode = this;
            }

            // When images are already listed, SaveImages runs here before the counter changes.
            // Otherwise it is queued, and isDownloading is cleared once the job is queued rather
            // than when it finishes.
            GetData((o) => { SaveImages(); });
            this.Comic.EpisodeDownloadTimes++;
            isDownloading = false;
        }
        /// <summary>
        /// 保存图片
        /// </summary>
        private void SaveImages() {
            if(OnEpisodeSaveStart != null)
                OnEpisodeSaveStart(this);

            // Holding the list lock while saving keeps AddImages from changing the list mid-loop.
            lock (Images) {
                foreach (var image in Images) {
                    // Each image gets this episode's current image handlers just before it is
                    // saved.
                    image.SetEvent( OnImageSaveStart, OnImageSaveEnd);
                    image.Save();
                }
            }
            if (OnEpisodeSaveEnd != null)
                OnEpisodeSaveEnd(this);
        }
        #endregion
        #region Events
        public event EpisodeEvent OnEpisodeSaveStart;
        public event EpisodeEvent OnEpisodeSaveEnd;

        public event EpisodeEvent OnEpisodeAnalyseStart;
        public event EpisodeEvent OnEpisodeAnalyseEnd;

        protected event PageEvent OnAnalysePageStart;
        public event ImageEvent OnImageSaveStart;
        public event ImageEvent OnImageSaveEnd;
        /// <summary>
        /// Each handler is removed before being added, so repeated calls with the same delegates
        /// leave exactly one subscription each.
        /// </summary>
        public void SetEvents(ImageEvent episode_OnImageSaveStart,
            ImageEvent episode_OnImageSaveEnd,
            PageEvent Page_OnAnalysePageStart,
            EpisodeEvent Episode_OnEpisodeSaveStart) {
            ////解除先前绑定的方法
            OnImageSaveStart -= episode_OnImageSaveStart;
            //绑定新方法
            OnImageSaveStart += episode_OnImageSaveStart;

            OnImageSaveEnd -= episode_OnImageSaveEnd;
            OnImageSaveEnd += episode_OnImageSaveEnd;

            OnAnalysePageStart -= Page_OnAnalysePageStart;
            OnAnalysePageStart += Page_OnAnalysePageStart;

            OnEpisodeSaveStart -= Episode_OnEpisodeSaveStart;
            OnEpisodeSaveStart += Episode_OnEpisodeSaveStart;
        }
        /// <summary>
        /// Same remove-then-add pattern, here for the analyse events and the image save events.
        /// </summary>
        public void SetAnalyseAndSaveEvents(
            EpisodeEvent onEpisodeAnalyseStart,
            EpisodeEvent onEpisodeAnalyseEnd,
            ImageEvent onImageSaveStart,
            ImageEvent onImageSaveEnd) {
            ////解除先前绑定的方法
            OnEpisodeAnalyseStart -= onEpisodeAnalyseStart;
            //绑定新方法
            OnEpisodeAnalyseStart += onEpisodeAnalyseStart;

            OnEpisodeAnalyseEnd -= onEpisodeAnalyseEnd;
            OnEpisodeAnalyseEnd += onEpisodeAnalyseEnd;

            OnImageSaveStart -= onImageSaveStart;
            OnImageSaveStart += onImageSaveStart;

            OnImageSaveEnd -= onImageSaveEnd;
            OnImageSaveEnd += onImageSaveEnd;
        }
        #endregion
        #region Data
        /// <summary>
        /// 当前章节数据是否已经下载
        /// </summary>
        public override bool IsFilled {
            // An empty image list means not filled, so GetData will analyse the episode page.
            get {
                if (Images.Count == 0)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// Runs the page analysis on the calling thread. Any failure is replaced by a LoadException
        /// naming the comic, site and episode, and the original exception is not kept.
        /// </summary>
        protected override void FillData() {
            try {
                EpisodePage episodePage = new EpisodePage();
                episodePage.Episode = this;
                episodePage.Url = PageUrl;
                episodePage.Site = this.Comic.Site;
                episodePage.RunAnalyseNoThread();
            } catch {
                throw new LoadException(string.Format("{0}[{1}]-{2}: 图片列表读取失败！", this.Comic.Name, Comic.Site.Name, this.Name));
            }
        }
        /// <summary>
        /// Raised before the filled check, so it fires even when no analysis follows.
        /// </summary>
        protected override void BeforeFillData() {
            if(OnEpisodeAnalyseStart != null)
                OnEpisodeAnalyseStart(this);
        }
        protected override void AfterFillData() {
            if (OnEpisodeAnalyseEnd != null)
                OnEpisodeAnalyseEnd(this);
        }
        protected override ThreadPool ThreadPool {
            get {
                return ThreadPoolFactory.ThreadPoolForEpisode;
            }
        }
        /// <summary>
        /// Jobs for every episode of one comic share that comic as their key in the episode pool.
        /// </summary>
        protected override object ThreadKey {
            get { return Comic; }
        }
        #endregion
    }
}
