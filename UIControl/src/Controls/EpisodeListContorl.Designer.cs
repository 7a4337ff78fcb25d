namespace UIControl.Controls
{
    partial class EpisodeListContorl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EpisodeListContorl));
            this.gbEpisodes = new System.Windows.Forms.GroupBox();
            this.pbListLoading = new System.Windows.Forms.PictureBox();
            this.lstEpisode = new System.Windows.Forms.ListBox();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.rbDesc = new System.Windows.Forms.RadioButton();
            this.rbAsc = new System.Windows.Forms.RadioButton();
            this.ttEpisodeName = new System.Windows.Forms.ToolTip(this.components);
            this.tbSearch = new UIControl.Component.SearchTextBox();
            this.gbEpisodes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbListLoading)).BeginInit();
            this.SuspendLayout();
            // 
            // gbEpisodes
            // 
            this.gbEpisodes.Controls.Add(this.pbListLoading);
            this.gbEpisodes.Controls.Add(this.lstEpisode);
            this.gbEpisodes.Controls.Add(this.btnSelectAll);
            this.gbEpisodes.Controls.Add(this.btnRefresh);
            this.gbEpisodes.Controls.Add(this.rbDesc);
            this.gbEpisodes.Controls.Add(this.rbAsc);
            this.gbEpisodes.Controls.Add(this.tbSearch);
            this.gbEpisodes.Location = new System.Drawing.Point(4, 2);
            this.gbEpisodes.Name = "gbEpisodes";
            this.gbEpisodes.Size = new System.Drawing.Size(200, 265);
            this.gbEpisodes.TabIndex = 0;
            this.gbEpisodes.TabStop = false;
            this.gbEpisodes.Text = "剧集列表(可多选)";
            // 
            // pbListLoading
            // 
            this.pbListLoading.BackColor = System.Drawing.SystemColors.Control;
            this.pbListLoading.ErrorImage = null;
            this.pbListLoading.Image = ((System.Drawing.Image)(resources.GetObject("pbListLoading.Image")));
            this.pbListLoading.InitialImage = null;
            this.pbListLoading.Location = new System.Drawing.Point(178, 0);
            this.pbListLoading.Name = "pbListLoading";
            this.pbListLoading.Size = new System.Drawing.Size(16, 16);
            this.pbListLoading.TabIndex = 7;
            this.pbListLoading.TabStop = false;
            // 
            // lstEpisode
            // 
            this.lstEpisode.FormattingEnabled = true;
            this.lstEpisode.ItemHeight = 12;
            this.lstEpisode.Location = new System.Drawing.Point(6, 65);
            this.lstEpisode.Name = "lstEpisode";
            this.lstEpisode.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstEpisode.Size = new System.Drawing.Size(188, 196);
            this.lstEpisode.TabIndex = 5;
            this.lstEpisode.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstEpisode_MouseMove);
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Location = new System.Drawing.Point(152, 42);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(40, 20);
            this.btnSelectAll.TabIndex = 4;
            this.btnSelectAll.Text = "全选";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(109, 42);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(40, 20);
            this.btnRefresh.TabIndex = 3;
            this.btnRefresh.Text = "刷新";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // rbDesc
            // 
            this.rbDesc.AutoSize = true;
            this.rbDesc.Location = new System.Drawing.Point(59, 44);
            this.rbDesc.Name = "rbDesc";
            this.rbDesc.Size = new System.Drawing.Size(47, 16);
            this.rbDesc.TabIndex = 2;
            this.rbDesc.Text = "降序";
            this.rbDesc.UseVisualStyleBackColor = true;
            // 
            // rbAsc
            // 
            this.rbAsc.AutoSize = true;
            this.rbAsc.Checked = true;
            this.rbAsc.Location = new System.Drawing.Point(9, 44);
            this.rbAsc.Name = "rbAsc";
            this.rbAsc.Size = new System.Drawing.Size(47, 16);
            this.rbAsc.TabIndex = 1;
            this.rbAsc.TabStop = true;
            this.rbAsc.Text = "升序";
            this.rbAsc.UseVisualStyleBackColor = true;
            this.rbAsc.CheckedChanged += new System.EventHandler(this.rbAsc_CheckedChanged);
            // 
            // tbSearch
            // 
            this.tbSearch.BackColor = System.Drawing.SystemColors.Window;
            this.tbSearch.BorderColor = System.Drawing.Color.Gray;
            this.tbSearch.BorderWidth = 1;
            this.tbSearch.ClearIcon = UIControl.Properties.Resources.clear;
            this.tbSearch.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tbSearch.FocusBorderColor = System.Drawing.Color.FromArgb(143, 171, 227);
            this.tbSearch.InitText = "使用中文、数字搜索剧集";
            this.tbSearch.Location = new System.Drawing.Point(6, 18);
            this.tbSearch.Name = "tbSearch";
            this.tbSearch.SearchIcon = UIControl.Properties.Resources.search;
            this.tbSearch.Size = new System.Drawing.Size(188, 21);
            this.tbSearch.TabIndex = 0;
            this.tbSearch.TextChanged += new System.EventHandler(this.tbSearch_TextChanged);
            // 
            // EpisodeListContorl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbEpisodes);
            this.Name = "EpisodeListContorl";
            this.Size = new System.Drawing.Size(206, 271);
            this.gbEpisodes.ResumeLayout(false);
            this.gbEpisodes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbListLoading)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gbEpisodes;
        private UIControl.Component.SearchTextBox tbSearch;
        private System.Windows.Forms.RadioButton rbDesc;
        private System.Windows.Forms.RadioButton rbAsc;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.ListBox lstEpisode;
        private System.Windows.Forms.PictureBox pbListLoading;
        private System.Windows.Forms.ToolTip ttEpisodeName;
    }
}
