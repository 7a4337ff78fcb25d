/*
 * Scrapes one comic site's HTML into the model: letter index pages, comic links, a comic's episode
 * list and details, an episode's image pages, and finally each image's file URL. Each step works
 * on pages built from the links the previous step found, and relative links are made absolute
 * against the current page URL. Image file URLs need a server prefix that lives in separate script
 * files, so GetServer downloads and parses those on demand and keeps the results in a static cache
 * shared by every instance and thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using HtmlAgilityPack;
using Fizzler.Systems.HtmlAgilityPack;
using System.Text.RegularExpressions;
using Utilities;
using ComicDown;

namespace ComicDown.Model
{
    public class KuKuDmAnalyzer : IAnalyzer
    {
        public List<PageAlphaBet> GetAlphaBetPages(Page page)
        {
            List<PageAlphaBet> list = new List<PageAlphaBet>();
            String url;
            Uri uri;

            IEnumerable<HtmlNode> nodeList = page.HtmlDocument.DocumentNode.QuerySelectorAll("a[href^='/comictype/']");
            foreach (HtmlNode node in nodeList)
            {
                if (String.IsNullOrEmpty(node.InnerText))
                {
                    continue;
                }
                // Only links whose text starts with an uppercase ASCII letter count as letter
                // pages, and repeated URLs are dropped so each letter page is analysed once.
                if (node.InnerText[0] >= 'A' && node.InnerText[0] <= 'Z')
                {
                    url = node.Attributes["href"].Value;
                    url = UriHelper.Clear(url);
                    url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                    uri = new Uri(url);
                    if (list.Find(o => o.Url.Equals(uri)) == null)
                    {
                        // BasePath is copied from the calling page, which must be a
                        // PageAlphaBetList; otherwise the cast yields null and this line throws.
                        list.Add(new PageAlphaBet()
                        {
                            BasePath = (page as PageAlphaBetList).BasePath,
                            Encoding = Encoding.Default,
                            Url = uri,
                            Site = page.Site
                        });
                    }

                }
            }
            return list;
        }

        public PageAlphaBet GetAlphaBetNextPage(Page page)
        {
            IEnumerable<HtmlNode> nodeList = page.HtmlDocument.DocumentNode.QuerySelectorAll("a[href^='/comictype/']");
            String text;
            foreach (HtmlNode node in nodeList)
            {
                text = node.InnerText.Trim();
                // The next-page link is found by its exact trimmed text among the same /comictype/
                // links; null means there is no further page.
                if (text.Equals("下一页"))
                {
                    String url = node.Attributes["href"].Value;
                    url = UriHelper.Clear(url);
                    url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                    Uri uri = new Uri(url);

                    // The calling page must be a PageAlphaBet for its BasePath to be carried over.
                    return new PageAlphaBet()
                    {
                        BasePath = (page as PageAlphaBet).BasePath,
                        Encoding = Encoding.Default,
                        Url = new Uri(url),
                        Site = page.Site
                    };
                }
            }
            return null;
        }

        public List<Comic> GetComics(Page page)
        {
            IEnumerable<HtmlNode> nodeList = page.HtmlDocument.DocumentNode.QuerySelectorAll("a[href^='/comiclist/']");
            List<Comic> list = new List<Comic>();

            foreach (HtmlNode node in nodeList)
            {
                String url = node.Attributes["href"].Value;
                String name = node.InnerText;
                if (String.IsNullOrEmpty(name.Trim()))
                {
                    continue;
                }

                url = UriHelper.Clear(url);
                url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                Uri uri = new Uri(url);
                // Two links count as the same comic when either URL is a prefix of the other, so
                // /comiclist/12/ and /comiclist/12/index.htm keep only the first one seen.
                if (list.Find(o => o.PageUrl.ToString().StartsWith(uri.ToString()) || uri.ToString().StartsWith(o.PageUrl.ToString())) != null)
                {
                    continue;
                }

                // The word for comic is removed from the link text before the text becomes a
                // file-safe name.
                name = name.Replace("漫画", "").Trim();
                name = FileHelper.ClearFileName(name);
                // Names ending in a bracketed number, such as "Title[3]" or "Title[1.5]", are
                // skipped.
                if (Regex.Match(name, ".+\\[\\d+(\\.\\d+)?\\]").Success)
                {
                    continue;
                }

                // Comics the site already holds under the same name are not returned again.
                if (page.Site.Comics.Find(o => o.Name.Name.Equals(name)) == null)
                {
                    Comic comic = new Comic(name, uri, page.Site);
                    list.Add(comic);
                }
            }
            return list;
        }

        public List<Episode> GetEpisodes(Page page)
        {
            IEnumerable<HtmlNode> nodeList = page.HtmlDocument.DocumentNode.QuerySelectorAll("dl#comiclistn > dd > a:first-child");
            List<Episode> list = new List<Episode>();

            int max = -1;
            foreach (HtmlNode node in nodeList)
            {
                String url = node.Attributes["href"].Value;
                String name = node.InnerText;

                url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                Uri uri = new Uri(url);
                name = FileHelper.ClearFileName(name);
                // The comic's own name is removed from the link text, and the remainder is cleaned
                // again so it stays file-safe.
                name = name.Replace((page as ComicPage).Comic.Name, "").Trim();
                name = FileHelper.ClearFileName(name);

                Episode episode = new Episode((page as ComicPage).Comic, uri, name);
                // Links that EqualPages treats as the same page are added only once.
                Episode sameUrl = list.Find(o => UriHelper.EqualPages(episode.PageUrl, o.PageUrl));
                if (sameUrl == null)
                {
                    Episode sameName = list.Find(o => o.Name.Equals(episode.Name));
                    //处理重名问题
                    String oname = episode.Name;
                    // Duplicate names get a numeric suffix until they are unique; three episodes
                    // named "Vol1" become "Vol1", "Vol1_1" and "Vol1_2".
                    int i = 1;
                    while (sameName != null)
                    {
                        episode.Name = String.Format("{0}_{1}", oname, i);
                        i++;
                        sameName = list.Find(o => o.Name.Equals(episode.Name));
                    }
                    list.Add(episode);

                    // The comic's NewestEpisode ends up as the first episode with the highest
                    // Index, and later ties do not replace it.
                    if (episode.Index > max)
                    {
                        max = episode.Index;
                        (page as ComicPage).Comic.NewestEpisode = episode;
                    }
                }
            }

            return list;
        }

        public Comic FillComic(Page page)
        {
            ComicPage cPage = page as ComicPage;
            // Starts at the next sibling of the info block's grandparent and walks forward to the
            // first element whose text contains the author label, skipping non-element nodes.
            HtmlNode authorNode = page.HtmlDocument.DocumentNode.QuerySelector("div#ComicInfo").ParentNode.ParentNode.NextSibling;
            while (authorNode != null && (authorNode.NodeType != HtmlNodeType.Element || !authorNode.InnerText.Contains("漫画作者")))
            {
                authorNode = authorNode.NextSibling;
            }

            if (authorNode != null)
            {
                authorNode = authorNode.QuerySelector("td");
                String authorAndStatus = authorNode.InnerText;
                // The cell holds the author and the status separated by " | ", and each part
                // begins with a five-character label that Substring(5) drops. Both parts must be
                // present or the indexing throws.
                String[] arry = authorAndStatus.Split(new string[] { " | " }, StringSplitOptions.RemoveEmptyEntries);

                cPage.Comic.Author = arry[0].Trim().Substring(5);
                cPage.Comic.FinishStatus = arry[1].Trim().Substring(5);
            }

            authorNode = page.HtmlDocument.DocumentNode.QuerySelector("div#ComicInfo");
            if (authorNode != null)
            {
                // The introduction is the info block's inner text, with <br> and &nbsp; sequences
                // turned into line breaks and spaces.
                String introduction = authorNode.InnerText.Replace("<br>", "\r\n").Replace("&nbsp;", " ");
                cPage.Comic.Introduction = introduction;
            }

            authorNode = page.HtmlDocument.DocumentNode.QuerySelector("img[src^='/xpic/']");
            // A cover already set on the comic is kept.
            if (cPage.Comic.CoverImageUri == null && authorNode != null)
            {
                String url = authorNode.Attributes["src"].Value;
                url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                cPage.Comic.CoverImageUri = new Uri(url);
            }



            return cPage.Comic;
        }

        public List<Image> GetImages(Page page)
        {
            List<Image> list = new List<Image>();
            Regex regex = new Regex("共(\\d+)页");
            // The page states its total page count inside this pattern. The matched text goes to
            // StringHelper.GetNumber, and the loop makes one image page per counted page.
            Match match = regex.Match(page.Content);
            String pageCount = match.Value;
            int number = StringHelper.GetNumber(pageCount);

            for (int index = 1; index <= number; index++)
            {
                // Image page URLs sit beside the current page: a count of 3 gives 1.htm, 2.htm and
                // 3.htm under the base that UriHelper.GetBase returns.
                String url = UriHelper.Combine(UriHelper.GetBase(page.Url.AbsoluteUri) + "/", String.Format("{0}.htm", index));
                Image image = new Image((page as EpisodePage).Episode, index, new Uri(url));
                list.Add(image);
            }

            return list;
        }

        public Image GetImage(Page page)
        {
            // Captures two parts of a script fragment shaped like src='"+X+"Y': group 1 is the key
            // naming the image server and group 2 is the path on that server.
            Regex patternImageUrl = new Regex("src=\\'\\\"\\+(.+?)\\+\\\"(.+?)\\'", RegexOptions.IgnoreCase);
            var match = patternImageUrl.Match(page.Content);
            String imageUrl = match.Groups[2].Value;
            imageUrl = imageUrl.EndsWith("'") ? imageUrl.Substring(0, imageUrl.Length - 1) : imageUrl;

            // The server text for the key and the path are joined with no separator between them.
            String finalUrl = GetServer(page, match.Groups[1].Value) + match.Groups[2].Value;
            (page as ImagePage).Image.Url = new Uri(finalUrl);
            return (page as ImagePage).Image;
        }

        /// <summary>
        /// Maps server keys to server URLs. It is shared by every instance for the life of the
        /// process and guarded by the lock in GetServer.
        /// </summary>
        private static NameValueCollection _servers = new NameValueCollection();

        public static String GetServer(Page page, String serverKey)
        {
            // Image pages of one episode are read on several threads at once.
            lock (_servers)
            {
                // A key that is already cached is answered without any download.
                if (ArrayHelper.Contains(_servers.AllKeys, serverKey))
                {
                    return _servers[serverKey];
                }

                // On a miss, every script under /js2/ is downloaded with the page's encoding, and
                // each {key='value';} assignment found is stored. One miss therefore fills the
                // cache for every key those scripts define. The downloads run while the lock is
                // held, so other threads wait.
                IEnumerable<HtmlNode> nodeList = page.HtmlDocument.DocumentNode.QuerySelectorAll("script[src^='/js2/']");
                foreach (HtmlNode node in nodeList)
                {
                    String url = UriHelper.Combine(page.Url.AbsoluteUri, node.Attributes["src"].Value);
                    String jscode;
                    using (WebClient wc = new WebClient() { Encoding = page.Encoding })
                        jscode = wc.DownloadString(url);

                    Regex patternServer = new Regex("{(.+)='(.+)';}");
                    MatchCollection matches = patternServer.Matches(jscode);
                    foreach (Match match in matches)
                    {
                        _servers[match.Groups[1].Value] = match.Groups[2].Value;
                    }
                }

                if (ArrayHelper.Contains(_servers.AllKeys, serverKey))
                {
                    return _servers[serverKey];
                }

                // A key that the scripts do not define falls back to a fixed server.
                return "http://ascrsbdtdb.kukudm.net:82/";
            }
        }
    }
}
