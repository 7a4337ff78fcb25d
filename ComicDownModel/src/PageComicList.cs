/*
 * A comic list page. Analysis passes the comics parsed by the site's analyzer to Site.AddComics,
 * and IsLoaded always returns false. AllComics and the instance Comics property return the same
 * lazily created static list, shared by every instance.
 */
using System.Collections.Generic;

namespace ComicDown.Model
{
    public class PageComicList : Page
    {
        static List<Comic> _comics;
        public static List<Comic> AllComics
        {
            get
            {
                if (_comics == null) _comics = new List<Comic>();
                return _comics;
            }
        }

        public List<Comic> Comics
        {
            get
            {
                if (_comics == null) _comics = new List<Comic>();
                return _comics;
            }
        }

        protected override void AnalysePage()
        {
            this.Site.AddComics(this.Site.Analyzer.GetComics(this));
        }

        protected override bool IsLoaded
        {
            get
            {
                return false;
            }
        }
    }
}
