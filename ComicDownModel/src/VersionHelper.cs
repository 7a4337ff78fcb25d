/*
 * Fetches the version page on its own pool and hands the program's version and the version read
 * from the page to a callback.
 */
using Utilities;
using System;
using System.Text;

namespace ComicDown.Model
{
    public static class VersionHelper
    {
        private static ThreadPool ThreadPool = new ThreadPool(1, 1);
        public static void HasNewVersion(NewVersionCallback Done)
        {
            ThreadPool.Add(o =>
            {
                try
                {
                    var page = new UpdatePage();
                    page.Encoding = Encoding.UTF8;
                    page.Url = new Uri(Config.VersionUrl);
                    // Done is called only from this end-of-analysis event.
                    page.OnAnalysePageEnd += (p) =>
                    {
                        var updatePage = p as UpdatePage;
                        if (Done != null)
                        {
                            Done(Config.Version, updatePage.MainProgramVersion);
                        }
                    };
                    page.RunAnalyse();
                }
                catch 
                { }
            });
        }
    }
}
