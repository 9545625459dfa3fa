/*
 * Converts blog post text between a stored form and HTML for display, and derives a short
 * plain-text excerpt. Each static method works only on its argument, so no state is shared and
 * calls can come in any order. Storage encoding turns bracket pairs into angle brackets and break
 * tags into CRLF. Rendering turns CRLF back into break tags and adjusts lists and links. All three
 * methods throw ArgumentNullException on null or empty input.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NORSAREL.ExtensionMethods;

namespace NORSAREL.Business.Text
{
    public class Encoding
    {
        #region "BLOG ENCODE/DECODE"
        /// <summary>
        /// Trims the input before anything else. Text written as '[[b]]' is stored as '&lt;b&gt;',
        /// and each '&lt;br /&gt;' becomes CRLF, so stored text keeps line breaks rather than break
        /// tags.
        /// </summary>
        public static string BlogEncodeForStorage(string input)
        {
            if (string.IsNullOrEmpty(input)) throw new ArgumentNullException("input");

            input = input.Trim().Replace("[[", "<").Replace("]]", ">").Replace("<br />", "\r\n");

            // The loop is needed because one Replace pass does not remove longer runs. For
            // example, five CRLFs become four, then three, then two.
            while (input.Contains("\r\n\r\n\r\n"))
            {
                input = input.Replace("\r\n\r\n\r\n", "\r\n\r\n");
            }

            return input;
        }

        /// <summary>
        /// Each CRLF becomes '&lt;br /&gt;' plus a newline first, so the later replacements match
        /// that form. Because each step sees the output of the one before it, reordering the chain
        /// changes the result.
        /// </summary>
        public static string BlogDecodeForRendering(string input)
        {
            if (string.IsNullOrEmpty(input)) throw new ArgumentNullException("input");

            // List tags get their own lines. Anchors gain target="_blank", listed old host
            // prefixes in href and src are rewritten to one host, and the '!notruncate' marker is
            // dropped.
            string output = input.Replace("\r\n", "<br />\n")
                .Replace("[[", "<").Replace("]]", ">")
                .Replace("</li>\r\n", "</li>").Replace("<ul>\r\n ", "<ul>").Replace("</ul>\r\n", "</ul>")
                .Trim()
                .Replace("<ol>", "\r\n<ol>").Replace("<ul>", "\r\n<ul>").Replace("</ol>", "\r\n</ol>\r\n").Replace("</ul>", "\r\n</ul>\r\n")
                .Replace("<a href=", "<a target=\"_blank\" href=")
                .Replace("href=\"http://www.old-site.example", "href=\"http://www.author-site.example")
                .Replace("href=\"http://products.old-site.example", "href=\"http://www.author-site.example")
                .Replace("href=\"http://blog.old-site.example", "href=\"http://www.author-site.example")
                .Replace("href=\"http://old-site.example", "href=\"http://www.author-site.example")
                .Replace("href=\"http://www.legacy-site.example", "href=\"http://www.author-site.example")
                .Replace("href=\"http://legacy-site.example", "href=\"http://www.author-site.example")
                .Replace("src=\"http://www.old-site.example", "src=\"http://www.author-site.example")
                .Replace("src=\"http://products.old-site.example", "src=\"http://www.author-site.example")
                .Replace("src=\"http://blog.old-site.example", "src=\"http://www.author-site.example")
                .Replace("src=\"http://old-site.example", "src=\"http://www.author-site.example")
                .Replace("src=\"http://www.legacy-site.example", "src=\"http://www.author-site.example")
                .Replace("src=\"http://legacy-site.example", "src=\"http://www.author-site.example")
                .Replace("Verizon Business", "A Major Telecom")
                .Replace("Verizon", "A Major Telecom")
                .Replace("!notruncate", "")
                .Replace("<li>", "\r\n <li>").Replace("</li>", "</li>\r\n").Replace("</li>\r\n<br />", "</li>\r\n")
                .Replace("\n \r\n ", "\r\n").Replace("</ul><br />\n", "</ul>\r\n").Replace("</ul>\r\n<br />\n<br />\n", "</ul>\r\n\r\n")
                .Trim();

            // A break tag followed by two newlines becomes two break tags. The loop then cuts
            // longer runs down to two, so four tags become three and then two.
            output = output.Replace("<br />\n\n", "<br /><br />");

            while (output.Contains("<br /><br /><br />"))
            {
                output = output.Replace("<br /><br /><br />", "<br /><br />");
            }
            
            return output;
        }
        #endregion

        #region "EXCERPT"

        /// <summary>
        /// The body is lowercased and the marker is removed. Bracket pairs become angle brackets,
        /// and break tags become spaces. A lazy regex then strips each '&lt;...&gt;' tag, so
        /// '&lt;b&gt;hi&lt;/b&gt;' becomes 'hi'.
        /// </summary>
        public static string ExtractExcerpt(string body)
        {
            if (string.IsNullOrEmpty(body)) throw new ArgumentNullException("body");

            int start = 0;
            int end = 0;
            string val = null;

            body = Regex.Replace(body.ToLower().Replace("!notruncate", "").Trim().Replace("[[", "<").Replace("]]", ">").Replace("<br>", " ").Replace("<br />", " "), "<.*?>", "");

            // The loop runs until no double spaces are left, because each pass only halves a run.
            // For example, four spaces become two, then one.
            while (body.Contains("  "))
            {
                body = body.Replace("  ", " ");
            }

            // The excerpt is capped at 255 characters, and shorter bodies are kept whole.
            if (body.Length > 255) body = body.Substring(0, 255);

            start = 0;
            end = 500;
            // End is clamped to the body length so that Substring stays in range. For a
            // 100-character body, val holds all 100 characters.
            if (end > body.Length) end = body.Length;

            val = body.Substring(start, end - start);

            while (end < body.Length && !val.EndsWithAny(new string[] { "<", ">", "[[", "]]" }))
            {
                end++;
                val = body.Substring(start, end - start);

                if (val.EndsWith(">"))
                {
                    end++;
                    val = body.Substring(start, end - start);
                    break;
                }

                if (val.EndsWith("]]"))
                {
                    end = end + 2;
                    val = body.Substring(start, end - start);
                    break;
                }

                if (val.EndsWithAny(new string[] { "<", "[[" }))
                {
                    val = val.Substring(0, val.Length - 1);
                    break;
                }
            }

            val = val.Replace("<b>...</b>", "");
            
            return val;
        }
        #endregion

        public Encoding()
        {
        }
    }
}
