/*
 * A page for one image. Analysis replaces Image with the analyzer's result, and the page counts as
 * loaded only when that image exists and has a Url.
 */
namespace ComicDown.Model
{
    public class ImagePage : Page
    {
        public Image Image
        {
            get;
            set;
        }

        protected override void AnalysePage()
        {
            Image = this.Site.Analyzer.GetImage(this);
        }

        protected override bool IsLoaded
        {
            get
            {
                return Image != null && Image.Url != null;
            }
        }
    }
}
