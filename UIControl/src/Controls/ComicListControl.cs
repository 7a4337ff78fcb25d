/*
 * Shows the comic list in a virtual list box and lets the user filter it by the All, Common and
 * Marked buttons and by search text. Data comes in through InitAllComics or SetAllComics, which
 * attach the control as an observer of the list, so each change comes back through Update. Update,
 * the radio handlers and the search timer all follow the same order: save SelectedComic into
 * Config.LastSelectedComic, call Bind, then restore that comic with SetSelectedComic. Bind
 * rebuilds _currentComics, and the drawing, selection and tooltip code all index rows through that
 * list. ShowLoading and HideLoading share a counter, so the loading icon goes away only after the
 * last pending job ends.
 */
using ComicDown.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using Thread = ComicDown.Model.Thread;


namespace UIControl.Controls
{
    public partial class ComicListControl : UserControl, ComicDown.Model.IObserver<IObservable>
    {
        public ComicListControl()
        {
            InitializeComponent();
            InitSearchTimer();
            // The draw handler is attached here, in code; the list box is owner-drawn and gets
            // each row's text from _currentComics.
            lbComic.DrawItem += lbComic_DrawItem;
            // Where SimSun is missing (Mono on Linux), the font put in its place is taller than the
            // buttons leave room for, and their captions are not drawn; the group then takes the
            // control's font.
            if (gbComic.Font.Name != "SimSun")
                gbComic.ResetFont();
        }

        /// <summary>
        /// Mono scales this control's children when it is made, before the form gives it its
        /// designed size, and then scales only its location with the form; its size follows here.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified | BoundsSpecified.Size);
        }

        //搜索框延迟加载，减少操作列表时对CPU的占用
        System.Timers.Timer _delay_search_timer = new System.Timers.Timer(500);

        void InitSearchTimer()
        {
            _delay_search_timer.Elapsed += _timer_Elapsed;
            // With AutoReset off, each Start fires Elapsed once, 500 ms later.
            // tbSearch_TextChanged calls Stop and then Start on every keystroke, so a burst of
            // typing leads to a single Bind after the last key.
            _delay_search_timer.AutoReset = false;
            _delay_search_timer.Enabled = false;
        }

