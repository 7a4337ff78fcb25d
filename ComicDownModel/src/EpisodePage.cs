/*
 * A page for one episode. Analysing it hands the page to the site's analyzer and adds the returned
 * images to the episode, and IsLoaded becomes true once the episode holds at least one image.
 */
namespace ComicDown.Model
{
    public class EpisodePage : Page
    {
        public Episode Episode
        {
            get;
            set;
        }

        protected override void AnalysePage()
        {
            this.Episode.AddImages(this.Site.Analyzer.GetImages(this));
        }

        protected override bool IsLoaded
        {
            get
            {
                return this.Episode.Images.Count > 0;
            }
        }
    }
}
