using System;
using System.Diagnostics;
using System.Net;

namespace Utilities
{
    public static class UriHelper
    {
        /// <summary>
        /// An href as written in a page: trimmed, entities decoded, without its #fragment.
        /// </summary>
        public static string Clear(string href)
        {
            string url = WebUtility.HtmlDecode(href ?? string.Empty).Trim();
            int hash = url.IndexOf('#');
            return hash < 0 ? url : url.Substring(0, hash);
        }

        /// <summary>
        /// Resolves url (absolute, rooted or relative) against baseUrl.
        /// </summary>
        public static string Combine(string baseUrl, string url)
        {
            return new Uri(new Uri(baseUrl), url.Trim()).AbsoluteUri;
        }

        /// <summary>
        /// The same page: equal apart from the fragment, a trailing slash and letter case.
        /// </summary>
        public static bool EqualPages(Uri a, Uri b)
        {
            if (a == null || b == null)
                return a == b;
            return string.Equals(PageKey(a), PageKey(b), StringComparison.OrdinalIgnoreCase);
        }

        static string PageKey(Uri uri)
        {
            return uri.GetLeftPart(UriPartial.Query).TrimEnd('/');
        }

        /// <summary>
        /// The folder of a url without its last slash: "http://a/b/c.jpg?x" gives "http://a/b".
        /// </summary>
        public static string GetBase(string url)
        {
            int query = url.IndexOf('?');
            if (query >= 0)
                url = url.Substring(0, query);
            return url.Substring(0, url.LastIndexOf('/'));
        }

        /// <summary>
        /// Scheme and host: "http://a.com/b/c" gives "http://a.com".
        /// </summary>
        public static string GetHost(string url)
        {
            return new Uri(url).GetLeftPart(UriPartial.Authority);
        }

        /// <summary>
        /// Both hosts under one registered domain, so that www.a.com and manhua.a.com match.
        /// </summary>
        public static bool IsSameDomain(Uri a, Uri b)
        {
            return string.Equals(GetDomain(a.Host), GetDomain(b.Host), StringComparison.OrdinalIgnoreCase);
        }

        static string GetDomain(string host)
        {
            string[] parts = host.Split('.');
            int keep = 2;
            // "a.com.cn" keeps three labels.
            if (parts.Length > 2 && parts[parts.Length - 1].Length == 2
                && Array.IndexOf(new[] { "com", "net", "org", "gov", "edu" }, parts[parts.Length - 2]) >= 0)
                keep = 3;
            if (parts.Length <= keep)
                return host;
            return string.Join(".", parts, parts.Length - keep, keep);
        }

        public static string Encode(string text)
        {
            return WebUtility.UrlEncode(text);
        }

        /// <summary>
        /// Opens the url in the user's browser.
        /// </summary>
        public static void GoTo(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                ComicDown.Model.Log.Add(e);
            }
        }

        public static void RedirectTo(string url)
        {
            GoTo(url);
        }
    }
}
