/*
 * Pop-up for a new episode of a subscribed comic. When isDownload is set it adds a downloading
 * note and starts episode.Save() in the constructor, before the form is shown. It plays a sound
 * once it has loaded.
 */
using System;
using System.Windows.Forms;
using ComicDown.Model;

namespace UIControl
{
    /// <summary>
    /// 订阅的漫画有新剧集时的提示，需要时同时下载该剧集
    /// </summary>
    public class NewestEpisodePopForm : PopForm
    {
        public NewestEpisodePopForm(Episode episode, bool isDownload)
        {
            string text = string.Format("《{0}》更新了：\r\n{1}", episode.Comic.Name, episode.Name);
            if (isDownload)
                text += "\r\n\r\n正在下载该剧集...";
            SetMessage("漫画更新", text);
            if (isDownload)
                episode.Save();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            PlaySound();
        }
    }
}
