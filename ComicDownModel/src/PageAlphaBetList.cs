/*
 * Represents the site's root listing page. Analysing it runs the analysis of each letter page it
 * links to, one after another, and then adds any comics linked from the root page itself to the
 * site.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using Fizzler.Systems.HtmlAgilityPack;
using Utilities;

namespace ComicDown.Model
{
    public class PageAlphaBetList : Page
    {
        public String BasePath { get; set; }
        protected override bool IsGetComic
        {
            get { return true; }
        }

        protected override void AnalysePage()
        {
            List<PageAlphaBet> list = this.Site.Analyzer.GetAlphaBetPages(this);

            foreach (PageAlphaBet page in list)
            {
                page.RunAnalyse();
            }

            this.Site.AddComics(this.Site.Analyzer.GetComics(this));
        }

        protected override bool IsLoaded
        {
            get
            {
                return false;
            }
        }
    }
}
