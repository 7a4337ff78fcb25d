using ComicDown.Model.Exceptions;
using System.Collections.Generic;
using System;
using System.Linq;
using Utilities;


namespace ComicDown.Model
{
    /// <summary>
    /// Orders by DownloadTimes, with EpisodeDownloadTimes breaking ties; the order is ascending.
    /// </summary>
    public class ComicCommonComparer : IComparer<Comic>
    {

        public int Compare(Comic x, Comic y)
        {
            int r;
            r = x.DownloadTimes.CompareTo(y.DownloadTimes);
            if (r == 0)
                r = x.EpisodeDownloadTimes.CompareTo(y.EpisodeDownloadTimes);
            return r;
        }
    }
    /// <summary>
    /// Comic list kept sorted by name after each batch add, with observers notified of changes.
    /// </summary>
    public class ComicList : List<Comic>, IObservable
    {
        /// <summary>
        /// 观察者列表
        /// </summary>
        private List<IObserver<IObservable>> Observers = new List<IObserver<IObservable>>();

        public ComicList() : base() { }
        public ComicList(IEnumerable<Comic> list) : base()
        {
            AddRange(list);
        }
        public ComicList(IEnumerable<Comic> list, bool IsCheckDuplicate) : base()
        {
            AddRange(list, IsCheckDuplicate);
        }
        /// <summary>
        /// With IsCheck true, duplicates are skipped. With false, everything is appended, re-sorted
        /// by name and notified, even for an empty range.
        /// </summary>
        public void AddRange(IEnumerable<Comic> range, bool IsCheck)
        {
            if (IsCheck)
                AddRange(range);
            else
            {
                base.AddRange(range);
                base.Sort((Comic a, Comic b) =>
                {
                    return a.Name.CompareTo(b.Name);
                });
                Notify();
            }
        }
        /// <summary>
        /// 检查重复的添加
        /// </summary>
        /// <param name="range"></param>
        public void AddRange(IEnumerable<Comic> range)
        {
            // Sites and list pages add from several threads at once.
            lock (this)
            {
                int i = 0;
                foreach (var comic in range)
                {
                    // A comic is a duplicate only when both its name and its page match. Comics added
                    // earlier in this same loop also count.
                    if (this.Find(o => o.Name.Name.Equals(comic.Name.Name) && UriHelper.EqualPages(o.PageUrl, comic.PageUrl)) == null)
                    {
                        this.Add(comic);
                        i++;
                    }
                }
                // Sort and notify only when something was added, so a batch of duplicates fires no
                // update.
                if (i> 0)
                {
                    this.Sort((Comic a, Comic b) =>
                    {
                        return a.Name.CompareTo(b.Name);
                    });
                    Notify();
                }
            }
        }
        /// <summary>
        /// 通过name查找
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ComicList FindAll(string filter)
        {
            // An empty filter returns this list itself, not a copy.
            if (string.IsNullOrEmpty(filter))
                return this;

            // The false flag skips the duplicate check, since the matches all come from this list
            // already.
            return new ComicList(base.FindAll(o => o.Name.Contains(filter)), false);
        }
        /// <summary>
        /// 获得下载过的
        /// </summary>
        /// <returns></returns>
        public ComicList GetCommonList()
        {
            ComicCommonComparer comparer = new ComicCommonComparer();
            // Keeps only comics downloaded at least once. The constructor then sorts them by name.
            return new ComicList(this.Where(o => o.DownloadTimes > 0).OrderByDescending(o =>o , comparer));
        }
        /// <summary>
        /// 获得收藏的
        /// </summary>
        /// <returns></returns>
        public ComicList GetMarkedList()
        {
            return new ComicList(this.Where(o => o.IsFavourite));
        }
        /// <summary>
        /// 获得所有漫画名字
        /// </summary>
        /// <returns></returns>
        public List<string> GetComicNameList()
        {
            return ComicList.GetComicNameList(this as List<Comic>);
        }
        public static List<string> GetComicNameList(List<Comic> comics)
        {
            List<string> result = new List<string>();
            foreach (Comic comic in comics)
                result.Add(comic.Name);

            return result;
        }


        #region IObservable 成员

        /// <summary>
        /// 添加一个观察者
        /// </summary>
        /// <param name="observer"></param>
        public void Attach(IObserver<IObservable> observer)
        {
            // An observer already attached is ignored, so each one gets a single Update per
            // Notify.
            if (!this.Observers.Contains(observer))
                this.Observers.Add(observer);
        }
        /// <summary>
        /// 取消一个观察者
        /// </summary>
        /// <param name="observer"></param>
        public void Detach(IObserver<IObservable> observer)
        {
            if (this.Observers.Contains(observer))
                this.Observers.Remove(observer);
        }
        /// <summary>
        /// 通知所有观察者状态已改变
        /// </summary>
        public void Notify()
        {
            // Observers must not attach or detach from within Update, because changing the list
            // during this foreach throws.
            foreach (IObserver<IObservable> observer in Observers)
                observer.Update(this);
        }
        #endregion
    }

}
