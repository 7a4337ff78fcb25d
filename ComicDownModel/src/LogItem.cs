/*
 * Defines the entries that Log queues and turns into text, one subclass per kind of event. The
 * base class stamps the creation time and Config.Version. Each subclass's ToString writes its
 * fields joined by |||, starting with Config.UniqueKey, version and date. Image, favourite and
 * inform entries build an inner EpisodeLog or ActionLog when they are formatted and append their
 * own fields to its text.
 */
using System;
using System.Linq;

namespace ComicDown.Model
{
    public abstract class LogItem
    {
        public LogItem()
        {
            // Date is set once here, so a nested entry created inside a ToString carries the time
            // of formatting instead.
            Date = DateTime.Now;
            Version = Config.Version;
        }


        public abstract override string ToString();

        /// <summary>
        /// Read from Config on each access rather than captured at construction, unlike Date and
        /// Version.
        /// </summary>
        public string UniqueKey
        {
            get
            {
                return Config.UniqueKey;
            }
        }

        public DateTime Date { get; set; }

        public Version Version { get; set; }
    }

    public class ActionLog : LogItem
    {
        public ActionLog(string action)
        {
            this.Action = action;
        }

        public override string ToString()
        {
            // Writes four fields: key, version, date (formatted with the current culture) and the
            // action text.
            return string.Format("{0}|||{1}|||{2}|||{3}", this.UniqueKey, this.Version, this.Date, Action);
        }

        public string Action { get; set; }
    }

    public class EpisodeLog : LogItem
    {
        public EpisodeLog(Episode episode)
        {
            this.Episode = episode;
        }

        public override string ToString()
        {
            string imageUrl = string.Empty;
            string introduction = string.Empty;

            // For a comic not in LoggedComics, CoverImageUri must be set, because ToString is
            // called on it.
            if (!Log.LoggedComics.Contains(Episode.Comic))
            {
                imageUrl = Episode.Comic.CoverImageUri.ToString();
                introduction = Episode.Comic.Introduction;
            }

            // Writes ten fields; cover and introduction stay empty for a comic already in
            // LoggedComics.
            return string.Format("{0}|||{1}|||{2}|||{3}|||{4}|||{5}|||{6}|||{7}|||{8}|||{9}",
                this.UniqueKey,
                this.Version,
                this.Date,
                Episode.Comic.Name,
                Episode.Comic.PageUrl.ToString(),
                imageUrl,
                introduction,
                Episode.Name,
                Episode.Index,
                Episode.PageUrl.ToString());
        }

        public Episode Episode { get; set; }
    }

    public class ImageLog : LogItem
    {
        public ImageLog(Image image)
        {
            this.Image = image;
        }

        public override string ToString()
        {
            // The inner EpisodeLog stamps its own Date now, so the leading date is when this entry
            // is formatted, not when it was queued. Image index and image URL follow as fields 11
            // and 12.
            var episodeLog = new EpisodeLog(Image.Episode);

            return string.Format("{0}|||{1}|||{2}", episodeLog.ToString(),
                this.Image.Index, this.Image.Url);
        }

        public Image Image { get; set; }
    }

    public class ErrorLog : LogItem
    {
        public ErrorLog(Exception e)
        {
            this.Exception = e;
        }

        public override string ToString()
        {
            // Message, source and stack trace go in unchanged, so any ||| or line break inside
            // them also appears in the output.
            return string.Format("{0}|||{1}|||{2}|||{3}|||{4}|||{5}", 
                this.UniqueKey,
                this.Version,
                this.Date,
                Exception.Message,
                Exception.Source,
                Exception.StackTrace);
        }

        public Exception Exception { get; set; }
    }

    public class FavouriteLog : LogItem
    {
        public FavouriteLog(Comic c)
        {
            this.Comic = c;
            // The flag is copied now, so toggling the comic again before saving does not change
            // what this entry records.
            this.IsFavourite = c.IsFavourite;
        }

        public override string ToString()
        {
            string imageUrl = string.Empty;
            string introduction = string.Empty;

            if (!Log.LoggedComics.Contains(Comic))
            {
                imageUrl = Comic.CoverImageUri.ToString();
                introduction = Comic.Introduction;
            }

            // Example: IsFavourite true gives the action 'set favourite on' and eight fields in
            // all, four from the ActionLog and four added here.
            string isFavourite = IsFavourite ? "on" : "off";

            var actionLog =new ActionLog("set favourite " + isFavourite);

            return string.Format("{0}|||{1}|||{2}|||{3}|||{4}", 
                actionLog.ToString(),
                Comic.Name, 
                Comic.PageUrl.ToString(),
                imageUrl,
                introduction);
        }

        public Comic Comic { get; set; }

        public bool IsFavourite { get; set; }
    }

    public class InformLog : LogItem
    {
        public InformLog(Comic c)
        {
            this.Comic = c;
            // Copies the flag at construction, as FavouriteLog does; the text reads 'set inform
            // on' or 'set inform off'.
            this.IsInformed = c.IsInformed;
        }

        public override string ToString()
        {
            string imageUrl = string.Empty;
            string introduction = string.Empty;

            if (!Log.LoggedComics.Contains(Comic))
            {
                imageUrl = Comic.CoverImageUri.ToString();
                introduction = Comic.Introduction;
            }

            string isInformed = IsInformed ? "on" : "off";

            var actionLog = new ActionLog("set inform " + isInformed);

            return string.Format("{0}|||{1}|||{2}|||{3}|||{4}",
                actionLog.ToString(),
                Comic.Name,
                Comic.PageUrl.ToString(),
                imageUrl,
                introduction);
        }

        public Comic Comic { get; set; }

        public bool IsInformed { get; set; }
    }
}
