/*
 * Watches one comic for new episodes. It refreshes the comic on a repeating System.Timers timer,
 * plus once on a separate thread at construction. Whenever the newest episode's Index differs
 * after a refresh, it calls the inform delegate with the isDownload flag given to the constructor.
 */
using System.Timers;

namespace ComicDown.Model
{
    public class Informer
    {
        Comic _comic;
        InformEvent _inform;
        Timer _timer;

        #region Constructor

        /// <summary>
        /// 检查漫画是否更新的类
        /// </summary>
        /// <param name="comic">需要检查是否更新的漫画对象</param>
        /// <param name="second">检查间隔</param>
        /// <param name="inform">有更新时的提示</param>
        /// <param name="isDownload">是否需要下载</param>
        public Informer(Comic comic, int second, InformEvent inform, bool isDownload)
        {
            _comic = comic;
            // The interval is given in seconds and converted to milliseconds; for example, 600
            // becomes 600000.
            _timer = new Timer(second * 1000);
            _timer.AutoReset = true;
            _inform = inform;
            _timer.Elapsed += (o, e) =>
            {
                CheckComicNewEpisode(isDownload);
            };
            new Thread(() =>
            {
                CheckComicNewEpisode(isDownload);
            }).Run();
            Start();
        }

        private void CheckComicNewEpisode(bool isDownload)
        {
            // Captures the newest index before Refresh so a change can be detected afterwards.
            // Only the Index is compared, not the episode itself.
            int index = _comic.NewestEpisode.Index;
            _comic.Refresh();
            if (index != _comic.NewestEpisode.Index && _inform != null) _inform(isDownload);
        }
        #endregion

        #region Start - Stop

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }
        #endregion
    }
}
