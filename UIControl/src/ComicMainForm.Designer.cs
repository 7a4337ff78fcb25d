using UIControl.Controls;

namespace UIControl
{
    partial class ComicMainForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private ComicListControl comicListControl;
        private EpisodeListContorl episodeListContorl;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private ComicViewControl comicViewControl;
        private System.Windows.Forms.ToolStripStatusLabel tsslTextStatus;
        private System.Windows.Forms.ToolStripStatusLabel ttslNumberStatus;
        private System.Windows.Forms.NotifyIcon notifyIcon1;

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

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComicMainForm));
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsslTextStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.ttslNumberStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.comicViewControl = new UIControl.Controls.ComicViewControl();
            this.episodeListContorl = new UIControl.Controls.EpisodeListContorl();
            this.comicListControl = new UIControl.Controls.ComicListControl();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslTextStatus,
            this.ttslNumberStatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 276);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(694, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsslTextStatus
            // 
            this.tsslTextStatus.AutoSize = false;
            this.tsslTextStatus.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.tsslTextStatus.Margin = new System.Windows.Forms.Padding(3, 3, 0, 2);
            this.tsslTextStatus.Name = "tsslTextStatus";
            this.tsslTextStatus.Size = new System.Drawing.Size(300, 17);
            this.tsslTextStatus.Text = "tsslStatus";
            this.tsslTextStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ttslNumberStatus
            // 
            this.ttslNumberStatus.AutoSize = false;
            this.ttslNumberStatus.Margin = new System.Windows.Forms.Padding(20, 3, 0, 2);
            this.ttslNumberStatus.Name = "ttslNumberStatus";
            this.ttslNumberStatus.Size = new System.Drawing.Size(350, 17);
            this.ttslNumberStatus.Text = "ttslNumberStatus";
            this.ttslNumberStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.Click += new System.EventHandler(this.notifyIcon1_Click);
            // 
            // comicViewControl
            // 
            this.comicViewControl.Location = new System.Drawing.Point(409, 1);
            this.comicViewControl.Name = "comicViewControl";
            this.comicViewControl.Size = new System.Drawing.Size(271, 265);
            this.comicViewControl.TabIndex = 4;
            // 
            // episodeListContorl
            // 
            this.episodeListContorl.Location = new System.Drawing.Point(204, 1);
            this.episodeListContorl.Name = "episodeListContorl";
            this.episodeListContorl.Size = new System.Drawing.Size(206, 271);
            this.episodeListContorl.TabIndex = 2;
            // 
            // comicListControl
            // 
            this.comicListControl.Location = new System.Drawing.Point(-1, 1);
            this.comicListControl.Name = "comicListControl";
            this.comicListControl.Size = new System.Drawing.Size(206, 271);
            this.comicListControl.TabIndex = 0;
            // 
            // ComicMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(694, 298);
            this.Controls.Add(this.comicViewControl);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.episodeListContorl);
            this.Controls.Add(this.comicListControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(700, 330);
            this.MinimumSize = new System.Drawing.Size(700, 330);
            this.Name = "ComicMainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.SizeChanged += new System.EventHandler(this.ComicMainForm_SizeChanged);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
