/*
 * Shows a list of episodes that the user can sort, filter by search text and multi-select, with a
 * loading icon while the list is fetched. SetEpisodes stores the raw list, and Bind fills the
 * ListBox from the Episodes property, which sorts in place and filters on every read. Sort changes
 * and search edits call Bind again. SelectedEpisodes and the tooltip map ListBox rows back through
 * that same Episodes view, so row positions line up with the shown items. The refresh button
 * raises OnRefresh.
 */
using ComicDown.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace UIControl.Controls
{
    public partial class EpisodeListContorl : UserControl
    {
        /// <summary>
        /// Counts overlapping ShowLoading calls. After Show, Show, Hide the count is 1 and the icon
        /// stays up; the second Hide brings it to 0 and hides it. It never goes below zero.
        /// </summary>
        private int loadingCount = 0;

        /// <summary>
        /// Null means there is no list, and then Episodes and SelectedEpisodes both return null.
        /// </summary>
        private List<Episode> _episodes = null;

        public EpisodeListContorl()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Its size scales with the form under Mono too, as ComicListControl's does.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Adding Size to the flags makes the size scale even when the caller asked only for
            // location.
            base.ScaleControl(factor, specified | BoundsSpecified.Size);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SetRadioBoxs(Config.LastEpisodeOrder);
        }

        public void SetRadioBoxs(Order value)
        {
            if (value == Order.Asc)
            {
                rbAsc.Checked = true;
            }
            else
            {
                rbDesc.Checked = true;
            }
        }

        public void ShowLoading()
        {
            loadingCount++;
            pbListLoading.Visible = true;
            // Empties the list while loading.
            SetEpisodes(null);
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
        }

        public Order SelectedOrder
        {
            get
            {
                if (rbAsc.Checked) { return Order.Asc; }
                else { return Order.Desc; }
            }
        }

        public List<Episode> SelectedEpisodes
        {
            get
            {
                if (_episodes == null) { return _episodes; }
                List<Episode> episodes = new List<Episode>();
                for (int i = 0; i < lstEpisode.SelectedIndices.Count; i++)
                {
                    int index = lstEpisode.SelectedIndices[i];
                    // The index is a row in the sorted, filtered view, so it is looked up in
                    // Episodes rather than in _episodes.
                    episodes.Add(Episodes[index]);
                }
                return episodes;
            }
        }

        protected List<Episode> Episodes
        {
            get
            {
                if (_episodes == null) { return _episodes; }
                if (SelectedOrder == Order.Asc)
                {
                    // Sorts the stored list itself on each read. Ties on Index are ordered by
                    // Name.
                    _episodes.Sort((a, b) => 
                    {
                        if (a.Index == b.Index)
                        {
                            return a.Name.CompareTo(b.Name);
                        }
                        return a.Index.CompareTo(b.Index);
                    });
                }
                else
                {
                    // The parameters are swapped, so the same comparison gives descending order:
                    // indices 1, 2, 3 become 3, 2, 1.
                    _episodes.Sort((b, a) =>
                    {
                        if (a.Index == b.Index)
                        {
                            return a.Name.CompareTo(b.Name);
                        }
                        return a.Index.CompareTo(b.Index);
                    });
                }
                if (string.IsNullOrEmpty(tbSearch.Text))
                { 
                    return _episodes; 
                }
                else 
                {
                    int index;
                    // Search text that is a whole number matches Index exactly. For example "12"
                    // shows only episodes with Index 12, not names containing "12".
                    if (int.TryParse(tbSearch.Text, out index))
                    {
                        return _episodes.Where(o => o.Index.Equals(index)).ToList();
                    }
                    // Any other text keeps episodes whose Name contains it.
                    return _episodes.Where(o => o.Name.Contains(tbSearch.Text)).ToList();
                }
            }
        }

        public void SetEpisodes(List<Episode> episodes)
        {
            _episodes = episodes;
            Bind();
        }

        private void Bind()
        {
            // Drops the old binding before the new list is assigned.
            lstEpisode.DataSource = null;
            lstEpisode.DataSource = GetEpisodeNames();
        }

        private List<string> GetEpisodeNames()
        {
            if (_episodes == null) { return null; }
            return Episodes.Select(o => o.Name).ToList();
        }

        /// <summary>
        /// Only rbAsc is wired, but it also fires when it becomes unchecked, so choosing descending
        /// rebinds too.
        /// </summary>
        private void rbAsc_CheckedChanged(object sender, EventArgs e)
        {
            Log.Add(string.Format("click episode order {0}", SelectedOrder.ToString()));
            Bind();
        }

        public delegate void OnRefreshEvent();

        public event OnRefreshEvent OnRefresh;
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            Log.Add("click episodeRefresh button");
            if (OnRefresh != null) { OnRefresh(); }
        }

        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            Log.Add("click episodeSelectAll button");
            ListBox.ObjectCollection items = lstEpisode.Items;
            for (int i = 0; i < items.Count; i++)
            {
                lstEpisode.SetSelected(i, true);
            }
        }

        private void tbSearch_TextChanged(object sender, EventArgs e)
        {
            Bind();
        }

        // 鼠标移动位置
        private Point LastMousePosition;
        // ListBox移动事件
        private void lstEpisode_MouseMove(object sender, MouseEventArgs e)
        {
            // Skips repeated events at the same point, so the tooltip is not set again.
            if (LastMousePosition == e.Location)
            {
                return;
            }
            LastMousePosition = e.Location;
            // 鼠标所在位置的索引值
            int index = -1;
            if (Episodes != null && Episodes.Count > 0)
            {
                if (lstEpisode.ItemHeight != 0)
                {
                    // Finds the row under the pointer from its pixel height plus the first visible
                    // row. For example, Y=30 with height 12 and TopIndex 5 gives 2+5=7.
                    index = e.Y / this.lstEpisode.ItemHeight;
                    index += lstEpisode.TopIndex;
                }
                if (index >= 0 && index < Episodes.Count)
                {
                    ttEpisodeName.SetToolTip(lstEpisode, Episodes[index].Name);
                }
                else
                {
                    ttEpisodeName.Hide(lstEpisode);
                }
            }
        }
    }
}
