using System;
using System.Net;
using System.Text;
using System.Threading;
using HtmlAgilityPack;

namespace ComicDown.Model
{
    /// <summary>
    /// A page of a site (or of the program's service): fetched from Url, decoded with Encoding,
    /// parsed into HtmlDocument and handed to AnalysePage.
    /// </summary>
    public abstract class Page
    {
        public Uri Url { get; set; }
        public Uri ReferUrl { get; set; }
        public Site Site { get; set; }

        private Encoding _encoding;
        /// <summary>
        /// Falls back to the site's encoding, then to UTF-8.
        /// </summary>
        public Encoding Encoding
        {
            get
            {
                if (_encoding != null) return _encoding;
                if (Site != null && Site.Encoding != null) return Site.Encoding;
                return Encoding.UTF8;
            }
            set { _encoding = value; }
        }

        public string Content { get; protected set; }
        public HtmlDocument HtmlDocument { get; protected set; }

        public event PageEvent OnAnalysePageEnd;

        protected abstract void AnalysePage();

        /// <summary>
        /// Whether the model already holds this page's data; a page that is loaded keeps it when
        /// fetching fails.
        /// </summary>
        protected abstract bool IsLoaded { get; }

        /// <summary>
        /// Pages that collect a site's comics; SystemStatus.AnalyseingPageCount counts them while
        /// they run.
        /// </summary>
        protected virtual bool IsGetComic
        {
            get { return false; }
        }

        /// <summary>
        /// Analyses the page on a new background thread; failures end that thread quietly.
        /// </summary>
        public void RunAnalyse()
        {
            bool counted = IsGetComic;
            if (counted) Interlocked.Increment(ref SystemStatus.AnalyseingPageCount);
            Thread.Run(() =>
            {
                try
                {
                    RunAnalyseNoThread();
                }
                catch { }
                finally
                {
                    if (counted) Interlocked.Decrement(ref SystemStatus.AnalyseingPageCount);
                }
            });
        }

        public void RunAnalyseNoThread()
        {
            byte[] data;
            try
            {
                data = GetData();
            }
            catch
            {
                if (!IsLoaded) throw;
                data = null;
            }
            if (data != null)
            {
                Content = Encoding.GetString(data);
                LoadHtml();
                AnalysePage();
            }
            if (OnAnalysePageEnd != null)
                OnAnalysePageEnd(this);
        }

        /// <summary>
        /// A GET of Url with ReferUrl as referer, tried up to Config.Retry_Times more times.
        /// </summary>
        protected virtual byte[] GetData()
        {
            byte[] data = null;
            WithRetries(() =>
            {
                using (var client = new WebClient())
                {
                    if (ReferUrl != null)
                        client.Headers[HttpRequestHeader.Referer] = ReferUrl.AbsoluteUri;
                    data = client.DownloadData(Url);
                }
            });
            return data;
        }

        /// <summary>
        /// Runs a web read again after a WebException, up to Config.Retry_Times more times.
        /// </summary>
        internal static void WithRetries(Action read)
        {
            for (int tried = 0; ; tried++)
            {
                try
                {
                    read();
                    return;
                }
                catch (WebException)
                {
                    if (tried >= Config.Retry_Times) throw;
                }
            }
        }

        protected virtual void LoadHtml()
        {
            HtmlDocument = new HtmlDocument();
            HtmlDocument.LoadHtml(Content);
        }
    }
}
