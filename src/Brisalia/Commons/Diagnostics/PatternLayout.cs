/*
 * Extends the log4net pattern layout with a request conversion pattern that writes per-request
 * properties from Web.RequestLoggingContext. With an option it writes one property's value;
 * without one it writes the whole dictionary.
 */
using log4net.Util;
using System.Collections.Generic;
using System.IO;

namespace Brisalia.Commons.Diagnostics
{
    public class PatternLayout : log4net.Layout.PatternLayout
    {
        /// <summary>
        /// Used when no request properties exist, so the output is an empty dictionary. It is only
        /// read, never written.
        /// </summary>
        private static readonly Dictionary<string, string> NULL_DICTIONARY = new Dictionary<string, string>(0);

        public PatternLayout()
        {
            AddConverter("request", typeof(RequestScopePropertyConvertor));
        }
        
        private class RequestScopePropertyConvertor : PatternConverter
        {
            protected override void Convert(TextWriter writer, object state)
            {
                Dictionary<string, string> properties = Web.RequestLoggingContext.Properties;
                if (properties == null)
                {
                    properties = NULL_DICTIONARY;
                }
                if (Option != null)
                {
                    // A missing key leaves str null, and that null is what gets written.
                    properties.TryGetValue(Option, out string str);
                    WriteObject(writer, null, str);
                    return;
                }
                WriteDictionary(writer, null, properties);
            }
        }
    }
}
