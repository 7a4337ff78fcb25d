/*
 * A WinForms browser control that shows text or HTML inside a fixed page template and can download
 * a page with a chosen encoding. Both constructors run Init, which disables most browser features,
 * hooks the navigation and new-window events and loads the empty template. Setting Text wraps the
 * value in the template and passes it to Html, which renders it and then raises DocumentCompleted.
 * Download results arrive on a WebClient callback and are shown through Text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Net;

namespace UIControl.Component
{
    public class WebBrowser : System.Windows.Forms.WebBrowser
    {
        /// <summary>
        /// BackColor only stores this value; the template reads it each time Text is set, so a new
        /// color shows on the next Text assignment.
        /// </summary>
        private Color _backColor = SystemColors.Control;
        public WebBrowser()
        {
            this.Init();
        }

        public override System.Drawing.Color BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                _backColor = value;
            }
        }

        /// <summary>
        /// The pattern goes through string.Format, so the CSS braces are doubled and only {0} is
        /// replaced by the body content.
        /// </summary>
        private string TextFormat
        {
            get
            {
                return @"<html><head></head>
<body style='margin:0;padding:0;font-family:SimSun;font-size:9pt;background-color:" + Utilities.ColorHelper.ToHtmlColor(BackColor) + "'>"
 + @"
<style>a{{color:#00f}}</style>
{0}
</body>
</html>";
            }
        }

        public void ShowMessage(string msg)
        {
            MessageBox.Show(msg);
        }

        public string Html
        {
            get { return this.DocumentText; }
            set
            {
                // Without a browser engine (Mono) the document never appears; the text is kept.
                if (this.Document == null)
                {
                    this.DocumentText = value;
                }
                else
                {
                    // OpenNew(true) replaces the current document, so Write does not append to
                    // earlier content.
                    this.Document.OpenNew(true);
                    this.Document.Write(value);
                }
                // The event is raised as soon as the content is written, not after the browser
                // reports loading finished.
                if (DocumentCompleted != null)
                {
                    this.DocumentCompleted(this.Document);
                }
            }
        }

        public override string Text
        {
            get
            {
                if (this.Document == null || this.Document.Body == null)
                {
                    return string.Empty;
                }
                // Returns the body's rendered text, not the string given to the setter.
                return this.Document.Body.InnerText;
            }
            set
            {
                this.Html = string.Format(TextFormat, value);
            }
        }

        /// <summary>
        /// 异步加载时完成后执行的动作
        /// </summary>
        public event Action<HtmlDocument> DocumentCompleted;

        public void Navigate(string url,Encoding encoding)
        {
            WebClient client = new WebClient();
            // The encoding decides how the downloaded bytes are turned into the string passed to
            // the completion handler.
            client.Encoding = encoding;
            client.DownloadStringAsync(new Uri(url));
            //客户端向web服务器请求html文档完成后发生
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
        }

        private void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Failed or cancelled downloads leave the current content unchanged, as does an empty
            // result.
            if (e.Error != null || e.Cancelled)
            {
                return;
            }
            string html = e.Result;
            if (!string.IsNullOrEmpty(html))
            {
                try
                {
                    // The downloaded HTML goes through Text, so it is placed inside the template's
                    // body; any exception is ignored.
                    this.Text = html;
                }
                catch
                {

                }
            }
        }

        private void webBrowser_NewWindow(object sender, CancelEventArgs e)
        {
            // Every request to open a new window is cancelled.
            e.Cancel = true;
        }

        public WebBrowser(Control.ControlCollection container)
        {
            this.Init();
            // Init runs before the control is added to the given collection.
            container.Add(this);
        }

        #region editor

        private void Init()
        {
            this.AllowNavigation = false;
            this.AllowWebBrowserDrop = false;
            this.Dock = DockStyle.Fill;
            this.IsWebBrowserContextMenuEnabled = false;
            this.ScriptErrorsSuppressed = true;
            this.ScrollBarsEnabled = false;
            this.WebBrowserShortcutsEnabled = false;
            //当 WebBrowser 导航到新文档之前发生。
            this.Navigating += new WebBrowserNavigatingEventHandler(WebBrowser_Navigating);
            this.NewWindow += new CancelEventHandler(webBrowser_NewWindow);

            // Loads the empty template so the control shows a styled blank page from the start.
            this.Html = string.Format(TextFormat, "");
        }

        /// <summary>
        /// 控制导航新的文档
        /// </summary>
        void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // A null URL, the configured window URL and about:blank are allowed; any other URL is
            // cancelled here and passed to UriHelper.GoTo.
            if (e.Url == null || (e.Url != null && (e.Url.AbsoluteUri.Equals(ComicDown.Model.Config.SoftWindowUrl) || e.Url.AbsoluteUri.Equals("about:blank"))))
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
                Utilities.UriHelper.GoTo(e.Url.ToString());
            }
        }

        #endregion editor
    }
}
