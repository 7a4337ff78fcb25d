/*
 * Declares the contract for turning a Page into model data: index pages, comics, episodes and
 * images.
 */
using System.Collections.Generic;
using HtmlAgilityPack;

namespace ComicDown.Model
{
    public interface IAnalyzer
    {
        List<PageAlphaBet> GetAlphaBetPages(Page page);
        /// <summary>
        /// Returns one next index page, unlike the list form above.
        /// </summary>
        PageAlphaBet GetAlphaBetNextPage(Page page);
        List<Comic> GetComics(Page page);
        List<Episode> GetEpisodes(Page page);
        Comic FillComic(Page page);
        List<Image> GetImages(Page page);
        Image GetImage(Page page);
    }
}
