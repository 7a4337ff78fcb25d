/*
 * Parses pages of one comic site with CSS selectors over HtmlAgilityPack documents, turning each
 * page type into the next level of the model: alphabet index pages, comic lists, a comic's
 * episodes and details, and an episode's images. Relative links are cleaned and resolved against
 * the page's own URL, and new pages copy the current page's encoding, site and base path. Image
 * addresses are not in the markup: they come from running the page's script and a bundled resource
 * script in a Jint engine. Most methods cast the incoming page to the concrete page type they
 * need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fizzler.Systems.HtmlAgilityPack;
using Jint;
using Utilities;
using HtmlAgilityPack;

namespace ComicDown.Model
{
    public class ManmankanAnalyzer : IAnalyzer
    {
        #region IAnalyzer Members

        public List<PageAlphaBet> GetAlphaBetPages(Page page)
        {
            List<PageAlphaBet> pages = new List<PageAlphaBet>();

            IEnumerable<HtmlNode> allNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll("ul.menuabc a");
            foreach (HtmlNode node in allNodes)
            {
                // Each menu link is cleaned by UriHelper and joined to the page's absolute URL.
                // The base path is copied from the PageAlphaBetList, so every letter page uses the
                // same root.
                string href = node.Attributes["href"].Value;

                href = UriHelper.Clear(href);

                href = UriHelper.Combine(page.Url.AbsoluteUri, href);

                Uri uri = new Uri(href);

                pages.Add(new PageAlphaBet { BasePath = (page as PageAlphaBetList).BasePath, Encoding = page.Encoding, Url = new Uri(href), Site = page.Site });
            }

            return pages;
        }

        public PageAlphaBet GetAlphaBetNextPage(Page page)
        {
            IEnumerable<HtmlNode> allNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll("a[href^='list_p']");
            foreach (HtmlNode node in allNodes)
            {
                string text = node.InnerText;
                // Only a link whose trimmed text equals the next-page label counts, and the first
                // match wins. A null result means there is no next page.
                if (text.Trim().Equals("下一页"))
                {
                    string href = node.Attributes["href"].Value;

                    href = UriHelper.Clear(href);

                    href = UriHelper.Combine(page.Url.AbsoluteUri, href);

                    Uri uri = new Uri(href);

                    return new PageAlphaBet { BasePath = (page as PageAlphaBet).BasePath, Encoding = page.Encoding, Url = new Uri(href), Site = page.Site };
                }
            }

            return null;
        }

        public List<Comic> GetComics(Page page)
        {
            IEnumerable<HtmlNode> allNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll("a[href^='/html/']");
            List<Comic> comics = new List<Comic>();
            foreach (HtmlNode node in allNodes)
            {
                string href = node.Attributes["href"].Value;
                string text = node.InnerText;

                // Anchors with blank text are skipped, so link text is never empty when it becomes
                // a comic name.
                if (string.IsNullOrEmpty(text.Trim()))
                    continue;

                href = UriHelper.Clear(href);
                href = UriHelper.Combine(page.Url.AbsoluteUri, href);

                Uri uri = new Uri(href);

                // Skips a link that is a prefix of, or prefixed by, a comic URL already collected
                // on this page, so links to one comic's subpages collapse into a single entry. For
                // example, …/html/1/ and …/html/1/index.html give one comic.
                if (comics.Find(o => o.PageUrl.ToString().StartsWith(uri.ToString()) || uri.ToString().StartsWith(o.PageUrl.ToString())) != null)
                    continue;

                // The name drops every occurrence of 漫画, is trimmed and is made file-name-safe. A
                // comic whose name already exists in the site's list is skipped, so only new
                // comics are returned.
                string name = text.Replace("漫画", "").Trim();
                name = FileHelper.ClearFileName(name);

                if (page.Site.Comics.Find(o => (o.Name.Name).Equals(name)) != null)
                    continue;

                Comic comic = new Comic(name, uri, page.Site);

                comics.Add(comic);
            }

            return comics;
        }

        public List<Episode> GetEpisodes(Page page)
        {
            // Only links inside the listing table whose href contains the selector's host fragment
            // are taken.
            IEnumerable<HtmlNode> allNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll("table.list_bg_table a[href*='manhua.manmankan']");
            List<Episode> eps = new List<Episode>();
            int max = -1;
            foreach (HtmlNode node in allNodes)
            {
                string href = node.Attributes["href"].Value;
                string text = node.InnerText;

                href = UriHelper.Combine(page.Url.AbsoluteUri, href);

                Uri uri = new Uri(href);

                // The episode name is the link text with the comic's name removed, then trimmed
                // and made file-name-safe.
                string name = text.Replace((page as ComicPage).Comic.Name, "").Trim();
                name = FileHelper.ClearFileName(name);

                Episode eo = new Episode((page as ComicPage).Comic, uri, name);
                // Links that UriHelper.EqualPages treats as the same page are dropped. A repeated
                // name gets a numeric suffix, counting up until the name is unused; for example,
                // the third X becomes X_2, because X and X_1 are already taken.
                if (eps.Find(o => UriHelper.EqualPages(eo.PageUrl, o.PageUrl)) == null)
                {
                    string tmpName = eo.Name;
                    int i = 1;
                    while (eps.Find(o => (o.Name.Equals(eo.Name))) != null)
                    {
                        eo.Name = string.Format("{0}_{1}", tmpName, i);
                        i += 1;
                    }

                    eps.Add(eo);
                    // Keeps the highest Index seen and sets the comic's NewestEpisode to that
                    // episode, which Informer compares across refreshes. When two episodes share
                    // an Index, the first one found stays newest.
                    if (eo.Index > max)
                    {
                        max = eo.Index;
                        (page as ComicPage).Comic.NewestEpisode = eo;
                    }
                }
            }

            return eps;
        }

        public Comic FillComic(Page page)
        {
            ComicPage comicPage = (page as ComicPage);

            HtmlNode node = page.HtmlDocument.DocumentNode.QuerySelector("div.comic_detail");
            if (node != null)
            {
                string text = node.InnerText;
                // Splits the detail text on " | " and reads fields by position. The first field,
                // trimmed and minus its first four characters, becomes the author; the fourth
                // field decides the status. A layout with fewer than four fields throws.
                string[] arrs = text.Split(new string[] { " | " }, StringSplitOptions.RemoveEmptyEntries);
                //作者 : ……&nbsp; | &nbsp;&nbsp;&nbsp;出版社 : ……&nbsp; | &nbsp;&nbsp;&nbsp;语言 : 
                //&nbsp;韩语&nbsp; | &nbsp;&nbsp;&nbsp;未完待续
                comicPage.Comic.Author = arrs[0].Trim().Substring(4);

                // Status text with 未完结 or 未完待续 is recorded as 未完结, any other as 已完结.
                comicPage.Comic.FinishStatus = arrs[3].Contains("未完结") || arrs[3].Contains("未完待续") ? "未完结" : "已完结";
            }
            node = page.HtmlDocument.DocumentNode.QuerySelector("div.comic_intro_right > p");
            if (node != null)
            {
                // Keeps the paragraph's inner HTML with <br> turned into line breaks and &nbsp;
                // into spaces; any other markup stays as it is.
                string text = node.InnerHtml.Replace("<br>", "\r\n").Replace("&nbsp;", " ");
                comicPage.Comic.Introduction = text;
            }
            node = page.HtmlDocument.DocumentNode.QuerySelector("div.comic_intro_left img");
            // The cover is set only when none is known yet. The src is used as an absolute URI
            // without being joined to the page URL.
            if (comicPage.Comic.CoverImageUri == null && node != null)
            {
                string src = node.Attributes["src"].Value;
                comicPage.Comic.CoverImageUri = new Uri(src);
            }
            return comicPage.Comic;
        }

        public List<Image> GetImages(Page page)
        {
            // Every option element is read. Its value becomes a ?p= query on the episode URL, and
            // the number parsed from the next sibling's text is passed to the Image constructor.
            IEnumerable<HtmlNode> allNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll("option");
            List<Image> eos = new List<Image>();
            foreach (HtmlNode node in allNodes)
            {
                var text = node.NextSibling.InnerText;
                string href = node.Attributes["value"].Value;
                href = page.Url.AbsoluteUri + "?p=" + href;

                Uri uri = new Uri(href);

                // Options whose URL is already collected are skipped, so each page URL appears
                // once.
                if (eos.Any(o => (o.PageUrl).Equals(uri)))
                    continue;
                
                Image eo = new Image((page as EpisodePage).Episode, Utilities.StringHelper.GetNumber(text), uri);
                eos.Add(eo);
            }
            // GetImageUrls then fills each image's direct Url from the page script, matching
            // images by position.
            eos = GetImageUrls(page, eos);
            return eos;
        }

        protected List<Image> GetImageUrls(Page page, List<Image> images)
        {
            IEnumerable<HtmlNode> allNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll("script");
            string text = string.Empty;
            int ct = 0;
            JintEngine je = new Jint.JintEngine();
            var script = global::Model.ResourceComics.Manmankan_GetServer;
            foreach (HtmlNode node in allNodes)
            {
                string text_ = node.InnerText;
                if (string.IsNullOrEmpty(text_))
                    continue;
                // The first script whose text contains arrayphoto, in any letter case, is run in
                // the engine. When "var now" occurs after the start of the script, the text is cut
                // just before it.
                if (text_.ToLower().Contains("arrayphoto"))
                {
                    text = text_;
                    int i = text.IndexOf("var now");
                    if (i > 0)
                        text = text.Substring(0, i);
                    je.Run(text);

                    //取当前章节图片地址
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"new Array\((.*?)\)");
                    // The image count is the number of comma-separated items inside the first new
                    // Array(...) in that script; for example, new Array('a','b','c') gives 3. If
                    // no script matches, the count stays 0 and no image gets a Url.
                    string r = reg.Match(text).Groups[1].Value;
                    ct = r.Split(',').Length;
                    break;
                }
            }
            // The bundled script runs after the page script. Then, for each position, NowSrc is
            // set and PicServerNow + ArrayPhoto[NowSrc] gives the full address assigned to the
            // image at that index.
            je.Run(script);
            for (int i = 0; i != ct; i++)
            {
                je.SetParameter("NowSrc", i);
                string s = je.Run("return PicServerNow + ArrayPhoto[NowSrc];").ToString();
                images[i].Url = new Uri(s);
            }
            return images;
        }


        public Image GetImage(Page page)
        {
            // Looks for an img whose alt contains the site's domain fragment, resolves its src
            // against the page URL and writes it into the page's existing Image. If no such img
            // exists, that Image is returned unchanged.
            HtmlNode node = page.HtmlDocument.DocumentNode.QuerySelector("img[alt*='manmankan.com']");
            if (node != null)
            {
                string src = node.Attributes["src"].Value;
                src = UriHelper.Combine(page.Url.AbsoluteUri, src);

                (page as ImagePage).Image.Url = new Uri(src);
            }

            return (page as ImagePage).Image;
        }
        #endregion
    }
}
