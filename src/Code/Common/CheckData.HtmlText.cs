/*
 * Strips or rewrites HTML markup through chains of regular-expression replacements, each working
 * on the string the previous step returned, so the order of steps decides what survives.
 * HtmlToText, HtmlToText1 and ConvertToText reduce markup, while ConvertToWXText keeps links that
 * carry a blank target and restyles images. Both Convert methods can also drop every element
 * lacking a file-hash marker string. ClearHtmlExceptA keeps only anchor tags, and FilterHtmlTag
 * keeps only literal "<br/>" tags; the methods share no state.
 */
using System;
using System.Text.RegularExpressions;

namespace WCClient.Code.Common
{
    public static partial class CheckData
    {
        public static string HtmlToText(string html)
        {
            // Null and empty input both give an empty string, so callers of this method never get
            // null back.
            if (string.IsNullOrEmpty(html))
            {
                return "";
            }
            // Patterns using [\s\S] span lines, while those ending in ".*" stop at the end of the
            // line because no Singleline option is set; "<iframe.*" thus drops an unclosed iframe
            // tag and only the rest of its line.
            html = Regex.Replace(html, "<iframe[^>]*?>[\\s\\S]*?<\\/iframe>", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<iframe.*", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<script[^>]*?>.*?<\\/script>", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<noscript[^>]*?>[\\s\\S]*?<\\/noscript>", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<noscript>[\\s\\S]*?<\\/noscript>", "", RegexOptions.IgnoreCase);
            // Anchors on a single line are unwrapped to their inner text, e.g. "<a href=x>Go</a>"
            // becomes "Go".
            html = Regex.Replace(html, "<a[^>]*>(.*?)</a>", "$1", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<scripe[^>]*?>[\\s\\S]*?<\\/scripe>", "<script>", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<scripe.*", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<script[^>]*?>[\\s\\S]*?<\\/script>", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<script.*", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<style[^>]*?>[\\s\\S]*?<\\/style>", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<style.*", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<textarea[^>]*?>[\\s\\S]*?<\\/textarea>", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<textarea.*", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<noscript.*", "", RegexOptions.IgnoreCase);
            return html;
        }

        public static string HtmlToText1(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return "";
            }
            // This textarea pass only catches blocks that sit on one line; the [\s\S] pass below
            // catches those spanning lines.
            html = Regex.Replace(html, "<textarea[^>]*?>.*?<\\/textarea>", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<br\\s*(?:\\/)?>", "<br>", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<textarea[^>]*?>[\\s\\S]*?<\\/textarea>", "", RegexOptions.IgnoreCase);
            // No IgnoreCase is given here, so only a lowercase head element is removed.
            html = Regex.Replace(html, "<head[^>]*?>[\\s\\S]*?<\\/head>", "");
            return html;
        }

