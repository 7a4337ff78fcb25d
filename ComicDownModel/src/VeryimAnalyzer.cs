/*
 * Scrapes a second comic site into the same model through the same analyzer interface: letter
 * pages, comics, episodes, comic details, image pages and image file URLs. Unlike the other site's
 * analyzer, it passes the page's own encoding and a referrer URL on to new pages. It reads the
 * image page count from an inline script, and it builds each image file URL from variables in the
 * image page's script instead of from downloaded server lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using Fizzler.Systems.HtmlAgilityPack;
using System.Text.RegularExpressions;
using Utilities;
using ComicDown;

namespace ComicDown.Model
{
    public class VeryimAnalyzer : IAnalyzer
    {
        public List<PageAlphaBet> GetAlphaBetPages(Page page)
        {
            List<PageAlphaBet> list = new List<PageAlphaBet>();
            String url;
            Uri uri;
            IEnumerable<HtmlNode> nodeList = page.HtmlDocument.DocumentNode.QuerySelectorAll("div.letter > a");
            foreach (HtmlNode node in nodeList)
            {
                if (String.IsNullOrEmpty(node.InnerText))
                {
                    continue;
                }
                // Letter pages are the links whose text starts with an uppercase ASCII letter,
                // plus the link whose text names the digits group; repeated URLs are dropped.
                if ((node.InnerText[0] >= 'A' && node.InnerText[0] <= 'Z') || node.InnerText.Contains("数字"))
                {
                    url = node.Attributes["href"].Value;
                    url = UriHelper.Clear(url);
                    url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                    uri = new Uri(url);
                    if (list.Find(o => o.Url.Equals(uri)) == null)
                    {
                        // Each new page records the listing page as its referrer. The calling page
                        // must be a PageAlphaBetList for BasePath to be copied.
                        list.Add(new PageAlphaBet()
                        {
                            BasePath = (page as PageAlphaBetList).BasePath,
                            Encoding = page.Encoding,
                            Url = uri,
                            ReferUrl = page.Url,
                            Site = page.Site
                        });
                    }


                }
            }
            return list;
        }

        public PageAlphaBet GetAlphaBetNextPage(Page page)
        {
            // The next page is the link right after the pager's current-page marker. If there is
            // no such link, or it is the last-page link, paging ends with null.
            HtmlNode node = page.HtmlDocument.DocumentNode.QuerySelector("div.pages > span.current + a");
            if (node == null || node.InnerText.Contains("末页"))
            {
                return null;
            }
            String url = node.Attributes["href"].Value;
            url = UriHelper.Clear(url);
            url = UriHelper.Combine(page.Url.AbsoluteUri, url);
            Uri uri = new Uri(url);

            return new PageAlphaBet()
            {
                BasePath = (page as PageAlphaBet).BasePath,
                Encoding = page.Encoding,
                Url = new Uri(url),
                ReferUrl = page.Url,
                Site = page.Site
            };
        }

        public List<Comic> GetComics(Page page)
        {
            IEnumerable<HtmlNode> list = page.HtmlDocument.DocumentNode.QuerySelectorAll("div.item dl dt a.comicname");
            List<Comic> comics = new List<Comic>();

            foreach (HtmlNode node in list)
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
                // A comic whose URL EqualPages treats as the same page as one already collected is
                // skipped.
                if (comics.Any(o => UriHelper.EqualPages(uri, o.PageUrl)))
                {
                    continue;
                }

                name = name.Trim();
                name = FileHelper.ClearFileName(name);

                // Names the site already holds are not returned again.
                if (page.Site.Comics.Find(o => o.Name.Name.Equals(name)) == null)
                {
                    Comic comic = new Comic(name, uri, page.Site);
                    comics.Add(comic);
                }
            }
            return comics;
        }

        public List<Episode> GetEpisodes(Page page)
        {
            IEnumerable<HtmlNode> nodeList = page.HtmlDocument.DocumentNode.QuerySelectorAll("#volumes ul li");
            List<Episode> list = new List<Episode>();
            int max = -1;

            foreach (HtmlNode node in nodeList)
            {
                HtmlNode aNode = node.QuerySelector("a");
                if (aNode == null)
                {
                    continue;
                }
                String url = aNode.Attributes["href"].Value;
                // The name comes from the whole list item's text, while the index is the number
                // StringHelper.GetNumber reads from the link text.
                String name = node.InnerText;

                url = UriHelper.Combine(page.Url.AbsoluteUri, url);
                Uri uri = new Uri(url);

                name = name.Trim();
                name = FileHelper.ClearFileName(name);

                int index = StringHelper.GetNumber(aNode.InnerText);
                Episode episode = new Episode((page as ComicPage).Comic, uri, name, index);
                // Episodes on a page already seen are dropped, and a repeated name gets _1, _2 and
                // so on until the name is free.
                Episode sameUrl = list.Find(o => UriHelper.EqualPages(episode.PageUrl, o.PageUrl));
                if (sameUrl == null)
                {

                    Episode sameName = list.Find(o => o.Name.Equals(episode.Name));
                    //处理重名问题
                    String oname = episode.Name;
                    int i = 1;
                    while (sameName != null)
                    {
                        episode.Name = String.Format("{0}_{1}", oname, i);
                        i++;
                        sameName = list.Find(o => o.Name.Equals(episode.Name));
                    }
                    list.Add(episode);

                    // NewestEpisode becomes the first episode with the highest index read from the
                    // link text.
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

            // Each field is read only when its selector matches, so a missing block leaves that
            // field as it was.
            HtmlNode authorNode = page.HtmlDocument.DocumentNode.QuerySelector("div#main > div#comic > div.cover > dl > dd:first-child a");
            if (authorNode != null)
            {
                cPage.Comic.Author = authorNode.InnerText;
            }


            authorNode = page.HtmlDocument.DocumentNode.QuerySelector("div#main > div#comic > div.cover > dl > dd:nth-child(5)");
            if (authorNode != null)
            {
                // The fifth dd begins with a five-character label that Substring(5) removes;
                // shorter text throws.
                cPage.Comic.FinishStatus = authorNode.InnerText.Substring(5);
            }


            authorNode = page.HtmlDocument.DocumentNode.QuerySelector("div#main > div#comic > div.cover > dl > dd > div.summary");
            if (authorNode != null)
            {
                String introduction = authorNode.InnerText.Replace("<br>", "\r\n").Replace("&nbsp;", " ");
                cPage.Comic.Introduction = introduction;
            }


            authorNode = page.HtmlDocument.DocumentNode.QuerySelector("div#main > div#comic > div.cover img");
            if (cPage.Comic.CoverImageUri == null && authorNode != null)
            {
                String url = authorNode.Attributes["src"].Value;
                // The src is not combined with the page URL, so it must already be absolute for
                // the Uri constructor. An existing cover is kept.
                cPage.Comic.CoverImageUri = new Uri(url);
            }

            return cPage.Comic;
        }



        public List<Image> GetImages(Page page)
        {
            EpisodePage ePage = page as EpisodePage;

            List<Image> list = new List<Image>();
            IEnumerable<HtmlNode> nodeList = page.HtmlDocument.DocumentNode.QuerySelectorAll("script");
            // The first script that declares pageCount (one to three digits) sets the count;
            // without one, a single image page is assumed.
            Regex regex = new Regex("var pageCount = ([0-9]{1,3})", RegexOptions.IgnoreCase);
            int pageCount = 1;
            foreach (HtmlNode node in nodeList)
            {
                Match match = regex.Match(node.InnerText);
                if (match.Success)
                {
                    pageCount = Convert.ToInt32(match.Groups[1].Value);
                    break;
                }
            }

            String uriBase = page.Url.AbsoluteUri;
            // Example: for .../vol?p=4 the base becomes .../vol?p= and the pages run from ?p=1 to
            // ?p=N. A URL without ?p= has it appended.
            int number = uriBase.LastIndexOf("?p=");
            if (number != -1)
            {
                uriBase = uriBase.Substring(0, number + 3);
            }
            else
            {
                uriBase += "?p=";
            }

            for (int index = 1; index <= pageCount; index++)
            {
                Image image = new Image(ePage.Episode, index, new Uri(uriBase + index.ToString()));
                list.Add(image);
            }

            return list;
        }

        public Image GetImage(Page page)
        {
            ImagePage iPage = page as ImagePage;
            iPage.Image.Url = AnalyImageUri(page);
            return iPage.Image;
        }



        private Uri AnalyImageUri(Page page)
        {
            IEnumerable<HtmlNode> nodeList = page.HtmlDocument.DocumentNode.QuerySelectorAll("script");
            // Each pattern captures one quoted script variable, and the locals below hold the
            // values used when that variable is missing.
            var patternCurrentImg = new Regex("\\?p=([0-9]{1,3})", RegexOptions.IgnoreCase);
            var patternl = new Regex("var l='(.*?)'", RegexOptions.IgnoreCase);
            var patterncd = new Regex("var cd='(.*?)'", RegexOptions.IgnoreCase);
            var patternex = new Regex("var ex='(.*?)'", RegexOptions.IgnoreCase);
            var patternimgser = new Regex("imgser='(.*?)'", RegexOptions.IgnoreCase);
            var patternVolumeDir = new Regex("var volumeDir = \"(.*?)\"", RegexOptions.IgnoreCase);


            int currentImg = 1;
            String currentImgS = "1";
            String l = "";
            String cd = "";
            String ex = ".jpg";
            // The default server, used when the script sets no imgser.
            String imgser = "http://img2.veryim.com";
            String volumeDir = "";

            //get currentImg
            var match = patternCurrentImg.Match(page.Url.AbsoluteUri);
            if (match.Success)
            {
                currentImg = Convert.ToInt32(match.Groups[1].Value);

                // Pads the page number to three digits, so 7 becomes 007 and 42 becomes 042. The
                // pattern allows at most three digits, which keeps the index into zeros between 0
                // and 2.
                String[] zeros = new String[] { "", "0", "00" };
                currentImgS = currentImg.ToString();
                currentImgS = zeros[3 - currentImgS.Length] + currentImgS;
            }

            foreach (HtmlNode node in nodeList)
            {
                // Only the first script that declares l is read, and cd, ex, imgser and volumeDir
                // are taken from that same script. The loop stops there whether or not volumeDir
                // is found.
                match = patternl.Match(node.InnerText);
                if (match.Success)
                {
                    l = match.Groups[1].Value;

                    match = patterncd.Match(node.InnerText);
                    if (match.Success)
                    {
                        cd = match.Groups[1].Value;
                    }

                    match = patternex.Match(node.InnerText);
                    if (match.Success)
                    {
                        ex = match.Groups[1].Value;
                    }

                    match = patternimgser.Match(node.InnerText);
                    if (match.Success)
                    {
                        imgser = match.Groups[1].Value;
                    }

                    match = patternVolumeDir.Match(node.InnerText);
                    if (match.Success)
                    {
                        volumeDir = match.Groups[1].Value;
                        break;
                    }

                    break;
                }
            }

            StringBuilder sb = new StringBuilder();
            // Example: for page ?p=7 with the default extension, the result is
            // imgser/l/cd/volumeDir/007.jpg.
            sb.Append(imgser).Append("/").Append(l).Append("/").Append(cd).Append("/").Append(volumeDir).Append("/").Append(currentImgS).Append(ex);
            return new Uri(sb.ToString());
        }
    }
}
