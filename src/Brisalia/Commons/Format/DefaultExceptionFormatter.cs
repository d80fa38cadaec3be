/*
 * Renders the info pairs first, one per line with a blank line after, then the exception and each
 * inner exception with type, message and stack trace. With html set, the whole text is
 * HTML-encoded inside <pre> so it shows as written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace Brisalia.Commons.Format
{
    public static class DefaultExceptionFormatter
    {
        public static string FormatException(Exception ex, ICollection<KeyValuePair<string, string>> info, bool html)
        {
            var text = new StringBuilder();
            if (info != null)
            {
                foreach (var item in info)
                {
                    // An empty key prints the value alone: ("", "x") gives "x", while ("Url",
                    // "/a") gives "Url: /a".
                    text.AppendLine(string.IsNullOrEmpty(item.Key) ? item.Value : item.Key + ": " + item.Value);
                }

                text.AppendLine();
            }

            for (var current = ex; current != null; current = current.InnerException)
            {
                if (current != ex)
                {
                    text.AppendLine("---- Inner exception ----");
                }

                text.AppendLine(current.GetType().FullName + ": " + current.Message);
                text.AppendLine(current.StackTrace);
            }

            if (!html)
            {
                return text.ToString();
            }

            return "<pre>" + HttpUtility.HtmlEncode(text.ToString()) + "</pre>";
        }
    }
}
