/*
 * Main window that links the comic list, the episode list and the comic view: choosing a comic
 * fetches its data in the background and binds both panels, and the start and stop buttons drive
 * downloads. Worker threads return to the UI thread through Invoke. OnLoad first prepares the
 * local database if needed, then wires events, then loads the comic list. Download counters in
 * SystemStatus and on each Comic are changed under countLock by StartDownload, StopDownload and
 * the episode and image callbacks. On close, settings are saved, downloads are stopped and the
 * form waits for pending favourite writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ComicDown.Model;
using System.Threading;
using UIControl.Controls;
using Image = ComicDown.Model.Image;
using Utilities;

namespace UIControl {
	public partial class ComicMainForm: Form {
		/// <summary>
		/// Parameterless delegate used to wrap the lambdas passed to Invoke, which needs a concrete
		/// delegate type.
		/// </summary>
		public delegate void ThreadDelegate();

		/// <summary>
		/// Shared database handle used for first-run setup, favourite updates and saving a comic
		/// once its download completes.
		/// </summary>
		public SQLite SQLite = ConfigHelper.SQL;
		/// <summary>
		/// Guards every read-modify-write of the download counters, which the UI thread and many
		/// worker callbacks touch at once.
		/// </summary>
		private readonly object countLock = new object();

		public ComicMainForm() {
			InitializeComponent();
		}

		/// <summary>
		/// InitDataFile blocks until the database is ready, so the event and data binding after it
		/// see initialised tables. Both status labels are cleared of their designer text.
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			Log.Add("start program");
			base.OnLoad(e);
			InitDataFile();
			checkNewVersion();
			Text = Config.FormTitle;
			this.tsslTextStatus.Text = string.Empty;
			this.ttslNumberStatus.Text = string.Empty;
			notifyIcon1.Text = Config.FormTitle;
			BindControlEvents();
			BindControlData();
		}

		private void checkNewVersion() {
			// The version result arrives later through the HasNewVersion callback.
			VersionHelper.HasNewVersion(new NewVersionCallback(HasNewVersion));
		}

		/// <summary>
		/// Prompts only when the current version is strictly lower; an equal or newer one shows
		/// nothing. Answering Yes opens the download page through UriHelper.
		/// </summary>
		private void HasNewVersion(Version curVersion, Version newVersion) {
			if (curVersion < newVersion) {
				var msg = string.Format("当前版本是：{0}\r\n最新版本是：{1}\r\n是否下载新版本？", curVersion, newVersion);
				var r = MessageBox.Show(msg, "有新版本啦", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
				if (r == DialogResult.Yes) {
					UriHelper.GoTo("http://comic.example/");
				}
			}
		}

		/// <summary>
		/// When tables or comics must be created, the form hides and a modal ProgressForm is shown.
		/// A worker creates the tables, sets progress to 20, seeds comics with progress 60, then
		/// closes the dialog and shows the form again through Invoke.
		/// </summary>
		protected void InitDataFile() {
			if (SQLite.NeedToCreateTable || SQLite.NeedToInsertComics) {
				this.Hide();
				var pf = new ProgressForm("漫画下载器正在初始化本地数据...可能需要1-2分钟时间", "如果您是漫画下载器的老用户，原有的数据（包括设置、收藏等）将被保留", "1.6版将带来更稳定的性能，更快的下载速度和更好的用户体验", "最新收录了动漫屋，并新增了暂停功能");
				ComicDown.Model.Thread.Run(delegate()	{
					SQLite.CreateTables();
					this.Invoke(new ThreadDelegate(() => {
						pf.UpdateProgress(20);
					}));
					SQLite.InitComics(delegate() {
						this.Invoke(new ThreadDelegate(() => {
							pf.UpdateProgress(60);
						}));
					});
					this.Invoke(new ThreadDelegate(() => {
						pf.Close();
						this.Show();
					}));
				});
				// ShowDialog holds OnLoad here until the worker closes the dialog.
				pf.ShowDialog(this);
			}
		}

		#region events

		/// <summary>
		/// Called once from OnLoad; each call adds another set of handlers.
		/// </summary>
		public void BindControlEvents() {
			BindComicListControlEvents();
			BindEpisodeListEvents();
			BindComicViewEvents();
		}

		public void BindControlData() {
			BindComicListControlData();
		}

		/// <summary>
		/// The loading indicator is shown on the UI thread; the comic list is then built and handed
		/// to the control on a worker.
		/// </summary>
		public void BindComicListControlData() {
			this.comicListControl.ShowLoading();
			new ComicDown.Model.Thread(delegate() {
				SystemData.InitComicList();
				comicListControl.InitAllComics(SystemData.ComicList);
			}).Run();
		}

		public void BindComicListControlEvents() {
			// The refresh flag is cleared and the indicator hidden on the UI thread, then the
			// refreshed list is written to SQLite on the callback's own thread.
			comicListControl.OnRefresh += o =>
			{
				SystemStatus.IsAnalysingComicList = true;
				comicListControl.ShowLoading();
				SystemData.RefreshComicList(new SystemData.DoneEvent(() => {
					this.Invoke(new ThreadDelegate(() => {
						SystemStatus.IsAnalysingComicList = false;
						comicListControl.HideLoading();
					}));
					SystemData.UpdateComicListToSQLite();
				}));
			};
			comicListControl.OnSelectedComicChanged += o =>
			{
				// A null selection changes neither panel.
				if (o == null) {
					return;
				}
				this.episodeListContorl.ShowLoading();
				this.comicViewControl.ShowLoading();
				// The bind methods drop the result if another comic has been selected while this
				// one was loading.
				o.GetData(new GetDataDelegate((c) => {
					this.Invoke(new ThreadDelegate(() => {
						this.BindEpisodeListData(c as Comic);
						this.BindComicViewData(c as Comic);
					}));
				}));
			};
		}

		public void BindEpisodeListEvents() {
			// Clears the selected comic's episode list, then calls GetData and rebinds that same
			// comic object rather than the callback's argument.
			this.episodeListContorl.OnRefresh += delegate() {
				Comic comic = this.comicListControl.SelectedComic;
				if (comic == null) {
					return;
				}
				this.episodeListContorl.ShowLoading();
				comic.Episodes = null;
				comic.GetData(new GetDataDelegate((c) => {
					this.Invoke(new ThreadDelegate(() => {
						this.BindEpisodeListData(comic);
					}));
				}));
			};
		}

		public void BindEpisodeListData(Comic comic) {
			// Guards against a late callback overwriting the list for a comic that is no longer
			// selected; the loading indicator is hidden either way.
			if (comic == this.comicListControl.SelectedComic) {
				this.episodeListContorl.SetEpisodes(comic.Episodes);
			}
			this.episodeListContorl.HideLoading();
		}

		public void BindComicViewEvents() {
			this.comicViewControl.OnFavouriteClicked += delegate(Comic c){
				// When the list shows marked comics it is rebound, so a toggled favourite appears
				// or disappears at once.
				if (this.comicListControl.SelectedType == SelectType.Marked) {
					this.comicListControl.Bind();
				}
				// The count is raised before the worker starts, so OnClosed cannot see zero while
				// a write is still pending; it falls again even when the write fails.
				Interlocked.Increment(ref SystemStatus.UpdatingSqlCount);
				ComicDown.Model.Thread.Run(delegate() {
					try {
						this.SQLite.Update(c);
					} finally {
						Interlocked.Decrement(ref SystemStatus.UpdatingSqlCount);
					}
				});
			};
			this.comicViewControl.OnStartClicked += delegate() {
				IEnumerable<Episode> ieEpisodes = this.episodeListContorl.SelectedEpisodes;
				this.StartDownload(ieEpisodes);
			};
			// Stops the comic shown in the view, which can differ from the one selected in the
			// list.
			this.comicViewControl.OnStopClicked += delegate() {
				this.StopDownload(this.comicViewControl.Comic);
			};
			this.comicViewControl.OnInformClicked+=delegate(Comic c) {
				// A subscribed comic joins InformedComics and a modal InformForm gets two
				// callbacks: one opens a NewestEpisodePopForm on the UI thread, the other clears
				// the view's inform button. Unsubscribing removes it and calls StopInform.
				if (c.IsInformed) {
					SystemData.InformedComics.Add(c);
					var comic = c;
					var showPop = new InformEvent(delegate(bool newest) {
						this.Invoke(new ThreadDelegate(() => {
							new NewestEpisodePopForm(comic.NewestEpisode, newest).Show();
						}));
					});
					var stopInform = new InformEvent(delegate(bool newest) {
						this.comicViewControl.UnSelectpbInform();
					});
					new InformForm(comic, showPop, stopInform).ShowDialog(this);
				} else {
					SystemData.InformedComics.Remove(c);
					c.StopInform();
				}
			};
		}

		#endregion

		/// <summary>
		/// Counts for the whole batch are added before any episode starts. Example: three selected
		/// episodes add 3 to both global episode counts and to the comic's two episode counts, and
		/// raise AllDownloadComicCount by 1. With no selected comic, only the global episode counts
		/// change.
		/// </summary>
		public void StartDownload(IEnumerable<Episode> ieEpisodes) {
			List<Episode> aySelectedEpisodes = ieEpisodes.ToList();
			// Episodes are saved in Index order: ascending for Asc, descending otherwise.
			if(Config.Order == Order.Asc) {
				aySelectedEpisodes.Sort((Episode a, Episode b) => { return a.Index.CompareTo(b.Index); });
			} else {
				aySelectedEpisodes.Sort((Episode a, Episode b) => { return b.Index.CompareTo(a.Index); });
			}
			Comic comic = this.comicListControl.SelectedComic;
			int count = aySelectedEpisodes.Count();
			lock (countLock) {
				SystemStatus.AnalyseingEpisodeCount += count;
				SystemStatus.AllAnalyseEpisodeCount += count;
				if (comic != null) {
					comic.AnalysingEpisodeCount += count;
					comic.AlldownloadEpisodeCount += count;
					comic.DownloadTimes++;
					SystemData.DownloadingComic.Add(comic);
					SystemStatus.AllDownloadComicCount++;
					comic.IsStopped = false;
					comic.IsDownloading = true;
				}
			}
			this.comicViewControl.BeginDownload();
			this.UpdateNumberStatus();
			// From the UI thread, Invoke runs the rebind at once and synchronously.
			this.Invoke(new ThreadDelegate(() => {
				this.comicViewControl.Bind();
			}));
			foreach (Episode e in aySelectedEpisodes) {
				// The four callbacks are attached before Save so that the work Save starts reports
				// through them.
				e.SetAnalyseAndSaveEvents(new EpisodeEvent(EpisodeAnalyseStart), new EpisodeEvent(EpisodeAnalyseEnd), new ImageEvent(ImageSaveStart), new ImageEvent(ImageSaveEnd));
				e.Save();
			}
		}

		/// <summary>
		/// Takes the comic's own totals out of the global ones, then zeroes them. Example: a comic
		/// with AlldownloadEpisodeCount 5 and AnalysingEpisodeCount 2 lowers AllAnalyseEpisodeCount
		/// by 5 and AnalyseingEpisodeCount by 2. The comic's workers are stopped only after the
		/// lock is released.
		/// </summary>
		public void StopDownload(Comic comic) {
			lock (countLock) {
				SystemStatus.AllDownloadComicCount--;
				SystemStatus.AllAnalyseEpisodeCount -= comic.AlldownloadEpisodeCount;
				SystemStatus.AnalyseingEpisodeCount -= comic.AnalysingEpisodeCount;
				SystemStatus.AllDownloadImageCount -= comic.AllDownloadImageCount;
				SystemStatus.DownloadingImageCount -= comic.DownloadingImageCount;
				SystemData.DownloadingComic.Remove(comic);
				// IsStopped is set under the same lock as the callbacks' counter updates, so a
				// callback either counts before the totals above are taken out or skips its update.
				comic.IsStopped = true;
				comic.FinishedImageCount = 0;
				comic.DownloadingImageCount = 0;
				comic.AllDownloadImageCount = 0;
				comic.AnalysingEpisodeCount = 0;
				comic.AlldownloadEpisodeCount = 0;
			}
			ThreadPoolFactory.Stop(comic);
			this.Invoke(new ThreadDelegate(() => {
				this.comicViewControl.Bind();
			}));
			comic.IsDownloading = false;
			this.UpdateNumberStatus();
		}

		/// <summary>
		/// Only reports progress; counters change when analysis ends.
		/// </summary>
		private void EpisodeAnalyseStart(Episode e) {
			string text = string.Format("{0}：正在分析剧集{1}...", e.Comic.Name, e.Name);
			this.SetStatusText(text);
		}

		private void EpisodeAnalyseEnd(Episode e) {
			// Counters change only for comics that are not stopped. Otherwise totals already
			// reduced by StopDownload would be reduced a second time. Episodes end on several
			// threads at once, so the counters change under one lock.
			lock (countLock)
			if (!e.Comic.IsStopped) {
				SystemStatus.AnalyseingEpisodeCount--;
				// The episode's images move into the image totals: an episode with 20 images adds
				// 20 to the downloading, total and analysing image counts, globally and on the
				// comic.
				SystemStatus.DownloadingImageCount += e.Images.Count;
				SystemStatus.AllDownloadImageCount += e.Images.Count;
				SystemStatus.AnalyseingImageCount += e.Images.Count;
				e.Comic.AllDownloadImageCount += e.Images.Count;
				e.Comic.DownloadingImageCount += e.Images.Count;
				e.Comic.AnalysingEpisodeCount--;
			}

			string text = string.Format("{0}：剧集{1}分析完成", e.Comic.Name, e.Name);
			this.SetStatusText(text);
			this.UpdateNumberStatus();
			Log.Add(e);
		}

		/// <summary>
		/// An image moving from analysis to download lowers the analysing count by one, skipped for
		/// stopped comics.
		/// </summary>
		private void ImageSaveStart(Image img) {
			lock (countLock)
			if (!img.Episode.Comic.IsStopped) {
				SystemStatus.AnalyseingImageCount--;
			}
			string text = string.Format("{0}：开始下载图片{1}...", img.Episode.Comic.Name, img.Name);
			this.SetStatusText(text);
			this.UpdateNumberStatus();
		}

		/// <summary>
		/// Finished images move from downloading to finished on the comic; the global downloading
		/// count falls by one.
		/// </summary>
		private void ImageSaveEnd(Image img) {
			lock (countLock)
			if (!img.Episode.Comic.IsStopped) {
				SystemStatus.DownloadingImageCount--;
				img.Episode.Comic.DownloadingImageCount--;
				img.Episode.Comic.FinishedImageCount++;
			}

			string text = string.Format("{0}：图片{1}下载完成", img.Episode.Comic.Name, img.Name);
			this.SetStatusText(text);
			// On completion the comic leaves DownloadingComic, the view is rebound only if it
			// shows this comic, and an optional pop-up appears. The comic's counters are reset and
			// saved, but unlike StopDownload the global totals are not reduced.
			if (img.Episode.Comic.IsDownloadDone) {
				Log.Add("finish download");
				text = string.Format("{0}下载完成", img.Episode.Comic.Name);
				this.SetStatusText(text);
				if (SystemData.DownloadingComic.Contains(img.Episode.Comic)) {
					SystemData.DownloadingComic.Remove(img.Episode.Comic);
				}
				if (img.Episode.Comic == comicViewControl.Comic) {
					this.Invoke(new ThreadDelegate(() => {
						this.comicViewControl.Bind();
					}));
				}
				img.Episode.Comic.IsDownloading = false;
				if(Config.PromptWhileDownloadDone) {
					this.Invoke(new ThreadDelegate(() => {
						new DownloadDonePopForm(img.Episode.Comic).Show();
					}));
				}
				img.Episode.Comic.FinishedImageCount = 0;
				img.Episode.Comic.DownloadingImageCount = 0;
				img.Episode.Comic.AllDownloadImageCount = 0;
				img.Episode.Comic.AnalysingEpisodeCount = 0;
				img.Episode.Comic.AlldownloadEpisodeCount = 0;
				SQLite.Update(img.Episode.Comic);
			}
			this.UpdateNumberStatus();
			Log.Add(img);
		}

		/// <summary>
		/// Invoke blocks the calling worker until the label is set on the UI thread.
		/// </summary>
		public void SetStatusText(string text) {
			this.Invoke(new ThreadDelegate(() => {
				this.tsslTextStatus.Text = text;
			}));
		}

		public void UpdateNumberStatus() {
			this.Invoke(new ThreadDelegate(() => {
				// Each pair is done/total, read from SystemStatus at the time of the call.
				this.ttslNumberStatus.Text = string.Format("漫画下载：{0}/{1}    分析剧集：{2}/{3}    下载图片：{4}/{5}",
						  SystemStatus.DownloadingComicCount, SystemStatus.AllDownloadComicCount,
						  SystemStatus.FinishedAnalyseEpisodeCount, SystemStatus.AllAnalyseEpisodeCount,
						  SystemStatus.FinishedDownloadImageCount, SystemStatus.AllDownloadImageCount);
			}));
		}

		public void BindComicViewData(Comic comic) {
			// Same stale-selection guard as BindEpisodeListData.
			if (comic == this.comicListControl.SelectedComic) {
				this.comicViewControl.SetComic(comic);
			}
			this.comicViewControl.HideLoading();
		}

		protected override void OnClosed(EventArgs e) {
			// The window and tray icon disappear first, so the program looks closed while it
			// saves.
			this.Hide();
			notifyIcon1.Visible =false;
			try {
				Config.LastComicListRadio = comicListControl.SelectedType;
				Config.LastSelectedComic = comicListControl.SelectedComic;
				Config.LastEpisodeOrder = episodeListContorl.SelectedOrder;
				ConfigHelper.Save();
				ThreadPoolFactory.StopAll();
				Log.Add("close program");
				Log.SaveAll();
				// Polls once a second until every favourite write started by OnFavouriteClicked
				// has finished; any exception above is swallowed so base.OnClosed still runs.
				while (SystemStatus.UpdatingSqlCount > 0) {
					System.Threading.Thread.Sleep(1000);
				}
			} catch { }
			base.OnClosed(e);
		}

		/// <summary>
		/// The tooltip lists downloading and subscribed comics as name[site] lines, then is cut to
		/// 32 characters, well within NotifyIcon's text length limit, so longer lists are
		/// truncated.
		/// </summary>
		private void HideToSystemBar() {
			this.Hide();
			this.ShowInTaskbar = false;
			var title = Config.FormTitle;
			if (SystemData.DownloadingComic.Count > 0) {
				title += "\r\n\r\n下载中的漫画：\r\n" +
						string.Join("\r\n",
							SystemData.DownloadingComic.Select(o => string.Format("{0}[{1}]", o.Name, o.Site.Name)).ToArray()
						);
			}
			if (SystemData.InformedComics.Count > 0) {
				title += "\r\n\r\n订阅中的漫画：\r\n" +
						string.Join("\r\n",
							SystemData.InformedComics.Select(o => string.Format("{0}[{1}]", o.Name, o.Site.Name)).ToArray()
						);
			}
			if (title.Length > 32) {
				title = title.Substring(0, 32);
			}
			notifyIcon1.Text = title;
		}

		/// <summary>
		/// Restores the window, rebinds the comic list and reselects the last selected comic from
		/// Config.
		/// </summary>
		private void ShowFromSystemBar() {
			this.Show();
			this.WindowState = FormWindowState.Normal;
			this.ShowInTaskbar = true;
			comicListControl.Bind();
			comicListControl.SetSelectedComic(Config.LastSelectedComic);
		}

		private void ComicMainForm_SizeChanged(object sender, EventArgs e) {
			// Minimising sends the form to the tray instead of the taskbar.
			if (this.WindowState == FormWindowState.Minimized) {
				this.HideToSystemBar();
			}
		}

		private void notifyIcon1_Click(object sender, EventArgs e) {
			// Each tray click toggles between hidden and shown.
			if (this.Visible == false) {
				this.ShowFromSystemBar();
			} else {
				this.HideToSystemBar();
			}
		}

		/// <summary>
		/// Can be called from any thread; Invoke runs the selection change on the UI thread.
		/// </summary>
		public void SelectNextComic() {
			this.Invoke(new ThreadDelegate(() => {
				this.comicListControl.SelectNext();
			}));
		}
	}
}
