/*
 * Pulls text out of markup-like strings with regular expressions whose fixed parts come from
 * ResourceString lookups by integer id, with the caller's tag, title or attribute spliced in.
 * GetTagValues and GetTagValue share one pattern shape, while the GetTitleContent overloads read a
 * named group instead.
 */
using System.Text.RegularExpressions;

namespace WCClient.Code.Common
{
    public class XMLHelper
    {
        /// <summary>
        /// Returns the full text of every match in input order; with no matches the array is empty
        /// rather than null.
        /// </summary>
        public static string[] GetTagValues(string InputString, string tagName)
        {
            // The tag name fills two slots in the pattern, so each match is built around that name
            // twice.
            string pattern = string.Concat(new string[] { XMLHelper.ResourceString(14956), tagName, XMLHelper.ResourceString(379440), tagName, XMLHelper.ResourceString(379472) });
            Regex regex = new Regex(pattern);
            MatchCollection matchCollection = regex.Matches(InputString);
            string[] values = new string[matchCollection.Count];
            for (int i = 0; i < matchCollection.Count; i++)
            {
                values[i] = matchCollection[i].Value;
            }
            return values;
        }

        public static string GetTagValue(string InputString, string TagName)
        {
            string pattern = string.Concat(new string[] { XMLHelper.ResourceString(14956), TagName, XMLHelper.ResourceString(379440), TagName, XMLHelper.ResourceString(379472) });
            Regex regex = new Regex(pattern);
            MatchCollection matchCollection = regex.Matches(InputString);
            if (matchCollection.Count > 0)
            {
                // Only the first match is used; the five Replace calls delete resource-built
                // fragments that each contain the tag name and keep the remaining text.
                return matchCollection[0].Value
                    .Replace(XMLHelper.ResourceString(14956) + TagName + XMLHelper.ResourceString(379492), "")
                    .Replace(XMLHelper.ResourceString(379516) + TagName + XMLHelper.ResourceString(14962), "")
                    .Replace(XMLHelper.ResourceString(14956) + TagName + XMLHelper.ResourceString(14962), "")
                    .Replace(XMLHelper.ResourceString(379530) + TagName + XMLHelper.ResourceString(14962), "")
                    .Replace(XMLHelper.ResourceString(14956) + TagName + XMLHelper.ResourceString(379538), "");
            }
            // No match yields an empty string, not null.
            return "";
        }

        public static string GetTitleContent(string str, string title)
        {
            // Both format slots receive the same title.
            string text = string.Format(XMLHelper.ResourceString(379548), title, title);
            Match match = Regex.Match(str, text, RegexOptions.IgnoreCase);
            // If nothing matches, the named group is unsuccessful and its Value is an empty
            // string.
            return match.Groups[XMLHelper.ResourceString(379614)].Value;
        }

        public static string GetTitleContent(string str, string title, string attrib)
        {
            // These three substitutions run before matching, so the pattern is applied to the
            // rewritten text.
            str = str.Replace(XMLHelper.ResourceString(379626), XMLHelper.ResourceString(106438))
                .Replace(XMLHelper.ResourceString(379634), XMLHelper.ResourceString(106438))
                .Replace(XMLHelper.ResourceString(379642), XMLHelper.ResourceString(106438));
            string text = string.Format(XMLHelper.ResourceString(379652), title, attrib);
            Match match = Regex.Match(str, text, RegexOptions.IgnoreCase);
            return match.Groups[XMLHelper.ResourceString(115048)].Value;
        }

        internal static string ResourceString(int id)
        {
            // The id selects which stored string comes back, and the result is cast to string.
            return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }
    }
}