        //数据缓存，区分所有，收藏，常用
        ComicList _allComics = new ComicList();//allType
        private ComicList _comics;
        private ComicList _currentComics = new ComicList();

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a worker thread, so the rebind is marshalled to
        /// the UI thread. The selection is saved first because Bind swaps _currentComics and the
        /// row indexes move; if the comic is filtered out, row 0 is selected.
        /// </summary>
        void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Invoke(new ThreadEvent(() =>
                {
                    Config.LastSelectedComic = SelectedComic;
                    Bind();
                    SetSelectedComic(Config.LastSelectedComic);
                }));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Checking a button that is not already checked raises CheckedChanged, which rebinds
            // the list for the saved filter. rbAll starts checked from the designer, so restoring
            // All raises no event.
            SetCheckComics(Config.LastComicListRadio);
        }
        /// <summary>
        /// Each ShowLoading adds one and each HideLoading takes one away, never going below zero.
        /// For example, Show, Show, Hide leaves 1, so the icon stays up and the refresh button
        /// stays off until the second Hide.
        /// </summary>
        private int loadingCount;//序列显示，不是每个任务都会立刻关闭，而是要等所有的操作都完成。

        public void ShowLoading()
        {
            loadingCount++;
            pbListLoading.Visible = true;
            btnRefresh.Enabled = false;
        }

        public void HideLoading()
        {
            if (loadingCount > 0)
            {
                loadingCount--;
            }

            if (loadingCount != 0)
            {
                return;
            }
            pbListLoading.Visible = false;
            btnRefresh.Enabled = true;
        }



        /// <summary>
        /// This getter has a side effect. It sets _comics to the unfiltered list of the checked
        /// button and returns the search-filtered result. Bind reads _comics for the total count,
        /// so this must run first. _currentComics stays the list that Bind last showed, which the
        /// rows of lbComic index.
        /// </summary>
        private ComicList Comics
        {
            get
            {
                if (rbAll.Checked)
                {
                    _comics = _allComics;
                }
                else if (rbCommon.Checked)
                {
                    _comics = _commonComics;
                }
                else if (rbMarked.Checked)
                {
                    _comics = _markedComics;
                }

                // If no button is checked, _comics keeps the list it last held.
                if (_comics != null)
                {
                    return _comics.FindAll(tbSearch.Text);
                }

                return null;
            }
        }    //控件的数据事件

        public Comic SelectedComic
        {
            get
            {
                Comic comic = null;
                // The index is read against _currentComics, the list the rows were built from, so
                // it matches the row on screen. A stale or -1 index returns null.
                ComicList comics = _currentComics;
                if (lbComic.SelectedIndex >= 0 && lbComic.SelectedIndex < comics.Count)
                {
                    comic = comics[lbComic.SelectedIndex];
                }

                return comic;
            }
        }    //控件对应的数据

        public void SetSelectedComic(Comic comic)
        {
            // An empty list has no row to select.
            if (lbComic.Count <= 0)
            {
                return;
            }

            ComicList comics = _currentComics;
            // A comic that the current filter leaves out, or null, gives -1, and the first row is
            // selected instead.
            int index = comics.IndexOf(comic);
            if (index >= 0)
            {
                lbComic.SelectedIndex = index;
            }
            else
            {
                lbComic.SelectedIndex = 0;
            }
        }   //控件查找已选择的漫画数据并定位

        public void SelectNext()
        {
            if (lbComic.Count <= 0)
            {
                return;
            }

            ComicList comics = _currentComics;
            // Wraps around. With 5 rows and row 4 selected, (4+1)%5 = 0. With no selection (-1),
            // it also gives 0. Bind sets lbComic.Count from _currentComics.Count, so the two
            // counts match.
            int index = (lbComic.SelectedIndex + 1) % comics.Count;
            if (index >= 0)
            {
                lbComic.SelectedIndex = index;
            }
            else
            {
                lbComic.SelectedIndex = 0;
            }
        }   //选择下一个漫画


        public void InitAllComics(ComicList value)
        {
            // The new list replaces the old one. Update(null) binds it at once, or defers to
            // Invoke if the handle already exists.
            _allComics = value;
            _allComics.Attach(this);
            Update(null);
        }   //加载所有漫画数据，仅初始化使用

        public void SetAllComics(ComicList value)
        {
            _allComics.Attach(this);
            // Unlike InitAllComics, this keeps the same list object and appends to it. The
            // observer notification then rebinds the control.
            _allComics.AddRange(value, false);
        }   //数据存储是这种方法专用

        private ComicList _commonComics
        {
            // Worked out again from _allComics on every read, so it follows the current download
            // counts without a separate cache.
            get { return _allComics.GetCommonList(); }
        }

        private ComicList _markedComics
        {
            // Worked out again from _allComics on every read, so it follows the current favourite
            // flags.
            get { return _allComics.GetMarkedList(); }
        }

        public SelectType SelectedType
        {
            get
            {
                if (rbAll.Checked)
                {
                    return SelectType.All;
                }
                else if (rbMarked.Checked)
                {
                    return SelectType.Marked;
                }
                else if (rbCommon.Checked)
                {
                    return SelectType.Common;
                }
                // Falls back to All when no button is checked.
                return SelectType.All;
            }
        }  //界面上选择的过滤项目   

        public void SetCheckComics(SelectType value)
        {
            // Setting Checked raises the radio handlers, which rebind. A value that matches none
            // of the three changes nothing.
            if (value == SelectType.All)
            {
                rbAll.Checked = true;
            }
            else if (value == SelectType.Common)
            {
                rbCommon.Checked = true;
            }
            else if (value == SelectType.Marked)
            {
                rbMarked.Checked = true;
            }
        }    //界面上设置过滤项目的方法

        public void Bind()
        {
            // The Comics getter must run first: it sets _comics, and the title reads _comics.Count
            // two lines below. For example, 12 matches out of 300 titles the group "漫画列表(12/300)".
            _currentComics = Comics;
            // The list box is virtual: only the row count is set here, and lbComic_DrawItem
            // fetches each row's text on demand.
            lbComic.Count = _currentComics.Count;

            gbComic.Text = String.Format("漫画列表({0}/{1})", _currentComics.Count, _comics.Count);

            BindRefreshButton();
        }

        public void BindRefreshButton()
        {
            // The button caption follows what btnRefresh_Click does: in All it asks the owner to
            // refresh, and in the other views it clears the listed comics.
            if (rbAll.Checked)
            {
                btnRefresh.Text = "更新";
            }
            else
            {
                btnRefresh.Text = "清空";
            }
        }

        private void rbAll_CheckedChanged(object sender, EventArgs e)
        {
            // rbMarked has no handler, so a move into or out of Marked is bound by whichever of
            // these two handlers has its own button unchecked. The guard leaves a switch to Common
            // to rbCommon_CheckedChanged.
            if (rbCommon.Checked)
            {
                return;
            }
            Log.Add("click comic type " + SelectedType);

            ComicDown.Model.Config.LastSelectedComic = SelectedComic;
            Bind();
            
            SetSelectedComic(ComicDown.Model.Config.LastSelectedComic);
        }

        private void rbCommon_CheckedChanged(object sender, EventArgs e)
        {
            // The mirror of the guard in rbAll_CheckedChanged: a switch to All is left to
            // rbAll_CheckedChanged.
            if (rbAll.Checked)
            {
                return;
            }

            Log.Add("click comic type " + SelectedType);

            ComicDown.Model.Config.LastSelectedComic = SelectedComic;
            Bind();
            
            SetSelectedComic(ComicDown.Model.Config.LastSelectedComic);
        }

        public delegate void OnRefreshEvent(ComicListControl control);
        public event OnRefreshEvent OnRefresh;
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            Log.Add("click comicRefresh button");
            //如果是ALL,就刷新queue
            if (SelectedType == SelectType.All)
            {
                // In All, the control does no work itself; the owner handles the refresh through
                // this event.
                if (OnRefresh != null)
                {
                    OnRefresh(this);
                }
            }
            else if (SelectedType == SelectType.Marked)
            {
                // The button stays disabled while the worker thread runs, so a second click can't
                // start another pass.
                btnRefresh.Enabled = false;
                ThreadEvent thread = new ThreadEvent(() =>
                {
                    foreach (Comic comic in _markedComics)
                    {
                        comic.IsFavourite = false;

                        // SystemStatus.UpdatingSqlCount tracks database writes in progress. The
                        // finally block brings it back down even when Update throws.
                        System.Threading.Interlocked.Increment(ref SystemStatus.UpdatingSqlCount);
                        try
                        {
                            SQLite.Instance.Update(comic);
                        }
                        finally
                        {
                            System.Threading.Interlocked.Decrement(ref SystemStatus.UpdatingSqlCount);
                        }
                    }

                    // The worker thread can't touch controls, so the rebind and re-enabling the
                    // button go through Invoke. Bind then recomputes the marked list, which no
                    // longer holds these comics.
                    Invoke(new ThreadDelegate(() =>
                    {
                        Bind();
                        btnRefresh.Enabled = true;
                    }));
                });
                Thread.Run(thread);
            }
            else if (SelectedType == SelectType.Common)
            {
                btnRefresh.Enabled = false;
                ThreadEvent thread = new ThreadEvent(() =>
                {
                    foreach (Comic comic in _commonComics)
                    {
                        // Zeroing both counters takes each comic's counts back to zero before the
                        // rebind recomputes the common list from _allComics.
                        comic.EpisodeDownloadTimes = 0;
                        comic.DownloadTimes = 0;

                        System.Threading.Interlocked.Increment(ref SystemStatus.UpdatingSqlCount);
                        try
                        {
                            SQLite.Instance.Update(comic);
                        }
                        finally
                        {
                            System.Threading.Interlocked.Decrement(ref SystemStatus.UpdatingSqlCount);
                        }
                    }

                    Invoke(new ThreadDelegate(() =>
                    {
                        Bind();
                        btnRefresh.Enabled = true;
                    }));
                });
                Thread.Run(thread);
            }
        }

        public delegate void ThreadDelegate();

        private void tbSearch_TextChanged(object sender, EventArgs e)
        {
            _delay_search_timer.Stop();
            _delay_search_timer.Start();
        }    //搜索用的事件
        public delegate void OnSelectComic(Comic comic);
        public event OnSelectComic OnSelectedComicChanged;
        /// <summary>
        /// SelectedComic can be null here when the selection is cleared or falls outside
        /// _currentComics.
        /// </summary>
        private void lbComic_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (OnSelectedComicChanged != null)
            {
                OnSelectedComicChanged(SelectedComic);
            }
        }

        void lbComic_DrawItem(object sender, DrawItemEventArgs e)
        {

            ComicList cs = _currentComics;
            String name = "";
            // Outside the range of _currentComics, for example index -1 on an empty list, the row
            // is drawn with an empty name.
            if (cs.Count > e.Index && e.Index >= 0)
            {
                Comic c = cs[e.Index];
                // The comic name comes first and the site goes in brackets: comic "A" on site "B"
                // shows as "A[B]".
                name = String.Format("{1}[{0}]", c.Site.Name, c.Name);
            }
            lbComic.DefaultDrawItem(e, name);
        }

        public void Update(IObservable obj)
        {
            // The list can notify from any thread, so once a handle exists the work is marshalled
            // with Invoke, which waits until it is done. Before the handle exists there is no UI
            // thread to marshal to, so the work runs directly.
            if (IsHandleCreated)
            {
                ThreadEvent thread = new ThreadEvent(() =>
                    {
                        // While the list is still being analysed, the loading icon keeps its count
                        // and stays visible.
                        if (!SystemStatus.IsAnalysingComicList)
                        {
                            HideLoading();
                        }
                        
                        Bind();
                        SetSelectedComic(Config.LastSelectedComic);
                    });

                Invoke(thread);
            }
            else
            {
                if (!SystemStatus.IsAnalysingComicList)
                {
                    HideLoading();
                }
                
                Bind();
                SetSelectedComic(Config.LastSelectedComic);
            }
        }


        Point LastMousePosition;

        private void lbComic_MouseMove(object sender, MouseEventArgs e)
        {
            // Skips events at an unchanged point, so the tooltip is not set again while the mouse
            // stays still.
            if (LastMousePosition == e.Location)
            {
                return;
            }
            LastMousePosition = e.Location;

            int index = -1;
            ComicList comics = _currentComics;
            if (comics != null && comics.Count > 0)
            {
                if (lbComic.ItemHeight != 0)
                {
                    // The row under the cursor is found from a fixed row height plus the scroll
                    // offset. With ItemHeight 16, Y = 40 and TopIndex 10, the row is 2 + 10 = 12.
                    // A point below the last row hides the tooltip.
                    index = e.Y / lbComic.ItemHeight;
                    index += lbComic.TopIndex;
                }

                if (index >= 0 && index < comics.Count)
                {
                    var comic = comics[index];
                    ttComicName.SetToolTip(lbComic, String.Format("{1}[{0}]", comic.Site.Name, comic.Name));
                }
                else
                {
                    ttComicName.Hide(lbComic);
                }
            }

        }

        /// <summary>
        /// Up and Down in the search box move the list selection, so the user can pick a result
        /// without leaving the box. Movement stops at the first and the last row.
        /// </summary>
        private void tbSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (lbComic.Count == 0)
            {
                return;
            }
            if (e.KeyCode == Keys.Up && lbComic.SelectedIndex != 0)
            {
                lbComic.SelectedIndex -= 1;
            }
            if (e.KeyCode == Keys.Down && lbComic.SelectedIndex != lbComic.Count - 1)
            {
                lbComic.SelectedIndex += 1;
            }
        }
    }
}
