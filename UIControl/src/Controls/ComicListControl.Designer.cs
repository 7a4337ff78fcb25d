namespace UIControl.Controls
{
    partial class ComicListControl
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComicListControl));
            this.gbComic = new System.Windows.Forms.GroupBox();
            this.pbListLoading = new System.Windows.Forms.PictureBox();
            this.rbMarked = new System.Windows.Forms.RadioButton();
            this.lbComic = new UIControl.Component.VListBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.rbCommon = new System.Windows.Forms.RadioButton();
            this.rbAll = new System.Windows.Forms.RadioButton();
            this.tbSearch = new UIControl.Component.SearchTextBox();
            this.ttComicName = new System.Windows.Forms.ToolTip(this.components);
            this.gbComic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbListLoading)).BeginInit();
            this.SuspendLayout();
            // 
            // gbComic
            // 
            this.gbComic.Controls.Add(this.pbListLoading);
            this.gbComic.Controls.Add(this.rbMarked);
            this.gbComic.Controls.Add(this.lbComic);
            this.gbComic.Controls.Add(this.btnRefresh);
            this.gbComic.Controls.Add(this.rbCommon);
            this.gbComic.Controls.Add(this.rbAll);
            this.gbComic.Controls.Add(this.tbSearch);
            this.gbComic.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.gbComic.Location = new System.Drawing.Point(4, 2);
            this.gbComic.Name = "gbComic";
            this.gbComic.Size = new System.Drawing.Size(200, 265);
            this.gbComic.TabIndex = 0;
            this.gbComic.TabStop = false;
            this.gbComic.Text = "漫画列表";
            // 
            // pbListLoading
            // 
            this.pbListLoading.BackColor = System.Drawing.SystemColors.Control;
            this.pbListLoading.ErrorImage = null;
            this.pbListLoading.Image = ((System.Drawing.Image)(resources.GetObject("pbListLoading.Image")));
            this.pbListLoading.InitialImage = null;
            this.pbListLoading.Location = new System.Drawing.Point(176, 0);
            this.pbListLoading.Name = "pbListLoading";
            this.pbListLoading.Size = new System.Drawing.Size(16, 16);
            this.pbListLoading.TabIndex = 6;
            this.pbListLoading.TabStop = false;
            // 
            // rbMarked
            // 
            this.rbMarked.AutoSize = true;
            this.rbMarked.Location = new System.Drawing.Point(56, 44);
            this.rbMarked.Name = "rbMarked";
            this.rbMarked.Size = new System.Drawing.Size(47, 16);
            this.rbMarked.TabIndex = 5;
            this.rbMarked.TabStop = true;
            this.rbMarked.Text = "收藏";
            this.rbMarked.UseVisualStyleBackColor = true;
            // 
            // lbComic
            // 
            this.lbComic.Count = 1;
            this.lbComic.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.lbComic.FormattingEnabled = true;
            this.lbComic.ItemHeight = 16;
            this.lbComic.Location = new System.Drawing.Point(6, 65);
            this.lbComic.Name = "lbComic";
            this.lbComic.Size = new System.Drawing.Size(188, 196);
            this.lbComic.TabIndex = 4;
            this.lbComic.SelectedIndexChanged += new System.EventHandler(this.lbComic_SelectedIndexChanged);
            this.lbComic.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lbComic_MouseMove);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(152, 42);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(40, 20);
            this.btnRefresh.TabIndex = 3;
            this.btnRefresh.Text = "更新";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // rbCommon
            // 
            this.rbCommon.AutoSize = true;
            this.rbCommon.Location = new System.Drawing.Point(105, 44);
            this.rbCommon.Name = "rbCommon";
            this.rbCommon.Size = new System.Drawing.Size(47, 16);
            this.rbCommon.TabIndex = 2;
            this.rbCommon.Text = "常用";
            this.rbCommon.UseVisualStyleBackColor = true;
            this.rbCommon.CheckedChanged += new System.EventHandler(this.rbCommon_CheckedChanged);
            // 
            // rbAll
            // 
            this.rbAll.AutoSize = true;
            this.rbAll.Checked = true;
            this.rbAll.Location = new System.Drawing.Point(9, 44);
            this.rbAll.Name = "rbAll";
            this.rbAll.Size = new System.Drawing.Size(47, 16);
            this.rbAll.TabIndex = 1;
            this.rbAll.TabStop = true;
            this.rbAll.Text = "全部";
            this.rbAll.UseVisualStyleBackColor = true;
            this.rbAll.CheckedChanged += new System.EventHandler(this.rbAll_CheckedChanged);
            // 
            // tbSearch
            // 
            this.tbSearch.BackColor = System.Drawing.SystemColors.Window;
            this.tbSearch.BorderColor = System.Drawing.Color.Gray;
            this.tbSearch.BorderWidth = 1;
            this.tbSearch.ClearIcon = ((System.Drawing.Image)(resources.GetObject("tbSearch.ClearIcon")));
            this.tbSearch.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tbSearch.FocusBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(143)))), ((int)(((byte)(171)))), ((int)(((byte)(227)))));
            this.tbSearch.InitText = "使用中文、拼音、缩写搜索漫画";
            this.tbSearch.Location = new System.Drawing.Point(6, 18);
            this.tbSearch.Name = "tbSearch";
            this.tbSearch.SearchIcon = global::UIControl.Properties.Resources.search;
            this.tbSearch.Size = new System.Drawing.Size(188, 21);
            this.tbSearch.TabIndex = 0;
            this.tbSearch.TextChanged += new System.EventHandler(this.tbSearch_TextChanged);
            this.tbSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbSearch_KeyDown);
            // 
            // ComicListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbComic);
            this.Name = "ComicListControl";
            this.Size = new System.Drawing.Size(206, 271);
            this.gbComic.ResumeLayout(false);
            this.gbComic.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbListLoading)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbComic;
        private UIControl.Component.SearchTextBox tbSearch;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.RadioButton rbCommon;
        private System.Windows.Forms.RadioButton rbAll;
        private System.Windows.Forms.RadioButton rbMarked;
        private UIControl.Component.VListBox lbComic;
        private System.Windows.Forms.PictureBox pbListLoading;
        private System.Windows.Forms.ToolTip ttComicName;
    }
}
