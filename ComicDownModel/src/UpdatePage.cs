/*
 * Checks for a newer program by posting the encoded unique key and version, then decoding the
 * reply into main-program and updater versions.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.IO;
using Utilities;

namespace ComicDown.Model
{
    public class UpdatePage : Page
    {
        public Version MainProgramVersion { get; set; }
        public Version UpdaterVersion { get; set; }

        protected override void AnalysePage()
        {
            if (String.IsNullOrEmpty(Content))
                return;

            try
            {
                // The decoded reply is read as 'name:value' lines; only the text before a second
                // colon is kept, and a later line with the same name overwrites an earlier one.
                string decode = CryptHelper.Decode(Content.Trim());

                NameValueCollection nvc = new NameValueCollection();

                using (StringReader sr = new StringReader(decode))
                {
                    string line = null;

                    while ((line = sr.ReadLine()) != null)
                    {
                        if (!String.IsNullOrEmpty(line))
                        {
                            string[] texts = line.Split(":".ToCharArray());
                            if (texts.Length >= 2)
                                nvc[texts[0]] = texts[1];
                        }
                    }
                }

                // A missing entry or a malformed version throws inside the try, and the empty
                // catch leaves both versions unchanged.
                MainProgramVersion = new Version(nvc["main"]);
                UpdaterVersion = new Version(nvc["updater"]);
            }
            catch { }
        }

        protected override byte[] GetData()
        {
            var nv = new NameValueCollection();
            // Field 'v' carries the unique key and the version joined by '|||' and encoded; the
            // response bytes are returned as the page data.
            nv["v"] = CryptHelper.Encode(Config.UniqueKey + "|||" + Config.Version.ToString());
            using (var wc = new WebClient())
            {
                var bytes = wc.UploadValues(Url, "post", nv);
                return bytes;
            }
        }
        /// <summary>
        /// The reply is not parsed as HTML, and IsLoaded always reports false.
        /// </summary>
        protected override void LoadHtml()
        {
            //do nothing
        }

        protected override bool IsLoaded
        {
            get { return false; }
        }
    }
}
