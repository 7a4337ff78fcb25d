/*
 * Declares delegate types used as callbacks for model objects, parsed data, thread completion and
 * inform notices.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using HtmlAgilityPack;

namespace ComicDown.Model
{
    public delegate void ImageEvent(Image image);
    public delegate void EpisodeEvent(Episode episode);
    public delegate void ComicEvent(Comic comic);
    public delegate void SiteEvent(Site site);
    public delegate void PageEvent(Page page);
    public delegate void GetDataDelegate(DataModelBase data);

    public delegate void ThreadEvent();
    public delegate void InformEvent(bool IsDownload);
    /// <summary>
    /// Receives the current and new versions as two separate System.Version arguments.
    /// </summary>
    public delegate void NewVersionCallback(System.Version curVersion, System.Version newVersion);
}
