/*
 * Holds one comic site's address, encoding and analyzer, and the comics found on it. LoadComics
 * starts a scrape from the root listing page, and pages feed their results back through AddComics,
 * which merges, sorts and notifies listeners. Reads of the comic list lock the same list object
 * that AddComics locks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utilities;

namespace ComicDown.Model
{
    public class Site
    {
        public string Name { get; set; }
        public Uri Url { get; set; }
        public IAnalyzer Analyzer { get; set; }

        public Encoding Encoding { get; set; }

        private List<Comic> _comics;
        /// <summary>
        /// The list is created on first read and never replaced, so the same object keeps serving
        /// as the lock.
        /// </summary>
        public List<Comic> Comics
        {
            get
            {
                if (_comics == null)
                {
                    _comics = new List<Comic>();
                }
                return _comics;
            }
        }

        public event SiteEvent OnComicsAdded;

        public void AddComics(IEnumerable<Comic> comics)
        {
            lock (Comics)
            {
                foreach (Comic comic in comics)
                {
                    // A comic counts as new only when no stored comic has both the same name and
                    // the same page URL.
                    if (Comics.Find(o => o.Name.Name.Equals(comic.Name.Name) && o.PageUrl.Equals(comic.PageUrl)) == null)
                    {
                        Comics.Add(comic);
                    }
                }
                // The list is re-sorted by name and listeners are notified while the lock is still
                // held, even when nothing was added.
                Comics.Sort((a, b) => { return a.Name.CompareTo(b.Name); });

                if (OnComicsAdded != null)
                {
                    OnComicsAdded(this);
                }
            }

        }

        public List<String> FindAll(String key)
        {
            // An empty key returns every comic name. AddComics may be adding on another thread.
            String filter = key.ToLower();
            lock (Comics)
            {
                if (string.IsNullOrEmpty(filter))
                {
                    return GetComicNameList(Comics);
                }
                return GetComicNameList(Comics.FindAll(o => o.Name.Contains(filter)));
            }
        }


        public List<String> GetComicNameList()
        {
            lock (Comics)
                return GetComicNameList(Comics);
        }

        public List<String> GetComicNameList(List<Comic> comics)
        {
            List<String> list = new List<String>();
            foreach (Comic comic in comics)
            {
                list.Add(comic.Name);
            }
            return list;
        }

        /// <summary>
        /// Without an explicit encoding, the site uses Encoding.Default.
        /// </summary>
        public Site(String name, String url, IAnalyzer analyzer)
            : this(name, url, analyzer, Encoding.Default)
        {
        }

        public Site(String name, String url, IAnalyzer analyzer, Encoding encoding)
        {
            this.Name = name;
            this.Url = new Uri(url);
            this.Analyzer = analyzer;
            this.Encoding = encoding;
        }

        public void LoadComics()
        {
            // The root page takes the site's URL and encoding, and its BasePath comes from Config.
            PageAlphaBetList page = new PageAlphaBetList()
            {
                Url = Url,
                BasePath = Config.BasePath,
                Site = this,
                Encoding = Encoding
            };
            page.RunAnalyse();
        }

    }
}
