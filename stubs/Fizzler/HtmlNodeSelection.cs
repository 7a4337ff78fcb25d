// Stand-in for Fizzler.Systems.HtmlAgilityPack, which no registry serves: QuerySelector and
// QuerySelectorAll on HtmlAgilityPack nodes for the CSS forms the analysers use (type, #id,
// .class, [a], [a=v], [a^=v], [a*=v], :first-child, :last-child, :nth-child(n), descendant,
// '>' and '+'). Each selector is turned into XPath and handed to HtmlAgilityPack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HtmlAgilityPack;

namespace Fizzler.Systems.HtmlAgilityPack
{
    public static class HtmlNodeSelection
    {
        public static HtmlNode QuerySelector(this HtmlNode node, string selector)
        {
            return node.QuerySelectorAll(selector).FirstOrDefault();
        }

        public static IEnumerable<HtmlNode> QuerySelectorAll(this HtmlNode node, string selector)
        {
            HtmlNodeCollection nodes = node.SelectNodes(ToXPath(selector));
            return nodes == null ? new List<HtmlNode>() : nodes.ToList();
        }

        /// <summary>
        /// "div.a > b + c d" gives ".//div[..]/b[..]/following-sibling::*[1][self::c]//d".
        /// </summary>
        public static string ToXPath(string selector)
        {
            var xpath = new StringBuilder(".");
            string axis = "/descendant::";
            int i = 0;
            string s = selector.Trim();
            while (i < s.Length)
            {
                char c = s[i];
                if (c == '>' || c == '+' || char.IsWhiteSpace(c))
                {
                    int j = i;
                    while (j < s.Length && (char.IsWhiteSpace(s[j]) || s[j] == '>' || s[j] == '+'))
                        j++;
                    string comb = s.Substring(i, j - i).Trim();
                    axis = comb == ">" ? "/child::" : comb == "+" ? "/following-sibling::*[1]/self::" : "/descendant::";
                    i = j;
                    continue;
                }
                xpath.Append(axis).Append(ReadCompound(s, ref i));
            }
            return xpath.ToString();
        }

        static string ReadCompound(string s, ref int i)
        {
            string name = ReadName(s, ref i);
            var sb = new StringBuilder(name.Length == 0 || name == "*" ? "*" : name.ToLowerInvariant());
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '>' && s[i] != '+')
            {
                char c = s[i++];
                if (c == '#')
                    sb.AppendFormat("[@id='{0}']", ReadName(s, ref i));
                else if (c == '.')
                    sb.AppendFormat("[contains(concat(' ',normalize-space(@class),' '),' {0} ')]", ReadName(s, ref i));
                else if (c == '[')
                {
                    int end = s.IndexOf(']', i);
                    sb.Append(Attribute(s.Substring(i, end - i)));
                    i = end + 1;
                }
                else if (c == ':')
                {
                    string pseudo = ReadName(s, ref i);
                    if (pseudo == "first-child")
                        sb.Append("[not(preceding-sibling::*)]");
                    else if (pseudo == "last-child")
                        sb.Append("[not(following-sibling::*)]");
                    else if (pseudo == "nth-child")
                    {
                        int end = s.IndexOf(')', i);
                        // Only a plain number is read here. Fizzler also accepts forms such as odd
                        // or 2n+1, which make int.Parse throw in this stub.
                        int n = int.Parse(s.Substring(i + 1, end - i - 1).Trim());
                        sb.AppendFormat("[count(preceding-sibling::*)={0}]", n - 1);
                        i = end + 1;
                    }
                    else
                        throw new NotSupportedException(":" + pseudo);
                }
                else
                    throw new NotSupportedException(s);
            }
            return sb.ToString();
        }

        static string Attribute(string text)
        {
            int op = text.IndexOf('=');
            if (op < 0)
                return string.Format("[@{0}]", text.Trim());
            string value = text.Substring(op + 1).Trim().Trim('\'', '"');
            char kind = text[op - 1];
            // Only ^= and *= are recognised here. The $=, ~= and |= forms that Fizzler supports
            // keep their operator character in the attribute name, so the XPath built from them is
            // invalid.
            string name = text.Substring(0, kind == '^' || kind == '*' ? op - 1 : op).Trim();
            if (kind == '^')
                return string.Format("[starts-with(@{0},'{1}')]", name, value);
            if (kind == '*')
                return string.Format("[contains(@{0},'{1}')]", name, value);
            return string.Format("[@{0}='{1}']", name, value);
        }

        static string ReadName(string s, ref int i)
        {
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '_' || s[i] == '*'))
                i++;
            return s.Substring(start, i - start);
        }
    }
}
