/*
 * Turns one comic site's pages into download items: letter index pages, paged comic lists, a
 * comic's episodes and details, and an episode's image URLs. Each method reads the page's already
 * loaded HtmlDocument with CSS selectors and resolves links against page.Url. Each method also
 * casts the page with `as` to the subtype its stage uses (PageAlphaBetList, PageAlphaBet,
 * ComicPage, EpisodePage), so a page of another type gives null and the next member access throws.
 * Lists are de-duplicated within a page before they are returned. GetComics also drops names the
 * Site already holds, and GetEpisodes and FillComic write onto the page's Comic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using HtmlAgilityPack;
using Utilities;
using System.Drawing;
using ComicDown.Model;
using Fizzler.Systems.HtmlAgilityPack;
using Model;

namespace ComicDown.Model
{
    public class ComicPotAnalyzer : IAnalyzer
    {
        #region IAnalyzer 成员

        /// <summary>
        /// Builds one PageAlphaBet per index link. Each takes BasePath from the PageAlphaBetList,
        /// encoding and site from the page, and the index page as its referrer.
        /// </summary>
        public List<PageAlphaBet> GetAlphaBetPages(Page page)
        {
            List<PageAlphaBet> tmp = new List<PageAlphaBet>();

            var divNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll(@"div.comicIndex div.pron a.key");

            foreach (var divNode in divNodes)
            {
                string firstLetter = divNode.InnerText.Trim();

                if (string.IsNullOrEmpty(firstLetter))
                {
                    continue;
                }

                // Only a first character of 0–9 or upper-case A–Z counts, so a link whose text
                // starts with 'a' or with a symbol is skipped.
                bool isNumber = firstLetter[0] >= '0' && firstLetter[0] <= '9';
                bool isLetter = firstLetter[0] >= 'A' && firstLetter[0] <= 'Z';
                if (!isLetter && !isNumber)
                {
                    continue;
                }

                string href = divNode.Attributes["href"].Value;

                href = UriHelper.Clear(href);

                href = UriHelper.Combine(page.Url.AbsoluteUri, href);

                Uri uri = new Uri(href);
                
                // Exact Uri equality drops a second link to the same index page, so two links to
                // one letter page give one entry.
                if (tmp.Find(o => o.Url.Equals(uri)) != null)
                {
                    continue;
                }

                tmp.Add(new PageAlphaBet()
                {
                    BasePath = (page as PageAlphaBetList).BasePath,
                    Encoding = page.Encoding,
                    Url = uri,
                    ReferUrl = page.Url,
                    Site = page.Site
                }
                );
            }

            return tmp;
        }

        /// <summary>
        /// Walks the pager links and returns the page behind the first one labelled 下页 that leads
        /// elsewhere; null tells the caller that paging has ended.
        /// </summary>
        public PageAlphaBet GetAlphaBetNextPage(Page page)
        {
            // 扫描开始

            var nextPageNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll(@"div.pageTurner a");

            foreach (var nextPageNode in nextPageNodes)
            {
                string oper = nextPageNode.InnerText.Trim();
                if(oper.Equals("下页"))
                {
                    string nextPageUrl = nextPageNode.Attributes["href"].Value;

                    nextPageUrl = UriHelper.Clear(nextPageUrl);

                    nextPageUrl = UriHelper.Combine(page.Url.AbsoluteUri, nextPageUrl);

                    Uri pageUri = new Uri(nextPageUrl);

                    // A next link that UriHelper.EqualPages judges to be the current page is not
                    // followed, so that case ends paging with null instead of fetching the same
                    // page again.
                    if(!UriHelper.EqualPages(page.Url, pageUri))
                    {
                        return new PageAlphaBet()
                        {
                            BasePath = (page as PageAlphaBet).BasePath,
                            Encoding = page.Encoding,
                            Url = new Uri(nextPageUrl),
                            ReferUrl = page.Url,
                            Site = page.Site
                        };
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Collects comic links from the list and resolves each against the page URL. It skips
        /// links with blank text, repeats of a page already collected, and names the Site already
        /// holds.
        /// </summary>
        public List<Comic> GetComics(Page page)
        {
            // 扫描开始

            
            // 扫描分割后的每一份段落 - section节点
            var sectionNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll(@"div#List div.name a");

            List<Comic> tmpComics = new List<Comic>();

            foreach (var sectionNode in sectionNodes)
            {
                // 扫描漫画名称
                string comicUrl = sectionNode.Attributes["href"].Value;
                string comicText = sectionNode.InnerText;

                // Blank link text leaves no name to build the comic from, so the link is dropped.
                if (string.IsNullOrEmpty(comicText.Trim()))
                    continue;

                // 扫描漫画URI
                comicUrl = UriHelper.Clear(comicUrl);

                comicUrl = UriHelper.Combine(page.Url.AbsoluteUri, comicUrl);

                Uri comicUri = new Uri(comicUrl);

                // Duplicates are matched with UriHelper.EqualPages, the same test used for
                // episodes, rather than with Uri.Equals.
                Comic data = tmpComics.Find(o => UriHelper.EqualPages(o.PageUrl, comicUri));
                if (data != null)
                {
                    continue;
                }

                // 扫描漫画名称
                string comicName = comicText.Replace(@"漫画", "").Trim();

                // The word 漫画 has already been removed; the name cleaned here, not the raw link
                // text, is what is matched against the Site's comics below.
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
        /// Reads every link under #Chapters as an episode, named by its text with the comic's name
        /// removed. Duplicate URLs are dropped, duplicate names get numbered suffixes, and the
        /// comic's NewestEpisode is set as a side effect.
        /// </summary>
        public List<Episode> GetEpisodes(Page page)
        {
            // 扫描开始
            
             
            // 扫描分割后的每一份段落 - sectionNode
            var sectionNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll(@"div#Chapters a");

            List<Episode> tmpEpisodes = new List<Episode>();

            // -1 sits below any index, so the first added episode with Index 0 or more becomes
            // NewestEpisode.
            int latestIndex = -1;

            // 扫描分割后的每一份段落 - sectionNode
            foreach (var sectionNode in sectionNodes)
            {
                // 当前章节节点属于包含章节链接的a节点，查找其href
                string episodeHref = sectionNode.Attributes["href"].Value;

                // 当前章节节点的文本，其中包含漫画名称、章节名、数字等信息
                string episodeTitle = sectionNode.InnerText;

                // 扫描章节PageUrl
                episodeHref = UriHelper.Combine(page.Url.AbsoluteUri, episodeHref);

                Uri episodePageUrl = new Uri(episodeHref);

                // 扫描章节名称
                string episodeName = episodeTitle.Replace((page as ComicPage).Comic.Name, "").Trim();

                episodeName = FileHelper.ClearFileName(episodeName);

                Episode episode
                    = new Episode((page as ComicPage).Comic, episodePageUrl, episodeName);

                // 保证同一个网页上可能出现的相同章节、重名章节问题
                if (tmpEpisodes.Find(o => UriHelper.EqualPages(episode.PageUrl, o.PageUrl)) == null)
                {
                    // Example: if 'Vol 2' and 'Vol 2_1' are already kept, a third 'Vol 2' tries
                    // 'Vol 2_1', finds it taken, and ends as 'Vol 2_2'.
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
                    // Only a strictly greater index replaces NewestEpisode, so among equal indexes
                    // the earliest link on the page stays.
                    if (episode.Index > latestIndex)
                    {
                        latestIndex = episode.Index;
                        (page as ComicPage).Comic.NewestEpisode = episode;
                    }
                }
            }

            return tmpEpisodes;
        }


        /// <summary>
        /// Fills author, finish status, introduction and cover on the page's Comic and returns that
        /// same object; a field whose node is missing keeps its old value.
        /// </summary>
        public Comic FillComic(Page page)
        {
            // 扫描开始

            ComicPage comicPage = page as ComicPage;

            // 扫描作者
            var infoNode = page.HtmlDocument.DocumentNode.QuerySelector("h3#Infos");

            if (infoNode != null)
            {
                // 扫描作者Node
                HtmlNode authorNode = infoNode.QuerySelector("span:nth-child(2) a");
                if (authorNode != null)
                {
                    comicPage.Comic.Author = authorNode.InnerText;
                }

                // 扫描状态
                HtmlNode finishStatusNode = infoNode.QuerySelector(@"span:nth-child(4) b");
                // Status comes from the fourth span, or from the third if that is absent; with
                // neither, 未知 is stored. All of this runs only when h3#Infos exists.
                if (finishStatusNode == null)
                {
                    finishStatusNode = infoNode.QuerySelector(@"span:nth-child(3) b");
                }
                

                if(finishStatusNode == null)
                {
                    comicPage.Comic.FinishStatus = "未知";
                }
                else
                {
                    comicPage.Comic.FinishStatus = finishStatusNode.InnerText;
                }
            }

            // 扫描介绍
            var introductionNode = page.HtmlDocument.DocumentNode.QuerySelector("div#Intro > div");
            if (introductionNode != null)
            {
                // Inner HTML is used so that <br> tags become CRLF line breaks and &nbsp; becomes
                // a space; any other markup stays in the text.
                string tmpIntro = introductionNode.InnerHtml.Trim().Replace("<br>", "\r\n").Replace("&nbsp;", " ");
                comicPage.Comic.Introduction = tmpIntro;
            }

            // 扫描封面Url
            var coverImageNode = page.HtmlDocument.DocumentNode.QuerySelector("a#CoverLink img");

            // A cover that is already set is kept, so running this again does not replace it; a
            // relative src is resolved against the page URL.
            if (comicPage.Comic.CoverImageUri == null && coverImageNode != null)
            {
                string imageSrc = coverImageNode.Attributes["src"].Value;
                comicPage.Comic.CoverImageUri = new Uri(UriHelper.Combine(page.Url.AbsoluteUri, imageSrc));
            }

            return comicPage.Comic;
        }

        /// <summary>
        /// Builds the episode's image list from an inline script instead of from markup. The first
        /// script containing IMGP1 gives a first page number, a last page number and one sample
        /// image path, and one Image is made per number.
        /// </summary>
        public List<Image> GetImages(Page page)
        {
            // 扫描开始
            
            // 扫描分割后的每一份段落 - section节点

            var scriptNodes = page.HtmlDocument.DocumentNode.QuerySelectorAll("script");

            List<Image> tmpImages = new List<Image>();

            foreach (var scriptNode in scriptNodes)
            {
                string script = scriptNode.InnerText.Trim();

                if (script.Contains("IMGP1"))
                {
                    // Keeps the text from the first PAGE up to the first semicolon; Substring
                    // takes a length, hence the subtraction.
                    int startIndex = script.IndexOf("PAGE");
                    int endIndex = script.IndexOf(';') - startIndex;
                    script = script.Substring(startIndex, endIndex);

                    // Example: 'PAGE=1,PAGES=3,IMGP1=...' splits into three key=value pairs, and
                    // their keys are matched below ignoring case.
                    string[] pairs = script.Split(",".ToCharArray());

                    // A missing key leaves its number at 0; with neither key present, the loop
                    // below runs once, for number 0.
                    int page_start = 0, page_end = 0;
                    string imgp1 = string.Empty;

                    foreach (string pair in pairs)
                    {
                        string[] keyValue = pair.Split("=".ToCharArray());

                        if (keyValue[0].Equals("PAGE", StringComparison.OrdinalIgnoreCase))
                        {
                            int.TryParse(keyValue[1], out page_start);
                        }

                        if (keyValue[0].Equals("PAGES", StringComparison.OrdinalIgnoreCase))
                        {
                            int.TryParse(keyValue[1], out page_end);
                        }

                        if (keyValue[0].Equals("IMGP1", StringComparison.OrdinalIgnoreCase))
                        {
                            imgp1 = keyValue[1];

                            imgp1 = StringHelper.TakeOffQuote(imgp1);

                            string ext = Path.GetExtension(imgp1);

                            // The sample path becomes a format string: its base from
                            // UriHelper.GetBase, then /p, a three-digit zero-padded number and the
                            // original extension. Number 7 with .jpg gives /p007.jpg.
                            imgp1 = UriHelper.GetBase(imgp1) + @"/p{0:D3}" + ext;
                        }
                    }

                    // Both ends are inclusive, so PAGE=1 and PAGES=3 give images 1, 2 and 3. Each
                    // gets the episode page as its page URL and the built image URL set directly.
                    for (int i = page_start; i <= page_end; i++)
                    {
                        string imgUrl = string.Format(imgp1, i);

                        imgUrl = UriHelper.Combine(page.Url.AbsoluteUri, imgUrl);

                        Uri imgUri = new Uri(imgUrl);

                        Image tmpImage = new Image((page as EpisodePage).Episode, i, page.Url);

                        tmpImage.Url = imgUri;

                        tmpImages.Add(tmpImage);
                    }

                    // Only the first script that contains IMGP1 is used.
                    break;
                }
            }

            return tmpImages;
        }

        /// <summary>
        /// This analyzer sets image URLs in GetImages, so there is no per-image page to read, and
        /// the method always throws.
        /// </summary>
        public Image GetImage(Page page)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
