/*
 * Shows one comic's details (cover, author, status, latest episode, last download, source link)
 * and passes user actions to the host through events. SetComic stores the comic and Bind copies
 * its fields into info labels that are created on first use, into the star and inform icons, and
 * into the start button's text and menu. ShowLoading and HideLoading share a counter, so the
 * loading icon hides only after every ShowLoading call has been matched. ShowLoading also binds a
 * placeholder comic, which clears the display. BeginDownload and FinishDownload go through Invoke,
 * so worker threads can call them.
 */
#region

using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ComicDown.Model;
using Utilities;
using Thread = ComicDown.Model.Thread;
using Image = System.Drawing.Image;

#endregion

namespace UIControl.Controls
{
    public partial class ComicViewControl : UserControl
    {
        /// <summary>
        /// Number of ShowLoading calls not yet matched by HideLoading; it never drops below zero.
        /// </summary>
        private int loadingCount;
        /// <summary>
        /// Placeholder bound while loading. Bind compares by reference against this instance, so
        /// its empty data never raises the load-failure dialog.
        /// </summary>
        private Comic loadingComic = new Comic("", new Uri("http://author-blog.example/"),new Site("","http://author-blog.example/",null)) { Name = "", Author = "", FinishStatus = "", Introduction = "" };

        /// <summary>
        /// These label fields stay null until the matching Label* property is first read, which
        /// InitTexts does from the constructor.
        /// </summary>
        protected Component.InfoLabel _label_author;
        protected Component.InfoLabel _label_status;
        protected Component.InfoLabel _label_latest;
        protected Component.InfoLabel _label_lastdownload;
        protected Component.InfoLinkLabel _label_source;

        private Comic _comic;
        /// <summary>
        /// One settings dialog is kept for the control's lifetime and reused on every
        /// btnSettings_Click.
        /// </summary>
        private Settings Settings = new Settings();
      
        public event OnFavouriteClickEvent OnFavouriteClicked;
        public event OnStartClickEvent OnStartClicked;
        public event OnStopClickEvent OnStopClicked;
        public event OnInformClickEvent OnInformClicked;
        public delegate void OnFavouriteClickEvent(Comic comic);
        public delegate void OnStartClickEvent();
        public delegate void OnStopClickEvent();
        public delegate void OnInformClickEvent(Comic comic);
        public delegate void ThreadDelegate();

        /// <summary>
        /// InitializeComponent must run first, because the calls after it use the designer-created
        /// controls and InitTexts adds the labels to pInfo.
        /// </summary>
        public ComicViewControl()
        {
            InitializeComponent();
            InitImages();
            InitTexts();
            InitBrowser();
        }

        /// <summary>
        /// Its size scales with the form under Mono too, as ComicListControl's does.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // OR-ing in BoundsSpecified.Size makes the base class scale the size even when the
            // caller asked to scale only the location.
            base.ScaleControl(factor, specified | BoundsSpecified.Size);
        }

        private void InitBrowser()
        {
            webBrowser.Text = Config.WebBrowserDefaultValue;
        }
        protected void InitImages()
        {
            // The cover's InitialImage serves as the empty-cover picture until SetCover assigns an
            // ImageLocation.
            pbCover.Image = pbCover.InitialImage;
            pbListLoading.BringToFront();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The lambda passed to Thread.Run calls Invoke, so Navigate runs on the UI thread. Any
            // exception from navigation is swallowed, so loading the page cannot break OnLoad.
            Thread.Run(() => this.Invoke(new ThreadDelegate(
                () =>
                {
                    try
                    {
                        webBrowser.Navigate(Config.SoftWindowUrl);
                    }
                    catch { }
                })));
        }

        public void ShowMessage(string msg)
        {
            MessageBox.Show(msg);
        }

        /// <summary>
        /// Every call must be matched by HideLoading. For example, two ShowLoading calls followed
        /// by one HideLoading leave the count at 1 and the icon visible. Binding loadingComic
        /// resets the labels to its empty values.
        /// </summary>
        public void ShowLoading()
        {
            loadingCount++;
            pbListLoading.Visible = true;
            pbListLoading.BringToFront();
            pbCover.Image = pbCover.InitialImage;
            this.SetComic(loadingComic);
        }

