/*
 * Reads the same stages as the other IAnalyzer implementation but gets image URLs in two steps.
 * GetImages lists one image page per entry of the episode's page selector. GetImage later reads
 * each such page and decodes the real image URL from an inline script with a JavaScript engine.
 * Listing starts from one fixed address and follows the pager link after the current page number.
 * Pages are cast to the type each stage uses, links are resolved against page.Url, and comic and
 * episode data are written on the page's Comic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using HtmlAgilityPack;
using Utilities;
using System.Drawing;
using ComicDown.Model;
using Fizzler.Systems.HtmlAgilityPack;
using Jint;
using Model;

namespace ComicDown.Model
{
    public class U17Analyzer : IAnalyzer
    {
        #region IAnalyzer 成员

        /// <summary>
        /// Ignores the given page's links and always returns a single entry for one fixed listing
        /// address, using the site's encoding; paging then continues through GetAlphaBetNextPage.
        /// </summary>
        public List<PageAlphaBet> GetAlphaBetPages(Page page)
        {
            List<PageAlphaBet> tmp = new List<PageAlphaBet>();
            tmp.Add(new PageAlphaBet()
            {
                BasePath = (page as PageAlphaBetList).BasePath,
                Encoding = page.Site.Encoding,
                Url = new Uri("http://www.u17.com/comic_list/le!_th99_gr99_ca99_ss99_ob0_m0_p1.html"),
                Site = page.Site
            }
                          );
            return tmp;
        }

        public PageAlphaBet GetAlphaBetNextPage(Page page)
        {
            // 扫描开始

            HtmlNode nextPageNode = page.HtmlDocument.DocumentNode.QuerySelector(@"div.www_page > span.current + a");
            // The next page is the link right after the highlighted current number; when there is
            // no such link, null ends paging.
            if (nextPageNode == null)
                return null;

            string nextPageUrl = nextPageNode.Attributes["href"].Value;

            nextPageUrl = UriHelper.Clear(nextPageUrl);

            nextPageUrl = UriHelper.Combine(page.Url.AbsoluteUri, nextPageUrl);

            Uri pageUri = new Uri(nextPageUrl);

            // 填充数据
            return new PageAlphaBet()
            {
                BasePath = (page as PageAlphaBet).BasePath,
                Encoding = page.Site.Encoding,
                Url = new Uri(nextPageUrl),
                Site = page.Site
            };
        }

        /// <summary>
        /// Collects comic links from the list block. It skips blank entries, second links to a page
        /// already collected, and names the Site already holds.
        /// </summary>
        public List<Comic> GetComics(Page page)
        {
            // 扫描开始


            // 扫描分割后的每一份段落 - section节点
            var sectionNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll(@"div.show_list div.comic_img a.img_name");

            List<Comic> tmpComics = new List<Comic>();

            foreach (var sectionNode in sectionNodes)
            {
                // 扫描漫画名称
                string comicUrl = sectionNode.Attributes["href"].Value;


                string comicText = sectionNode.InnerText;

                // 在漫画列表页中去掉伪装成漫画的“看全部”那一项
                if (comicText.Trim().Length == 0)
                {
                    continue;
                }

                // 扫描漫画URI
                comicUrl = UriHelper.Clear(comicUrl);

                comicUrl = UriHelper.Combine(page.Url.AbsoluteUri, comicUrl);

                Uri comicUri = new Uri(comicUrl);

                if (tmpComics.Any(o => UriHelper.EqualPages(comicUri, o.PageUrl)))
                {
                    continue;
                }

                // 扫描漫画名称
                string comicName = comicText.Trim();

                // This cleaned name is what gets compared with the Site's existing comics.
                comicName = FileHelper.ClearFileName(comicName);

                // 如果漫画已经存在于漫画列表中，则跳过
                if (page.Site.Comics.Find(o => o.Name.Name.Equals(comicName)) != null)
                {
                    continue;
                }

                // 分析完成，生成漫画对象
                Comic tmpComic = new Comic(comicName, comicUri, page.Site);

                tmpComics.Add(tmpComic);
            }

            return tmpComics;
        }

        /// <summary>
        /// Each chapter list item gives at most one episode: URL from the item's link, name from
        /// the whole item's text, and index from the link's text. Repeated URLs are dropped,
        /// repeated names are numbered, and the highest index becomes the comic's NewestEpisode.
        /// </summary>
        public List<Episode> GetEpisodes(Page page)
        {

            // 扫描开始


            // 扫描分割后的每一份段落 - sectionNode
            var sectionNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll(@"div.comic_chapter_middle li");

            List<Episode> tmpEpisodes = new List<Episode>();

            int latestIndex = -1;

            // 扫描分割后的每一份段落 - sectionNode
            foreach (var sectionNode in sectionNodes)
            {
                // 扫描当前章节节点 - episodeNode
                HtmlNode episodeNode = sectionNode.QuerySelector("a");

                // 有些章节为空
                if (episodeNode != null)
                {
                    // 当前章节节点属于包含章节链接的a节点，查找其href
                    string episodeHref = episodeNode.Attributes["href"].Value;

                    // 当前章节节点的文本，其中包含章节名、数字等信息
                    string episodeTitle = sectionNode.InnerText;

                    // 扫描章节PageUrl
                    episodeHref = UriHelper.Combine(page.Url.AbsoluteUri, episodeHref);

                    Uri episodePageUrl = new Uri(episodeHref);

                    // 扫描章节名称
                    // NewTitle 卷<b>1</b>｜<b class="comic_encode">15</b>Pinyin 第15话-杠上开花Pinyin 
                    // OldTile  卷1｜15-双木成林
                    string episodeName = episodeTitle.Trim();

                    episodeName = FileHelper.ClearFileName(episodeName);

                    // The index is whatever StringHelper.GetNumber returns for the link text only,
                    // while the name uses the whole item text.
                    int episodeIndex = StringHelper.GetNumber(episodeNode.InnerText);

                    Episode episode = new Episode((page as ComicPage).Comic, episodePageUrl, episodeName, episodeIndex);

                    // 保证同一个网页上可能出现的相同章节、重名章节问题
                    if (tmpEpisodes.Find(o => UriHelper.EqualPages(episode.PageUrl, o.PageUrl)) == null)
                    {
                        // Uses the same suffix scheme as the other analyzer: a second 'X' becomes
                        // 'X_1' and a third becomes 'X_2'.
                        if (tmpEpisodes.Find(o => o.Name.Equals(episode.Name)) != null)
                        {
                            string episodeNamePrefix = episode.Name;
                            int episodeSuffix = 1;
                            while (tmpEpisodes.Find(o => o.Name.Equals(episode.Name)) != null)
                            {
                                episode.Name = string.Format("{0}_{1}", episodeNamePrefix, episodeSuffix);
                                ++episodeSuffix;
                            }
                        }

                        tmpEpisodes.Add(episode);
                        // Starting from -1, only a strictly greater index replaces NewestEpisode,
                        // so among equal indexes the earlier item stays.
                        if (episode.Index > latestIndex)
                        {
                            latestIndex = episode.Index;
                            (page as ComicPage).Comic.NewestEpisode = episode;
                        }
                    }
                }
            }

            return tmpEpisodes;
        }

        /// <summary>
        /// Fills author, status, introduction and cover from fixed positions in the comic page;
        /// each field is written only when its node is found.
        /// </summary>
        public Comic FillComic(Page page)
        {
            // 扫描开始

            ComicPage comicPage = page as ComicPage;

            // 扫描作者
            HtmlNode authorNode = page.HtmlDocument.DocumentNode.QuerySelector(@"dd.comic_info div:first-child span:nth-child(2) a");
            if (authorNode != null)
            {
                comicPage.Comic.Author = authorNode.InnerText;
            }

            // 扫描状态
            HtmlNode finishStatusNode = page.HtmlDocument.DocumentNode.QuerySelector(@"div.comic_type span:nth-child(5)");
            if (finishStatusNode != null)
            {
                    comicPage.Comic.FinishStatus = finishStatusNode.InnerText;
                    // The status label 状态： is cut off so that only its value is stored.
                    comicPage.Comic.FinishStatus = comicPage.Comic.FinishStatus.Replace("状态：", "");
            }

            // 扫描介绍
            HtmlNode introductionNode = page.HtmlDocument.DocumentNode.QuerySelector(@"dd#comic_description_panel");
            if (introductionNode != null)
            {
                string tmpIntro = introductionNode.InnerText.Replace("<br>", "\r\n").Replace("&nbsp;", " ");
                
                comicPage.Comic.Introduction = tmpIntro;
            }

            // 扫描封面Url
            HtmlNode coverImageNode = page.HtmlDocument.DocumentNode.QuerySelector(@"dt.comic_cover a:last-child img");

            // A cover that is already set is kept; the src is used as an absolute URL and is not
            // resolved against the page.
            if (comicPage.Comic.CoverImageUri == null && coverImageNode != null)
            {
                string imageSrc = coverImageNode.Attributes["src"].Value;
                comicPage.Comic.CoverImageUri = new Uri(imageSrc);
            }

            return comicPage.Comic;
        }

        /// <summary>
        /// Builds image page URLs rather than image URLs: host, /comic_show/, the episode page's
        /// file name, _i, the option value, then .html. Example: file name c7 and option value 3
        /// give {host}/comic_show/c7_i3.html.
        /// </summary>
        public List<Image> GetImages(Page page)
        {
            // 扫描开始


            // 扫描分割后的每一份段落 - section节点

            var imageNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll(@"#comicShow option");

            string imageUrlFormatPostfix = Path.GetFileNameWithoutExtension(page.Url.AbsolutePath);

            List<Image> tmpImages = new List<Image>();
            foreach (var imageNode in imageNodes)
            {
                string imageUrlFrontPart = imageNode.Attributes["value"].Value;

                string baseUrl = UriHelper.GetHost(page.Url.ToString());

                imageUrlFrontPart = string.Format(@"{0}/comic_show/{1}_i{2}.html", baseUrl, imageUrlFormatPostfix, imageUrlFrontPart);

                // The image number is read from the node right after the option, not from the
                // option's value.
                string imageIndexString = imageNode.NextSibling.InnerText;

                Uri imagePageUri = new Uri(imageUrlFrontPart);
                // An option that repeats a page URL already collected is skipped, using exact Uri
                // equality.
                if (tmpImages.Any(o => o.PageUrl.Equals(imagePageUri)))
                {
                    continue;
                }

                // Image.Url is left unset here; GetImage fills it in from this page.
                Image tmpImage = new Image((page as EpisodePage).Episode, StringHelper.GetNumber(imageIndexString), imagePageUri);
                tmpImages.Add(tmpImage);
            }

            return tmpImages;
        }

        /// <summary>
        /// Decodes the real image URL for one image page and stores it on the ImagePage's Image,
        /// then returns that Image. If the script block is missing, the Image comes back unchanged.
        /// </summary>
        public Image GetImage(Page page)
        {
            JintEngine engine = new JintEngine();

            // The resource script is loaded into the engine first, because the later call expects
            // it to define base64_decode.
            engine.Run(ResourceComics.U17_base64);

            HtmlNode tmpNode = page.HtmlDocument.DocumentNode.QuerySelector(@"div.comic_read_img script");

            if (tmpNode != null)
            {
                // The greedy group takes everything between eee(' and the last ') in the script
                // text.
                Regex regex = new Regex(@"eee\(\'(.*)\'\)");

                string base64String = regex.Match(tmpNode.InnerText).Groups[1].Value;

                // The matched text is turned into bytes with the system default code page and read
                // back as UTF-8 before it is decoded.
                base64String = Encoding.UTF8.GetString(Encoding.Default.GetBytes(base64String));

                engine.SetParameter("encodedImage", base64String);

                string imgString = engine.Run(@"return base64_decode(encodedImage)").ToString();

                // The decoded text is parsed as one HTML element whose src attribute holds the
                // image address; a relative src is resolved against the page URL.
                HtmlNode imgNode = HtmlNode.CreateNode(imgString);

                string imgUri = imgNode.Attributes["src"].Value;

                imgUri = UriHelper.Combine(page.Url.AbsoluteUri, imgUri);

                (page as ImagePage).Image.Url = new Uri(imgUri);
            }

            return (page as ImagePage).Image;
        }

        #endregion
    }
}
