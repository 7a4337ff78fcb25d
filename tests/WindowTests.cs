/*
 * Drives the real WinForms main window through its controls: the MainWindow fixture starts
 * Program.Main on an STA thread, and each test finds controls by name and runs its reads and
 * writes on the UI thread through Form.Invoke. The tests cover the comic list's search and
 * filters, episode ordering and search, downloading and pausing, the favourite star, the start
 * menu option, the tray icon and the settings dialog. One window serves every test in the class,
 * so each test puts back what it changes (search text, flags, database rows, catalogue edits) for
 * the tests after it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ComicDown.Model;
using UIControl;
using UIControl.Component;
using Xunit;
using Thread = System.Threading.Thread;

namespace ComicDown.Tests
{
    /// <summary>
    /// Starts the program as a user does (Program.Main, on its own UI thread) with its proxy
    /// setting pointed at the stand-in; the stand-in answers the running version, so that no
    /// prompt covers the window.
    /// </summary>
    public class MainWindow : IDisposable
    {
        /// <summary>
        /// Set during the constructor's wait once Program.Main has opened the form; Ui and Find
        /// depend on it.
        /// </summary>
        public ComicMainForm Form;
        readonly Thread _ui;
        readonly StandIn _standIn;
        readonly string _catalogue;

        public MainWindow(StandIn standIn)
        {
            _standIn = standIn;
            WorkDirectory.InitData();
            Config.BasePath = WorkDirectory.Path;
            // The proxy is given through Config fields before Main runs, pointing at the StandIn
            // port.
            Config.ProxySelectIndex = 2;
            Config.ProxyAddress = "127.0.0.1";
            Config.ProxyPort = standIn.Port.ToString();
            // The original catalogue text is kept for Dispose to put back, because SiteTests'
            // version check expects 1.7.0.0.
            _catalogue = File.ReadAllText(standIn.Catalogue);
            File.WriteAllText(standIn.Catalogue, _catalogue.Replace("\"version\": \"1.7.0.0\"", "\"version\": \"" + Config.Version + "\""));

            // Main is non-public, so it is found by reflection in the UI assembly and invoked with
            // no arguments; Dispose joins this thread after closing the form.
            MethodInfo main = typeof(ComicMainForm).Assembly.GetType("UIControl.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // A background thread cannot keep the test process alive if the window hangs, and
            // WinForms needs the STA apartment.
            _ui = new Thread(() => main.Invoke(null, null)) { IsBackground = true };
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();
            // Form is captured from Application.OpenForms as soon as it exists; the visibility and
            // row-count check then runs on the UI thread until the list shows all 14 comics.
            StandIn.WaitFor(() => (Form = Application.OpenForms.OfType<ComicMainForm>().FirstOrDefault()) != null
                && Ui(() => Form.Visible && Find<VListBox>("lbComic").Count == 14));
        }

        /// <summary>
        /// Control.Invoke runs the delegate synchronously on the UI thread and returns its result,
        /// cast back to T; an exception thrown inside is rethrown on the caller.
        /// </summary>
        public T Ui<T>(Func<T> work)
        {
            return (T)Form.Invoke(work);
        }

        public void Ui(Action work)
        {
            Form.Invoke(work);
        }

        /// <summary>
        /// Searches all descendants by Name; First throws if none is found and the cast throws if
        /// the type differs.
        /// </summary>
        public T Find<T>(string name) where T : Control
        {
            return (T)Form.Controls.Find(name, true).First();
        }

        /// <summary>
        /// Looks inside a named parent first, needed where several panels hold a control of the
        /// same name, such as tbSearch.
        /// </summary>
        public T Find<T>(string parent, string name) where T : Control
        {
            return (T)Find<Control>(parent).Controls.Find(name, true).First();
        }

        /// <summary>
        /// Closes on the UI thread, waits up to a minute for the Main thread to end, then restores
        /// the catalogue saved at start.
        /// </summary>
        public void Dispose()
        {
            Ui(() => Form.Close());
            _ui.Join(TimeSpan.FromMinutes(1));
            File.WriteAllText(_standIn.Catalogue, _catalogue);
        }
    }

    [Collection("stand-in")]
    public class WindowTests : IClassFixture<MainWindow>
    {
        readonly MainWindow _window;
        readonly StandIn _standIn;

        /// <summary>
        /// MainWindow is built once for this class, and StandIn is the collection's shared
        /// instance, the same one MainWindow's constructor receives.
        /// </summary>
        public WindowTests(MainWindow window, StandIn standIn)
        {
            _window = window;
            _standIn = standIn;
        }

        string[] Episodes()
        {
            // The rows are cast to string, so any non-string item makes Cast throw.
            return _window.Ui(() => _window.Find<ListBox>("lstEpisode").Items.Cast<string>().ToArray());
        }

        [Fact]
        public void WindowOpensWithTheBundledComics()
        {
            Assert.Equal(Config.FormTitle, _window.Ui(() => _window.Form.Text));
            // The caption reads shown/total comics.
            Assert.Equal("漫画列表(14/14)", _window.Ui(() => _window.Find<GroupBox>("gbComic").Text));
        }

        /// <summary>
        /// Mono's font is larger than the designed 6x12 one, so the window scales; every control
        /// of the three panels must still lie whole inside its parent, and every caption must
        /// fit: Mono draws none in a label lower than the text, or in a button whose inside (4 px
        /// off each edge) is.
        /// </summary>
        [Fact]
        public void PanelsShowTheirControlsWhole()
        {
            foreach (string panel in new[] { "comicListControl", "episodeListContorl", "comicViewControl" })
                _window.Ui(() => AssertWhole(_window.Find<Control>(panel)));
        }

        /// <summary>
        /// Recurses depth-first. Containment is tested against the parent's client area, so a child
        /// reaching under a border fails. A button's text height must fit with 8 px to spare (4 px
        /// top and bottom), a label's within its height: a 17 px caption fits a 25 px button (25 -
        /// 8 = 17) but not a 24 px one.
        /// </summary>
        static void AssertWhole(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                Assert.True(parent.ClientRectangle.Contains(child.Bounds), child.Name + child.Bounds + " outside " + parent.Name + parent.ClientSize);
                if (child is Button || child is Label)
                    Assert.True(TextRenderer.MeasureText(child.Text, child.Font).Height <= child.Height - (child is Button ? 8 : 0), child.Text + " does not fit " + child.Size);
                AssertWhole(child);
            }
        }

        [Fact]
        public void ComicListSearchesAndFilters()
        {
            var list = _window.Find<VListBox>("lbComic");
            var search = _window.Find<SearchTextBox>("comicListControl", "tbSearch");
            // Selecting first lets the test check that the selection survives the search; "hshy"
            // matches the comic by its pinyin initials, leaving one of 14 rows.
            Select("海上花园");
            _window.Ui(() => search.Text = "hshy");
            StandIn.WaitFor(() => _window.Ui(() => list.Count) == 1);
            Assert.Equal("漫画列表(1/14)", _window.Ui(() => _window.Find<GroupBox>("gbComic").Text));
            _window.Ui(() => search.Text = "");
            StandIn.WaitFor(() => _window.Ui(() => list.Count) == 14);
            // The selection stays on its comic while the search changes the rows.
            Assert.Equal("海上花园", _window.Ui(() => _window.Find<UIControl.Controls.ComicListControl>("comicListControl").SelectedComic.Name.Name));

            // One comic is marked favourite and another given a download count, so each of the two
            // filters below is expected to show one row.
            SystemData.ComicList.First(c => c.Name.Name == "红色机器").IsFavourite = true;
            SystemData.ComicList.First(c => c.Name.Name == "夜半书店").DownloadTimes = 1;
            Select("夜半书店");
            _window.Ui(() => _window.Find<RadioButton>("rbMarked").Checked = true);
            Assert.Equal(1, _window.Ui(() => list.Count));
            // In a filtered view the refresh button's caption becomes 清空.
            Assert.Equal("清空", _window.Ui(() => _window.Find<Button>("comicListControl", "btnRefresh").Text));
            // A filter switch remembers the comic selected before it.
            Assert.Equal("夜半书店", Config.LastSelectedComic.Name.Name);
            _window.Ui(() => _window.Find<RadioButton>("rbCommon").Checked = true);
            Assert.Equal(1, _window.Ui(() => list.Count));
            Assert.Equal("红色机器", Config.LastSelectedComic.Name.Name);

            // 清空 takes the comics out of the list, in memory and in SQLite.
            _window.Ui(() => _window.Find<Button>("comicListControl", "btnRefresh").PerformClick());
            StandIn.WaitFor(() => _window.Ui(() => list.Count) == 0);
            // The database must now hold a download count of 0 for the comic counted earlier.
            Assert.Equal(0, SQLite.Instance.GetComics().Single(c => c.Name.Name == "夜半书店").DownloadTimes);

            _window.Ui(() => _window.Find<RadioButton>("rbAll").Checked = true);
            Assert.Equal(14, _window.Ui(() => list.Count));
            // The favourite flag is cleared so later tests see the comic unmarked.
            SystemData.ComicList.First(c => c.Name.Name == "红色机器").IsFavourite = false;
        }

        [Fact]
        public void EpisodeListOrdersAndSearches()
        {
            var list = _window.Find<VListBox>("lbComic");
            int index = SystemData.ComicList.FindIndex(c => c.Name.Name == "星海旅人");
            // Setting SelectedIndex from an index into SystemData.ComicList relies on the rows
            // being in ComicList order with no search active.
            _window.Ui(() => list.SelectedIndex = index);
            StandIn.WaitFor(() => Episodes().Length == 3);
            Assert.Equal(new[] { "第1话", "第2话", "第3话" }, Episodes());

            // The order flips at once, so the rows are read without waiting.
            _window.Ui(() => _window.Find<RadioButton>("rbDesc").Checked = true);
            Assert.Equal(new[] { "第3话", "第2话", "第1话" }, Episodes());

            var search = _window.Find<SearchTextBox>("episodeListContorl", "tbSearch");
            // "2" matches only 第2话; "第3" shows a search takes any substring of the name.
            _window.Ui(() => search.Text = "2");
            Assert.Equal(new[] { "第2话" }, Episodes());
            _window.Ui(() => search.Text = "第3");
            Assert.Equal(new[] { "第3话" }, Episodes());
            _window.Ui(() => search.Text = "");
            // Search and order are put back for later tests.
            _window.Ui(() => _window.Find<RadioButton>("rbAsc").Checked = true);
        }

        [Fact]
        public void DownloadFromTheWindow()
        {
            var list = _window.Find<VListBox>("lbComic");
            // Start with no comic selected, in the list or in a new view, starts nothing.
            var search = _window.Find<SearchTextBox>("comicListControl", "tbSearch");
            // Searching "zzz" empties the list so no comic is selected; both the main start button
            // and that of a fresh ComicViewControl with no comic bound must then leave
            // DownloadingComic empty.
            _window.Ui(() => search.Text = "zzz");
            StandIn.WaitFor(() => _window.Ui(() => list.Count) == 0);
            _window.Ui(() => _window.Find<ListBox>("lstEpisode").ClearSelected());
            _window.Ui(() => _window.Find<SplitButton>("sbStart").PerformClick());
            _window.Ui(() => ((SplitButton)new UIControl.Controls.ComicViewControl().Controls.Find("sbStart", true).First()).PerformClick());
            Assert.Empty(SystemData.DownloadingComic);
            _window.Ui(() => search.Text = "");
            StandIn.WaitFor(() => _window.Ui(() => list.Count) == 14);

            int index = SystemData.ComicList.FindIndex(c => c.Name.Name == "金色时光");
            Comic comic = SystemData.ComicList[index];
            _window.Ui(() => list.SelectedIndex = index);
            StandIn.WaitFor(() => Episodes().Length == 2);
            // Both episodes are selected before the start click.
            _window.Ui(() => _window.Find<Button>("btnSelectAll").PerformClick());
            _window.Ui(() => _window.Find<SplitButton>("sbStart").PerformClick());

            // The completion pop-up marks the end of the whole download; the status bar's first
            // item then reads the comic name followed by 下载完成.
            StandIn.WaitFor(() => Application.OpenForms.OfType<DownloadDonePopForm>().Any());
            Assert.Equal("金色时光下载完成", _window.Ui(() => ((StatusStrip)_window.Find<Control>("statusStrip1")).Items[0].Text));
            foreach (Episode episode in comic.Episodes)
                Assert.Equal(3, Directory.GetFiles(episode.GetPath()).Length);
            // The finished download must leave a stored count of 1; it is reset in memory and in
            // SQLite so other tests counting downloaded comics are unaffected.
            Assert.Equal(1, SQLite.Instance.GetComics().Single(c => c.Name.Name == "金色时光").DownloadTimes);
            comic.DownloadTimes = 0;
            SQLite.Instance.Update(comic);
        }

        [Fact]
        public void PauseStopsARunningDownload()
        {
            var list = _window.Find<VListBox>("lbComic");
            var start = _window.Find<SplitButton>("sbStart");
            int index = SystemData.ComicList.FindIndex(c => c.Name.Name == "明月故事");
            Comic comic = SystemData.ComicList[index];
            _window.Ui(() => list.SelectedIndex = index);
            StandIn.WaitFor(() => Episodes().Length == 2);
            string catalogue = File.ReadAllText(_standIn.Catalogue);
            // Raising image_delay from 0 to 2 slows the server's image answers, so the download is
            // still running when the second click comes.
            File.WriteAllText(_standIn.Catalogue, catalogue.Replace("\"image_delay\": 0", "\"image_delay\": 2"));
            try
            {
                // Counting the pop-ups already open lets a new one be told apart from those left
                // by earlier tests.
                int popUps = Application.OpenForms.OfType<DownloadDonePopForm>().Count();
                _window.Ui(() => start.PerformClick());
                // The caption switches to 暂停下载 right after the start click.
                Assert.Equal("暂停下载", _window.Ui(() => start.Text));
                StandIn.WaitFor(() => SystemStatus.DownloadingImageCount > 0);
                _window.Ui(() => start.PerformClick());

                Assert.Equal("开始下载", _window.Ui(() => start.Text));
                Assert.True(comic.IsStopped);
                Assert.DoesNotContain(comic, SystemData.DownloadingComic);
                // Three seconds give any image still in flight time to end; no new completion
                // pop-up may appear after a pause.
                Thread.Sleep(3000);
                Assert.Equal(popUps, Application.OpenForms.OfType<DownloadDonePopForm>().Count());
            }
            finally
            {
                // The catalogue is restored even if an assertion failed.
                File.WriteAllText(_standIn.Catalogue, catalogue);
            }
        }

        Comic Select(string name)
        {
            var list = _window.Find<VListBox>("lbComic");
            int index = SystemData.ComicList.FindIndex(c => c.Name.Name == name);
            _window.Ui(() => list.SelectedIndex = index);
            // At least one episode row is the sign that the comic's data has been read.
            StandIn.WaitFor(() => Episodes().Length > 0);
            return SystemData.ComicList[index];
        }

        [Fact]
        public void StarMarksTheComicAsFavourite()
        {
            Comic comic = Select("海上花园");
            var star = _window.Find<PictureBox>("pbStar");
            // The protected OnMouseClick is called by reflection with a left click at (5, 5),
            // raising MouseClick as a real click would.
            MethodInfo click = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
            _window.Ui(() => click.Invoke(star, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) }));
            // IsFavourite flips in memory at once, while the database write is polled; the second
            // click turns it off again.
            Assert.True(comic.IsFavourite);
            StandIn.WaitFor(() => SQLite.Instance.GetComics().Single(c => c.Name.Name == "海上花园").IsFavourite);

            _window.Ui(() => click.Invoke(star, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) }));
            StandIn.WaitFor(() => !SQLite.Instance.GetComics().Single(c => c.Name.Name == "海上花园").IsFavourite);
        }

        [Fact]
        public void StartMenuSetsTheOptions()
        {
            Select("白夜行者");
            var start = _window.Find<SplitButton>("sbStart");
            // The menu item is found by caption; the option starts on and each click toggles
            // Config.CreateFolderPerEpisode, so two clicks leave it on.
            var item = _window.Ui(() => start.ContextMenuStrip.Items.Cast<ToolStripMenuItem>().First(i => i.Text == "每话独立目录"));
            Assert.True(_window.Ui(() => item.Checked));
            _window.Ui(() => item.PerformClick());
            Assert.False(Config.CreateFolderPerEpisode);
            _window.Ui(() => item.PerformClick());
            Assert.True(Config.CreateFolderPerEpisode);
        }

        /// <summary>
        /// Xvfb has no window manager to minimise the window, so the tray icon's click, which
        /// hides a shown window and shows a hidden one, stands for both ways.
        /// </summary>
        [Fact]
        public void TrayIconHidesAndRestoresTheWindow()
        {
            // The handler is private, so it is invoked by reflection with a null sender.
            MethodInfo trayClick = typeof(ComicMainForm).GetMethod("notifyIcon1_Click", BindingFlags.NonPublic | BindingFlags.Instance);
            _window.Ui(() => trayClick.Invoke(_window.Form, new object[] { null, EventArgs.Empty }));
            Assert.False(_window.Ui(() => _window.Form.Visible));
            Assert.False(_window.Ui(() => _window.Form.ShowInTaskbar));
            _window.Ui(() => trayClick.Invoke(_window.Form, new object[] { null, EventArgs.Empty }));
            Assert.True(_window.Ui(() => _window.Form.Visible));
            // After restoring, the list still holds all 14 comics.
            Assert.Equal(14, _window.Ui(() => _window.Find<VListBox>("lbComic").Count));
        }

        [Fact]
        public void SettingsDialogSavesTheSettings()
        {
            Select("白夜行者");
            // BeginInvoke leaves the test thread free while the click handler runs, so it can find
            // and drive the dialog.
            _window.Form.BeginInvoke(new Action(() => _window.Find<Button>("btnSettings").PerformClick()));
            UIControl.Settings settings = null;
            StandIn.WaitFor(() => (settings = Application.OpenForms.OfType<UIControl.Settings>().FirstOrDefault()) != null
                && _window.Ui(() => settings.Visible));
            // The dialog gets the same whole-control check as the panels.
            settings.Invoke(new Action(() => AssertWhole(settings)));
            settings.Invoke(new Action(() =>
            {
                // Controls are picked by type and position among the dialog's direct children; 确定
                // then applies the values and closes it.
                settings.Controls.OfType<NumericUpDown>().ElementAt(2).Value = 4;   // 重试次数
                settings.Controls.OfType<CheckBox>().First().Checked = true;         // 目录名包含网站名
                settings.Controls.OfType<Button>().First(b => b.Text == "确定").PerformClick();
            }));
            StandIn.WaitFor(() => !_window.Ui(() => settings.Visible));

            Assert.Equal(4, Config.Retry_Times);
            // The folder option is stored as the string "True"; it is turned back off and saved
            // afterwards so later tests name folders as before.
            Assert.Equal("True", SQLite.Instance.GetConfigs()[ConfigHelper.FolderWithSiteName]);
            Config.FolderWithSiteName = false;
            ConfigHelper.Save();
        }
    }
}