        public void HideLoading()
        {
            // Guards against underflow when HideLoading is called more often than ShowLoading; the
            // icon still hides at zero.
            if (loadingCount > 0)
                loadingCount--;
            if (loadingCount != 0)
                return;
            pbListLoading.Visible = false;
        }
        //更改漫画信息
        #region Info
        public Component.InfoLabel LabelAuthor
        {
            // Each read refreshes the content from the current comic. Bind then assigns the same
            // value again, so reading the property alone is enough to update the label.
            get
            {
                string key = "作  者：";
                if (_label_author == null)
                {
                    _label_author = CreateLabel(key);
                }
                if (_comic != null)
                    _label_author.Content = _comic.Author;
                return _label_author;
            }
        }

        public Component.InfoLabel LabelStatus
        {
            get
            {
                string key = "状  态：";
                if (_label_status == null)
                {
                    _label_status = CreateLabel(key);
                }
                if (_comic != null)
                    _label_status.Content = _comic.FinishStatus;
                return _label_status;
            }
        }

        public Component.InfoLabel LabelLatest
        {
            get
            {
                string key = "最新话：";
                if (_label_latest == null)
                {
                    _label_latest = CreateLabel(key);
                }
                if (_comic != null)
                    _label_latest.Content = _comic.Newest;
                return _label_latest;
            }
        }

        public Component.InfoLabel LabelLastDownload
        {
            get
            {
                string key = "最近下载：";
                if (_label_lastdownload == null)
                {
                    _label_lastdownload = CreateLabel(key);
                }
                if (_comic != null)
                    _label_lastdownload.Content = _comic.LastDownloadEpisodeName;
                return _label_lastdownload;
            }
        }

        /// <summary>
        /// Besides the site name, this also sets the link target to the comic's page URL.
        /// </summary>
        public Component.InfoLinkLabel LabelSource
        {
            get
            {
                string key = "来  源：";
                if (_label_source == null)
                {
                    _label_source = CreateLinkLabel(key);
                }
                if (_comic != null)
                {
                    _label_source.Content = _comic.Site.Name;
                    _label_source.Link = _comic.PageUrl;
                }
                return _label_source;
            }
        }

        public string Introduction
        {
            get
            {
                if (_comic != null)
                    return _comic.Introduction;
                return string.Empty;
            }
        }
        /// <summary>
        /// The star's ErrorImage and InitialImage serve as the "off" and "on" icons. A null comic
        /// counts as not favourited.
        /// </summary>
        public Image FavouriteImage
        {
            get
            {
                if (_comic == null || !_comic.IsFavourite)
                    return pbStar.ErrorImage;
                else
                    return pbStar.InitialImage;
            }
        }

        /// <summary>
        /// Uses the same scheme as FavouriteImage, applied to the inform icon and the IsInformed
        /// flag.
        /// </summary>
        public Image InformImage
        {
            get
            {
                if (_comic == null || !_comic.IsInformed)
                    return pbInform.ErrorImage;
                else
                    return pbInform.InitialImage;
            }
        }

        public Comic Comic
        {
            get { return _comic; }
        }

        /// <summary>
        /// The tooltip goes just under the info icon. With pInfoButton at (133,12), pbInfo at (0,0)
        /// and a height of 20, the point is (133,32).
        /// </summary>
        private void pbInfo_MouseEnter(object sender, EventArgs e)
        {
            string intro = Introduction;
            if (string.IsNullOrEmpty(intro))
                intro = "没有简介";
            Point point = pInfoButton.Location;
            point.X += pbInfo.Location.X;
            point.Y += pbInfo.Location.Y + pbInfo.Height;
            ToolTipIntro(intro, this, point);
        }

        private void pbInfo_MouseLeave(object sender, EventArgs e)
        {
            ttIntro.Hide(this);
        }

        /// <summary>
        /// Uses the same placement as pbInfo. With the star at (19,0), the point is (152,32).
        /// Without a comic the tooltip shows a loading text instead of a state.
        /// </summary>
        private void pbStar_MouseEnter(object sender, EventArgs e)
        {
            Point point = pInfoButton.Location;
            point.X += pbStar.Location.X;
            point.Y += pbStar.Location.Y + pbStar.Height;
            if (_comic != null)
            {
                string tips = _comic.IsFavourite ? "已收藏" : "未收藏";
                ToolTipIntro(tips, this, point);
            }
            else
            {
                ToolTipIntro("载入中...", this, point);
            }
        }
        private void pbStar_MouseLeave(object sender, EventArgs e)
        {
            ttIntro.Hide(this);
        }


