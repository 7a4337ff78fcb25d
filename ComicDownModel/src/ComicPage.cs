/*
 * Loads one comic's page: the site's analyzer first lists its episodes, then fills author, status,
 * introduction and cover; the page counts as loaded once it has episodes and an author.
 */
using Utilities;

namespace ComicDown.Model
{
    public class ComicPage : Page
    {
        public Comic Comic { get; set; }
        protected override void AnalysePage()
        {
            this.Comic.AddEpisodes(this.Site.Analyzer.GetEpisodes(this));
            this.Comic = this.Site.Analyzer.FillComic(this);
        }

        protected override bool IsLoaded
        {
            get { return this.Comic.Episodes.Count != 0 && !string.IsNullOrEmpty(this.Comic.Author); }
        }
    }
}
