/*
 * Fetches one page of a text comic list by POSTing its page number, then appends the comics parsed
 * from its lines to ComicList. Paging runs through the GetNext and Done callbacks. A non-empty
 * response asks for the next index before its own lines are parsed, and an empty one calls Done.
 */
using System;
using System.Collections.Generic;
using System.Net;
using HtmlAgilityPack;
using System.Collections.Specialized;
using ComicDown.Model;
using System.IO;

namespace ComicDown.Model
{
    public class ListPage : Page
    {
        public ListPage()
        {
        }

        public ComicList ComicList { get; set; }

        public int PageIndex { get; set; }

        /// <summary>
        /// Any exception is swallowed, including one from GetNext or Done; if it comes before
        /// AddRange, none of this page's comics are added.
        /// </summary>
        protected override void AnalysePage()
        {
            try
            {
                string content = Content.Trim();

                if (content.Length > 0)
                {
                    // GetNext receives PageIndex + 1, so page 3 asks for 4; its return value is
                    // not used.
                    if (GetNext != null)
                    {
                        GetNext(PageIndex + 1);
                    }
                }
                else if (Done != null)
                {
                    Done();

                    return;
                }

                List<Comic> newComic = new List<Comic>();
                using (StringReader sr = new StringReader(content))
                {
                    while (sr.Peek() > -1)
                    {
                        string line = sr.ReadLine();
                        if (!string.IsNullOrEmpty(line))
                        {
                            // Each line is split on '|||' with empty fields removed, so an empty
                            // field shifts the later ones. Field 1 is a site URL passed to
                            // SystemData.GetSite, fields 2 and 3 go to the Comic constructor as
                            // text, field 4 is the comic URL, and field 0 is not read.
                            string[] v = line.Split(new string[]{"|||"}, StringSplitOptions.RemoveEmptyEntries);

                            // A malformed line is skipped; the rest of the page is kept.
                            try
                            {
                                Site site = SystemData.GetSite(new Uri(v[1]));
                                newComic.Add(new Comic(v[2], v[3], new Uri(v[4]), site));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                this.ComicList.AddRange(newComic);
            }
            catch
            { }
        }

        /// <summary>
        /// Sends the form field p with the page index, e.g. p=2, and returns the raw response bytes
        /// as the page's data.
        /// </summary>
        protected override byte[] GetData()
        {
            NameValueCollection values = new NameValueCollection();
            values["p"] = PageIndex.ToString();

            using (WebClient client = new WebClient())
            {
                var result = client.UploadValues(this.Url, "post", values);

                return result;
            }
        }

        /// <summary>
        /// Does nothing: AnalysePage reads Content as plain text lines, not as HTML.
        /// </summary>
        protected override void LoadHtml()
        {
        }

        protected override bool IsLoaded
        {
            get
            {
                return false;
            }
        }

        public Func<int, int> GetNext;

        public Func<int> Done;
    }
}
