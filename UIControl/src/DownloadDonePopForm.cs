/*
 * Pop-up that shows a finished comic's name and its save path from GetPath, and plays a sound once
 * it has loaded.
 */
using System;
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
            SetMessage("下载完成", string.Format("《{0}》下载完成\r\n保存在：{1}", comic.Name, comic.GetPath()));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            PlaySound();
        }
    }
}