        //收藏
        private void pbStar_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks are ignored until a comic with at least one episode is bound.
            if (_comic == null || _comic.Episodes.Count == 0)
                return;
            // The icon and the flag flip together before the event fires, so OnFavouriteClicked
            // handlers see the new IsFavourite value.
            if (_comic.IsFavourite)
            {
                pbStar.Image = pbStar.ErrorImage;
                _comic.IsFavourite = false;
            }
            else
            {
                pbStar.Image = pbStar.InitialImage;
                _comic.IsFavourite = true;
            }
            if (OnFavouriteClicked != null)
                OnFavouriteClicked(_comic);
            Log.Add(_comic, LogType.Favourite);
        }

        //打开目录
        private void btnFolder_Click(object sender, EventArgs e)
        {
            Log.Add("click folder button");
            if (_comic == null)
            {
                MessageBox.Show(this, "没有选中漫画！", "出错了", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The folder is opened only if GetPath already exists; otherwise a warning names the
            // comic. Process.Start on a directory opens it in the shell.
            if (!Directory.Exists(_comic.GetPath()))
            {
                MessageBox.Show(this, string.Format("{0}还没有被下载过！", _comic.Name), "出错了", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Process.Start(_comic.GetPath());
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            Log.Add("click settings button");
            // ShowDialog is modal. The Visible check keeps a second open request from reaching the
            // same dialog while it is showing.
            if (!this.Settings.Visible)
            {
                this.Settings.ShowDialog(this);
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            if (_comic == null)
                return;
            // Raises start when the comic is not downloading or has been stopped, and stop
            // otherwise. For example, IsDownloading true with IsStopped false raises
            // OnStopClicked.
            if (!_comic.IsDownloading || _comic.IsStopped)
            {
                Log.Add("click start button");
                if (OnStartClicked != null)
                    this.OnStartClicked();
            }
            else
            {
                Log.Add("click stop button");
                if (OnStopClicked != null)
                    this.OnStopClicked();
            }
        }

        /// <summary>
        /// Invoke runs the delegate on the UI thread and waits for it. While a download runs, the
        /// split button has no context menu; FinishDownload puts StartMenuStrip back.
        /// </summary>
        public void BeginDownload()
        {
            this.Invoke(new ThreadDelegate(delegate
            {
                this.sbStart.Text = "暂停下载";
                this.sbStart.ContextMenuStrip = null;
            }));
        }

        public void FinishDownload()
        {
            this.Invoke(new ThreadDelegate(delegate
            {
                this.sbStart.Text = "开始下载";
                this.sbStart.ContextMenuStrip = StartMenuStrip;
            }));
        }

        private void llWebSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Log.Add("click blog link");
            UriHelper.GoTo("http://author-blog.example/");
        }

        //订阅
        private void pbInform_MouseClick(object sender, MouseEventArgs e)
        {
            // Mirrors pbStar_MouseClick, toggling IsInformed and the inform icon before
            // OnInformClicked fires.
            if (_comic == null || _comic.Episodes.Count == 0)
                return;
            if (_comic.IsInformed)
            {
                pbInform.Image = pbInform.ErrorImage;
                _comic.IsInformed = false;
            }
            else
            {
                pbInform.Image = pbInform.InitialImage;
                _comic.IsInformed = true;
            }
            if (OnInformClicked != null)
                OnInformClicked(_comic);
            Log.Add(_comic, LogType.Inform);
        }

        /// <summary>
        /// Clears the subscription state without raising OnInformClicked. A comic must be bound,
        /// because _comic is dereferenced without a check.
        /// </summary>
        public void UnSelectpbInform()
        {
            pbInform.Image = pbInform.ErrorImage;
            _comic.IsInformed = false;
        }
        private void pbInform_MouseEnter(object sender, EventArgs e)
        {
            Point point = pInfoButton.Location;
            point.X += pbInform.Location.X;
            point.Y += pbInform.Location.Y + pbInform.Height;
            if (_comic != null)
            {
                string tips = _comic.IsInformed ? "已订阅" : "未订阅";
                ToolTipIntro(tips, this, point);
            }
            else
            {
                ToolTipIntro("载入中...", this, point);
            }
        }

        private void pbInform_MouseLeave(object sender, EventArgs e)
        {
            ttIntro.Hide(this);
        }
        #endregion

        //更改漫画信息
        public void SetComic(Comic comic)
        {
            // The stored comic is the one that Bind, the Label* properties and the click handlers
            // all read.
            _comic = comic;
            Bind();
        }

        /// <summary>
        /// Reads the checked state of the item on CancelButtonMenuStrip; CheckOnClick lets the user
        /// toggle it.
        /// </summary>
        public bool DeleteFilesWhileStop { get { return this.DeleteFilesToolStripMenuItem.Checked; } }

        public void Bind()
        {
            // With no comic, nothing changes and the previous display stays.
            if (_comic == null)
                return;

            // A real comic whose data is not filled only triggers the dialog, with "No" as the
            // default; labels and cover keep their old contents. loadingComic skips this check by
            // reference.
            if (_comic != loadingComic && !_comic.IsFilled)
            {
                string name = string.Format("{0}[{1}]", _comic.Name, _comic.Site.Name);
                string message = string.Format("无法取得 {0} 的数据\r\n该漫画可能已经被删除，或者网站正在维护\r\n是否打开网页确认？", name);
                DialogResult result = MessageBox.Show(message, "读取数据失败", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.Yes)
                    UriHelper.RedirectTo(_comic.PageUrl.ToString());
            }
            else
            {
                gbComicInfo.Text = _comic.Name;
                SetCover(_comic.CoverImagePath);
                LabelAuthor.Content = _comic.Author;
                LabelStatus.Content = _comic.FinishStatus;
                LabelLatest.Content = _comic.Newest;
                LabelLastDownload.Content = _comic.LastDownloadEpisodeName;
                LabelSource.Content = _comic.Site.Name;
                LabelSource.Link = _comic.PageUrl;
                pbStar.Image = FavouriteImage;
                pbInform.Image = InformImage;
            }

            // Only the state "downloading, not done, not stopped" shows the pause text. Every
            // other combination, such as IsDownloading true with IsDownloadDone true, resets to
            // start.
            if (_comic.IsDownloading && !_comic.IsDownloadDone && !_comic.IsStopped)
            {
                this.BeginDownload();
            }
            else
            {
                this.FinishDownload();
            }
        }

        /// <summary>
        /// Mono's PictureBox loads ImageLocation with one WebClient and refuses a new address
        /// while the last one is still loading; the cover then stays as it is.
        /// </summary>
        private void SetCover(string path)
        {
            // Skipping an unchanged path avoids reloading a cover that is already showing or
            // loading.
            if (pbCover.ImageLocation == path)
                return;
            try
            {
                pbCover.ImageLocation = path;
            }
            catch (NotSupportedException)
            {
            }
        }

        protected void InitTexts()
        {
            this.pInfo.Controls.Add(LabelSource);
            this.pInfo.Controls.Add(LabelLastDownload);
            this.pInfo.Controls.Add(LabelLatest);
            this.pInfo.Controls.Add(LabelStatus);
            this.pInfo.Controls.Add(LabelAuthor);
        }

        protected Component.InfoLabel CreateLabel(string text)
        {
            var label = new Component.InfoLabel(text)
            {
                Dock = DockStyle.Top
            };
            return label;
        }

        protected Component.InfoLinkLabel CreateLinkLabel(string text)
        {
            var label = new Component.InfoLinkLabel(text)
            {
                Dock = DockStyle.Top
            };
            return label;
        }

        /// <summary>
        /// Inserts "\r\n" whenever a line reaches 25 characters, and existing CR or LF characters
        /// restart the count. For example, 60 characters with no breaks become lines of 25, 25 and
        /// 10 characters, 64 characters in total. After an insert, index skips the two new
        /// characters so they are not counted.
        /// </summary>
        private void ToolTipIntro(string intro, Control control, Point point)
        {
            // Null or empty text shows no tooltip at all.
            if (string.IsNullOrEmpty(intro))
                return;
            int length = intro.Length;
            int index = 0, lineLen = 0;
            while (index < length)
            {
                if (intro[index] == '\r' || intro[index] == '\n')
                    lineLen = 0;

                if (lineLen == 25)
                {
                    intro = intro.Substring(0, index) + "\r\n" + intro.Substring(index);
                    index += 2;
                    lineLen = 0;
                    length = intro.Length;
                }
                index++;
                lineLen++;
            }
            // The tooltip is placed relative to this control, at the point computed by the
            // mouse-enter handler.
            ttIntro.Show(intro, this, point);
        }
        private void CreateFolderPerEpisodeMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            // The check mark writes straight into Config; no local copy is kept.
            Config.CreateFolderPerEpisode = CreateFolderPerEpisodeMenuItem.Checked;
        }

        private void PopWhileDoneToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            Config.PromptWhileDownloadDone = PopWhileDoneToolStripMenuItem.Checked;
        }

        private void sbStart_Click(object sender, EventArgs e)
        {
            // Before the menu is used, the check marks are reloaded from Config, so they show the
            // current values and not a stale check state.
            CreateFolderPerEpisodeMenuItem.Checked = Config.CreateFolderPerEpisode;
            PopWhileDoneToolStripMenuItem.Checked = Config.PromptWhileDownloadDone;
        }
    }
}
