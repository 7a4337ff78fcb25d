/*
 * Parses pages of a second comic site into the same model objects as BenGouAnalyzer, using that
 * site's own markup. The alphabet, paging, comic and episode methods read links from the parsed
 * document and resolve them against the page URL, while FillComic splits a labelled info block
 * into status and author. Images take two steps: GetImages builds one page URL per image from a
 * count in an inline script, and GetImage later asks the site's handler for one image's address
 * and evaluates the returned script to read it. Each method casts the page to the subtype it
 * expects.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Utilities;
using HtmlAgilityPack;
using System.Net;
using Jint;
using Jint.Native;
using Fizzler.Systems.HtmlAgilityPack;

namespace ComicDown.Model
{
    public class Dm5Analyzer : IAnalyzer
    {
        public List<PageAlphaBet> GetAlphaBetPages(Page page)
        {
            var pages = new List<PageAlphaBet>();

            // Each link in the category list that has text becomes an alphabet page, once per URL;
            // no referring URL is recorded here.
            var links = page.HtmlDocument.DocumentNode.QuerySelectorAll("div#clist a");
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
                            Site = page.Site
                        });
                }
            }

            return pages;
        }

        public PageAlphaBet GetAlphaBetNextPage(Page page)
        {
            var links = page.HtmlDocument.DocumentNode.QuerySelectorAll("div#search_fy a");
            foreach (var link in links)
            {
                var innerText = link.InnerText.Trim();
                // The next page is the link labelled '下一页'; when UriHelper.EqualPages finds it is
                // the current page, the listing has ended and null is returned.
                if (innerText.Equals("下一页"))
                {
                    var url = link.Attributes["href"].Value;
                    url = UriHelper.Clear(url);
                    url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                    var uri = new Uri(url);
                    if (!UriHelper.EqualPages(page.Url, uri))
                        return new PageAlphaBet()
                        {
                            BasePath = (page as PageAlphaBet).BasePath,
                            Encoding = page.Encoding,
                            Url = uri,
                            Site = page.Site
                        };
                }
            }

            return null;
        }

        public List<Comic> GetComics(Page page)
        {
            var links = page.HtmlDocument.DocumentNode.QuerySelectorAll("div.innr3 a[href^='/manhua']");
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
                    // Links whose URLs are prefixes of one another count as the same comic, and
                    // only the first is kept; names are not checked against comics the site
                    // already holds.
                    if (comics.Find(o => o.PageUrl.ToString().StartsWith(uri.ToString()) || uri.ToString().StartsWith(o.PageUrl.ToString())) == null)
                    {
                        name = name.Trim();
                        name = FileHelper.ClearFileName(name);

                        var comic = new Comic(name, uri, page.Site);
                        comics.Add(comic);
                    }
                }
            }

            return comics;
        }

        public List<Episode> GetEpisodes(Page page)
        {
            var links = page.HtmlDocument.DocumentNode.QuerySelectorAll("ul.nr6 li a");
            var episodes = new List<Episode>();
            int maxIndex = -1;
            foreach (var link in links)
            {
                var url = link.Attributes["href"].Value;
                // Script links are skipped, and the episode name comes from the title attribute
                // with the comic name removed.
                if (url.Contains("javascript"))
                    continue;
                var title = link.Attributes["title"].Value;

                url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                var uri = new Uri(url);
                var name = title.Replace((page as ComicPage).Comic.Name, "").Trim();
                name = FileHelper.ClearFileName(name);

                var episode = new Episode((page as ComicPage).Comic, uri, name);
                // Same-page links are dropped, and repeated names get '_1', '_2' suffixes in the
                // order they appear.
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

                    // A strictly larger Index wins, so the first of several equal-index episodes
                    // stays newest.
                    if (episode.Index > maxIndex)
                    {
                        maxIndex = episode.Index;
                        (page as ComicPage).Comic.NewestEpisode = episode;
                    }
                }
            }

            return episodes;
        }

        public Comic FillComic(Page page)
        {
            var cp = page as ComicPage;

            var node = page.HtmlDocument.DocumentNode.QuerySelector("div.innr92");
            if (node != null)
            {
                var st = node.InnerText;
                int nNeed = 1;
                if (st.Contains("别名"))
                    nNeed = 1;
                else
                    nNeed = 1;

                // Each field label is replaced by '|', and the text is split on it with empty
                // parts removed; part 0 becomes the finish status and part nNeed, which is 1, the
                // author.
                st = st.Replace("\t", "")
                    .Replace("漫画状态：", "|")
                    .Replace("漫画作者：", "|")
                    .Replace("漫画类型：", "|")
                    .Replace("漫画地区：", "|")
                    .Replace("讨论专区：", "|")
                    .Replace("漫画人气：", "|")
                    .Replace("最新章节：", "|");
                var sts = st.Split(
                    new string[] { "|" },
                    StringSplitOptions.RemoveEmptyEntries);
                cp.Comic.Author = sts[nNeed].Trim();
                cp.Comic.FinishStatus = sts[0].Trim();
            }

            node = page.HtmlDocument.DocumentNode.QuerySelector("div.mhjj");
            if (node != null)
            {
                // The comic's name and the '漫画简介' heading are removed from the introduction before
                // line-break and entity replacement.
                string intro = node.InnerText.Replace(cp.Comic.Name, "").Replace("漫画简介", "")
                    .Replace("<br>", "\r\n")
                    .Replace("&nbsp;", " ")
                    .Trim();
                cp.Comic.Introduction = intro;
            }

            node = page.HtmlDocument.DocumentNode.QuerySelector("div.innr91 img");
            // An existing cover is kept; otherwise the image source is used as given.
            if (cp.Comic.CoverImageUri == null && node != null)
            {
                string url = node.Attributes["src"].Value;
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
                if (script.Contains("DM5_IMAGE_COUNT"))
                {
                    // The offsets 8 and 16 are the lengths of 'DM5_CID=' and 'DM5_IMAGE_COUNT=';
                    // each value runs up to the next semicolon.
                    int s = script.IndexOf("DM5_CID=") + 8;
                    int l = script.IndexOf(';', s) - s;
                    string cid = script.Substring(s, l).Trim();

                    s = script.IndexOf("DM5_IMAGE_COUNT=") + 16;
                    l = script.IndexOf(';', s) - s;
                    string countText = script.Substring(s, l).Trim();
                    // int.Parse throws when the count text is not a number; a count of zero adds
                    // no images.
                    int count = int.Parse(countText);
                    for (int i = 0; i < count; i++)
                    {
                        // Image 1 uses the episode page itself, and later images use
                        // '/{path}-p{n}', so episode path '/m123/' gives '/m123-p2' for image 2.
                        string path = page.Url.AbsolutePath;
                        if (i != 0)
                        {
                            path = path.Trim().Trim("/".ToCharArray());
                            path = string.Format("/{0}-p{1}", path, i + 1);
                        }

                        string url = UriHelper.Combine(page.Url.AbsoluteUri, path);
                        var uri = new Uri(url);
                        var image = new Image((page as EpisodePage).Episode, i + 1, uri);
                        images.Add(image);
                    }

                    // Only the first script that holds the count is read.
                    break;
                }
            }

            return images;
        }

        public Image GetImage(Page page)
        {
            // The handler path is resolved against the page URL, so it sits beside the image page.
            string path = UriHelper.Combine(page.Url.AbsoluteUri, "showimagefun.ashx");

            // The chapter id is the text after the last '/m', cut at the last '-': for
            // '/m12345-p3/', s is 2, the trimmed text is '12345-p3', l is 7 - 2 = 5 and cid is
            // '12345'; when l is not positive, the whole trimmed text is kept.
            int s = page.Url.AbsolutePath.LastIndexOf("/m") + 2;
            string cid = page.Url.AbsolutePath.Substring(s).Trim('/');
            int l = page.Url.AbsolutePath.LastIndexOf('-') - s;
            if (l > 0)
                cid = cid.Substring(0, l);

            // Without a dm5_key input that has a value attribute, the key parameter is sent empty.
            string key = "";
            var ikey = page.HtmlDocument.DocumentNode.QuerySelector("input#dm5_key");
            if (ikey != null && ikey.Attributes.Contains("value"))
                key = ikey.Attributes["value"].Value;

            // The query carries the current time in RFC 1123 form, the chapter id, the image's
            // 1-based index and the key.
            string ps = string.Format("d={0:R}&cid={1}&page={2}&language=1&key={3}", DateTime.Now, cid, (page as ImagePage).Image.Index, key);

            byte[] resData;
            using (WebClient wc = new WebClient())
            {
                // The headers mark the call as a script request and name the image page as its
                // Referer.
                wc.Headers["User-Agent"] = "Mozilla/5.0 (Windows; U; Windows NT 6.1; zh-CN; rv:1.9.2.16) Gecko/20110319 Firefox/3.6.16";
                wc.Headers["X-Requested-With"] = "XMLHttpRequest";
                wc.Headers["Referer"] = page.Url.AbsoluteUri;
                wc.Headers["Accept-Charset"] = "ISO-8859-1,utf-8;q=0.7,*;q=0.7";

                path = path + "?" + ps;
                resData = wc.DownloadData(path);
            }
            // The reply is read as UTF-8 JavaScript; running it in Jint with 'return d;' appended
            // yields its variable d, a comma-separated list whose first entry is the image URL.
            var res = Encoding.UTF8.GetString(resData);

            JintEngine je = new JintEngine();
            var url = je.Run(res + "return d;").ToString();
            var paras = url.Split(',');
            url = paras[0].Trim();
            (page as ImagePage).Image.Url = new Uri(url);
            return (page as ImagePage).Image;
        }
    }
}
