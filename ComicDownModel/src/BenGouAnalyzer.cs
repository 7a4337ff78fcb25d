/*
 * Turns downloaded pages of one comic site into model objects: letter-index links into alphabet
 * pages, paging links into the next alphabet page, listing links into comics, chapter links into
 * episodes, script data into image URLs, and an image page into its final picture URL. Each method
 * reads the parsed document of the page it is given and casts that page to the subtype it expects,
 * so it must be called with the matching page kind. Relative links are resolved against the page's
 * own URL. The results carry the page's site and encoding forward for the next crawl step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Utilities;
using HtmlAgilityPack;
using Fizzler.Systems.HtmlAgilityPack;

namespace ComicDown.Model
{
    /// <summary>
    /// 负责分析本狗网页面的解析器
    /// </summary>
    public class BenGouAnalyzer : IAnalyzer
    {
        public List<PageAlphaBet> GetAlphaBetPages(Page page)
        {
            var pages = new List<PageAlphaBet>();

            // Only letter links pointing under the folder path are taken; links with empty text
            // are skipped, and a URL already collected is added once.
            var links = page.HtmlDocument.DocumentNode.QuerySelectorAll("div.letters a[href^='http://www.bengou.com/folder/']");
            foreach (var link in links)
            {
                if (!String.IsNullOrEmpty(link.InnerText))
                {
                    var url = link.Attributes["href"].Value;
                    url = UriHelper.Clear(url);
                    url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                    var uri = new Uri(url);

                    if (pages.Find(o => o.Url.Equals(uri)) == null)
                        pages.Add(new PageAlphaBet()
                        {
                            BasePath = (page as PageAlphaBetList).BasePath,
                            Encoding = page.Encoding,
                            Url = uri,
                            ReferUrl = page.Url,
                            Site = page.Site
                        });
                }
            }

            return pages;
        }

        public PageAlphaBet GetAlphaBetNextPage(Page page)
        {
            // The paging link whose trimmed text is '>' is the next page; when it resolves to the
            // current URL the listing is on its last page and null is returned, as it is when no
            // such link exists.
            var links = page.HtmlDocument.DocumentNode.QuerySelectorAll("div.paging span.allpaging a");
            foreach (var link in links)
            {
                var innerText = link.InnerText.Trim();
                if (innerText.Equals(">"))
                {
                    var url = link.Attributes["href"].Value;
                    url = UriHelper.Clear(url);
                    url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                    var uri = new Uri(url);
                    if (!page.Url.Equals(uri))
                        return new PageAlphaBet()
                        {
                            BasePath = (page as PageAlphaBet).BasePath,
                            Encoding = page.Encoding,
                            Url = new Uri(url),
                            ReferUrl = page.Url,
                            Site = page.Site
                        };
                }
            }

            return null;
        }

        public List<Comic> GetComics(Page page)
        {
            var links = page.HtmlDocument.DocumentNode.QuerySelectorAll("div.reminderphototxt span.allfloatleft a");
            var comics = new List<Comic>();
            foreach (var link in links)
            {
                var url = link.Attributes["href"].Value;
                var name = link.InnerText;
                if (!String.IsNullOrEmpty(name.Trim()))
                {
                    url = UriHelper.Clear(url);
                    url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                    var uri = new Uri(url);
                    // Two comic links count as one when either URL is a prefix of the other, so a
                    // link into a sub-path of an accepted comic is dropped.
                    if (comics.Find(o => o.PageUrl.ToString().StartsWith(uri.ToString()) || uri.ToString().StartsWith(o.PageUrl.ToString())) == null)
                    {
                        name = name.Replace("漫画", "").Trim();
                        name = FileHelper.ClearFileName(name);
                        // Comics the site already holds under the same cleaned name are not
                        // returned again, so only new titles reach the caller.
                        if (page.Site.Comics.Find(o => o.Name.Name.Equals(name)) == null)
                        {
                            var comic = new Comic(name, uri, page.Site);
                            comics.Add(comic);
                        }
                    }
                }
            }

            return comics;
        }

        public List<Episode> GetEpisodes(Page page)
        {
            var links = page.HtmlDocument.DocumentNode.QuerySelectorAll("div#mhlist a");
            var episodes = new List<Episode>();
            int maxIndex = -1;
            foreach (var link in links)
            {
                var url = link.Attributes["href"].Value;
                var name = link.InnerText;

                url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                var uri = new Uri(url);
                // The comic's own name is cut from the link text, leaving only the chapter part as
                // the episode name.
                name = name.Replace((page as ComicPage).Comic.Name, "").Trim();
                name = FileHelper.ClearFileName(name);
                name = ClearParenthesesOnName(name);

                var episode = new Episode((page as ComicPage).Comic, uri, name);
                // A link to a page already collected, as compared by UriHelper.EqualPages, is
                // skipped; a repeated name on a new page gets a numeric suffix, so a second '第1话'
                // becomes '第1话_1' and a third '第1话_2'.
                var exist = episodes.Find(o => UriHelper.EqualPages(episode.PageUrl, o.PageUrl));
                if (exist == null)
                {
                    exist = episodes.Find(o => o.Name.Equals(episode.Name));
                    //序列化下载时，名字若不同，ID就不同，故与动漫屋区别
                    string tmp = episode.Name;
                    int i = 1;
                    while (exist != null)
                    {
                        episode.Name = string.Format("{0}_{1}", tmp, i++);
                        exist = episodes.Find(o => o.Name.Equals(episode.Name));
                    }
                    episodes.Add(episode);

                    // The episode with the largest Index becomes the comic's newest; the
                    // comparison is strict, so among equal indexes the first in page order is
                    // kept.
                    if (episode.Index > maxIndex)
                    {
                        maxIndex = episode.Index;
                        (page as ComicPage).Comic.NewestEpisode = episode;
                    }
                }
            }

            return episodes;
        }

        /// <summary>
        /// Only names that begin with an ASCII or full-width opening parenthesis change: the first
        /// two parenthesis characters met, of either width or direction, are dropped and later ones
        /// kept, so '(上)第1话(完)' becomes '上第1话(完)'.
        /// </summary>
        private string ClearParenthesesOnName(string name)
        {
            if (!(name.StartsWith("(") || name.StartsWith("（")))
                return name;
            var sb = new StringBuilder();
            int count = 0;
            foreach (var c in name)
            {
                if (count != 2)
                    if (c.Equals('(') || c.Equals('（')
                        || c.Equals(')') || c.Equals('）'))
                    {
                        ++count;
                        continue;
                    }

                sb.Append(c);
            }

            return sb.ToString();
        }

        public Comic FillComic(Page page)
        {
            var cp = page as ComicPage;

            var node = page.HtmlDocument.DocumentNode.QuerySelector("div.sectioninfo");
            if (node != null)
            {
                // Author and finish status are read from the second and third paragraphs of the
                // info block.
                cp.Comic.Author = node.QuerySelector("p:nth-child(2) span a").InnerText;
                cp.Comic.FinishStatus = node.QuerySelector("p:nth-child(3) span a").InnerText;
            }

            node = page.HtmlDocument.DocumentNode.QuerySelector("div.sectionabout > p");
            if (node != null)
            {
                // Line-break tags and non-breaking-space entities become newlines and plain
                // spaces.
                string intro = node.InnerText.Trim().Replace("<br>", "\r\n")
                    .Replace("&nbsp;", " ");
                cp.Comic.Introduction = intro;
            }

            node = page.HtmlDocument.DocumentNode.QuerySelector("div.recommendedpic img");
            // A cover that is already set is kept; the image source is used as an absolute URL
            // without being combined with the page URL.
            if (cp.Comic.CoverImageUri == null && node != null)
            {
                var url = node.Attributes["src"].Value;
                cp.Comic.CoverImageUri = new Uri(url);
            }

            return cp.Comic;
        }

        public List<Image> GetImages(Page page)
        {
            var scriptNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll("script");
            var images = new List<Image>();
            foreach (var scriptNode in scriptNodes)
            {
                var script = scriptNode.InnerText;
                if (script.Contains("pictree"))
                {
                    // The image list is the bracketed part of the first script that mentions
                    // 'pictree'; the slice starts after '[' and ends one character before ']'.
                    int s = script.IndexOf('[') + 1;
                    int l = script.IndexOf(']') - s - 1;
                    script = script.Substring(s, l);

                    // Entries are split on commas, unquoted and resolved against the page URL;
                    // their 1-based positions become the image indexes.
                    var texts = script.Split(",".ToCharArray());
                    for (int i = 0; i < texts.Length; i++)
                    {
                        string url = texts[i];
                        url = StringHelper.TakeOffQuote(url.Trim());
                        url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                        var uri = new Uri(url);

                        var image = new Image((page as EpisodePage).Episode, i + 1, uri);
                        images.Add(image);
                    }

                    // Only the first matching script is read; a page with none yields an empty
                    // list.
                    break;
                }
            }

            return images;
        }

        public Image GetImage(Page page)
        {
            // The resolved source of the 'disp' image is written into the page's Image; when the
            // element is absent the Image is returned unchanged.
            var img = page.HtmlDocument.DocumentNode.QuerySelector("img#disp");
            if (img != null)
            {
                var url = img.Attributes["src"].Value;
                url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                (page as ImagePage).Image.Url = new Uri(url);
            }

            return (page as ImagePage).Image;
        }


    }
}
