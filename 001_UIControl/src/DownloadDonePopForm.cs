using System;
using System.Drawing;
using System.Windows.Forms;
using ComicDown.Model;

namespace UIControl
{
    /// <summary>
    /// 漫画下载完成的提示
    /// </summary>
    public class DownloadDonePopForm : PopForm
    {
        public DownloadDonePopForm(Comic comic)
        {
            Controls.Add(new Label { Text = "下载完成", Location = new Point(12, 12), AutoSize = true, BackColor = Color.Transparent, Font = new Font(Font, FontStyle.Bold) });
            Controls.Add(new Label { Text = string.Format("《{0}》下载完成\r\n保存在：{1}", comic.Name, comic.GetPath()), Location = new Point(12, 40), Size = new Size(221, 95), BackColor = Color.Transparent });
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            PlaySound();
        }
    }
}
