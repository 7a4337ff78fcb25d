/*
 * Handles one page of a site's alphabetical comic listing. It starts analysis of the next listing
 * page unless there is none or it is this same page. It then adds the comics parsed from this page
 * to the site, and always reports itself as not loaded.
 */
using HtmlAgilityPack;
using Jint;
using Utilities;


namespace ComicDown.Model {
    public class PageAlphaBet : Page {

        public string BasePath { get; set; }
        protected override bool IsGetComic {
            get { return true; }
        }
        protected override void AnalysePage() {
            PageAlphaBet nextPage = Site.Analyzer.GetAlphaBetNextPage(this);
            if (nextPage != null && UriHelper.EqualPages(nextPage.Url, this.Url) == false)
                nextPage.RunAnalyse();
            Site.AddComics(Site.Analyzer.GetComics(this));
        }
        protected override bool IsLoaded {
            get {
                return false;
            }
        }
    }

}