        public static string ConvertToWXText(string html, bool onlyface = false)
        {
            if (string.IsNullOrEmpty(html))
            {
                return "";
            }
            // An anchor with an href and at least one more character before its ">" is rebuilt as
            // href plus target="_blank". The third entry in the removal list then deletes every
            // anchor lacking that target, including its text.
            html = Regex.Replace(html, "<a[^>]+href=\\\"([^\\\"]+)\\\"[^>]+>(.*?)</a>", "<a href=\"$1\" target=\"_blank\">$2</a>", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<br\\s*(?:\\/)?>", "<br>", RegexOptions.IgnoreCase);
            string[] patterns = new string[]
            {
                "<iframe.*",
                "<iframe[^>]*?>[\\s\\S]*?<\\/script>",
                "<a(?![^>]*target=\"_blank\")[^>]*>(.*?)</a>",
                "<scripe.*",
                "<scripe[^>]*?>[\\s\\S]*?<\\/scripe>",
                "<script.*",
                "<script[^>]*?>[\\s\\S]*?<\\/script>",
                "<style.*",
                "<style[^>]*?>[\\s\\S]*?<\\/style>",
                "<textarea.*",
                "<textarea[^>]*?>[\\s\\S]*?<\\/textarea>",
                "<noscript.*",
                "<noscript[^>]*?>[\\s\\S]*?<\\/noscript>",
                "<img[^>]+src=\\\"([^\\\"]+)\\\"[^>]+>"
            };
            // Patterns run in array order and each match is replaced by nothing, so a ".*" pattern
            // removes everything from the tag to the end of its line.
            for (int i = 0; i < patterns.Length; i++)
            {
                Regex regex = new Regex(patterns[i], RegexOptions.IgnoreCase);
                html = regex.Replace(html, string.Empty);
            }
            html = html.Replace("<a href=\"$1\" target=\"_blank\">$2</a>", "<a[^>]+href=\\\"([^\\\"]+)\\\"[^>]+>(.*?)</a>");
            // Newlines become <br> only after the line-limited removals above, which relied on
            // those line breaks.
            html = Regex.Replace(html, "\n", "<br>", RegexOptions.IgnoreCase);
            // An img whose src is followed by a style attribute and which ends in "/>" is
            // rewritten with only its src and a fixed max-width style. NextMatch keeps scanning
            // the string as it was before the loop, and string.Replace swaps every identical copy.
            Match match = Regex.Match(html, "<img.+?src=\\\"(?<imgUrl>.+?)\\\"\\s*?style=\\\"(?<imgStyle>.*?)\\\"(.|\\n)*?/>", RegexOptions.IgnoreCase);
            string imgFormat = "<img style=\"max-width:100%;height:auto!important;\" src=\"{0}\"/>";
            while (match.Success)
            {
                html = html.Replace(match.Groups[0].Value, string.Format(imgFormat, match.Groups["imgUrl"].Value, match.Groups["imgStyle"].Value));
                match = match.NextMatch();
            }
            if (onlyface)
            {
                // The backreference \1 makes a match run from an opening tag to the first closing
                // tag of the same name. Matches are collected once, and each matched element
                // containing neither marker string is deleted wherever its exact text appears.
                Regex elementRegex = new Regex("<(\\w+)[^>]*>([\\s\\S]*?)</\\1>", RegexOptions.IgnoreCase);
                MatchCollection matchCollection = elementRegex.Matches(html);
                string matchString = string.Empty;
                foreach (Match current in matchCollection)
                {
                    matchString = current.Value;
                    if (matchString.IndexOf("cytelixFile=$file_hash", StringComparison.OrdinalIgnoreCase) == -1
                        && matchString.IndexOf("cytelixFileHash=$file_hash", StringComparison.OrdinalIgnoreCase) == -1)
                    {
                        html = html.Replace(matchString, "");
                    }
                }
            }
            return html;
        }

        public static string ConvertToText(string html, bool onlyface = false)
        {
            if (string.IsNullOrEmpty(html))
            {
                return "";
            }
            html = Regex.Replace(html, "<scripe[^>]*?>.*?<\\/scripe>", "", RegexOptions.IgnoreCase);
            // Unlike ConvertToWXText, anchors are unwrapped to their text here instead of being
            // kept as links.
            html = Regex.Replace(html, "<a[^>]*>(.*?)</a>", "$1", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<br\\s*(?:\\/)?>", "<br>", RegexOptions.IgnoreCase);
            string[] patterns = new string[]
            {
                "<iframe.*",
                "<a[^>]*>(.*?)</a>",
                "<scripe.*",
                "<scripe[^>]*?>[\\s\\S]*?<\\/scripe>",
                "<script.*",
                "<script[^>]*?>[\\s\\S]*?<\\/script>",
                "<style.*",
                "<style[^>]*?>[\\s\\S]*?<\\/style>",
                "<textarea.*",
                "<textarea[^>]*?>[\\s\\S]*?<\\/textarea>",
                "<noscript.*",
                "<noscript[^>]*?>[\\s\\S]*?<\\/noscript>",
                "<img[^>]+src=\\\"([^\\\"]+)\\\"[^>]+>"
            };
            for (int i = 0; i < patterns.Length; i++)
            {
                Regex regex = new Regex(patterns[i], RegexOptions.IgnoreCase);
                html = regex.Replace(html, string.Empty);
            }
            // Head removal is case-sensitive here as well, and scripts are swept once more after
            // the list.
            html = Regex.Replace(html, "<head.*?>[\\s\\S]*?<\\/head>", "");
            html = Regex.Replace(html, "<script[^>]*?>[\\s\\S]*?<\\/script>", "", RegexOptions.IgnoreCase);
            Match match = Regex.Match(html, "<img.+?src=\\\"(?<imgUrl>.+?)\\\"\\s*?style=\\\"(?<imgStyle>.*?)\\\"(.|\\n)*?/>", RegexOptions.IgnoreCase);
            string imgFormat = "<img style=\"max-width:100%;height:auto!important;\" src=\"{0}\"/>";
            while (match.Success)
            {
                html = html.Replace(match.Groups[0].Value, string.Format(imgFormat, match.Groups["imgUrl"].Value, match.Groups["imgStyle"].Value));
                match = match.NextMatch();
            }
            if (onlyface)
            {
                Regex elementRegex = new Regex("<(\\w+)[^>]*>([\\s\\S]*?)</\\1>", RegexOptions.IgnoreCase);
                MatchCollection matchCollection = elementRegex.Matches(html);
                string matchString = string.Empty;
                foreach (Match current in matchCollection)
                {
                    matchString = current.Value;
                    if (matchString.IndexOf("cytelixFile=$file_hash", StringComparison.OrdinalIgnoreCase) == -1
                        && matchString.IndexOf("cytelixFileHash=$file_hash", StringComparison.OrdinalIgnoreCase) == -1)
                    {
                        html = html.Replace(matchString, "");
                    }
                }
            }
            return html;
        }

        public static string ClearHtmlExceptA(string html)
        {
            // The ")" closes the group, giving "<(?!/?(a)\b)[^>]*>", which deletes every tag
            // except <a ...> and </a>: "<b>x</b><a href=y>z</a>" becomes "x<a href=y>z</a>". Null
            // html is not checked, so Regex.Replace throws ArgumentNullException.
            string text = ")";
            string pattern = "<(?!/?(a" + text + "\\b)[^>]*>";
            html = Regex.Replace(html, pattern, "", RegexOptions.IgnoreCase);
            // Removes each ">" that does not end an anchor tag, so "1 > 0" becomes "1  0".
            html = Regex.Replace(html, "(?<!<(a\\b[^<>]*|/a\\s*))>", "", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "(?<!<(a\\b[^<>]*|/a\\s*))>", "", RegexOptions.IgnoreCase);
            return html;
        }

        //过滤HTML标签方法。
        public static string FilterHtmlTag(string s)
        {
            // The match is literal and case-sensitive: "<br/>" stays, but "<br />", "<BR/>" and
            // "<p class=x>" are removed. Null s throws.
            return Regex.Replace(s, "<(?!br/)[^<>]*>", new MatchEvaluator(CheckData.FilterHtmlTagEvaluator));
        }

        //除 br/ 外的标签一律去掉。
        private static string FilterHtmlTagEvaluator(Match m)
        {
            return string.Empty;
        }
    }
}
