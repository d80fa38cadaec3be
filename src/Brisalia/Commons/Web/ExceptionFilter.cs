using System;
using System.Collections.Generic;
using System.Linq;

namespace Brisalia.Commons.Web
{
    /// <summary>
    /// Matches an exception by its type and, when given, by its message and the url of the request.
    /// exactMatch: the type must be the same (not derived) and message and url must be equal;
    /// otherwise derived types match and message and url only need to contain the given text.
    /// </summary>
    public class ExceptionFilter
    {
        public Type ExceptionType { get; private set; }
        public string Message { get; private set; }
        public string Url { get; private set; }
        public bool ExactMatch { get; private set; }

        /// <summary>
        /// Without exactMatch the filter is exact; a null message or url leaves that part
        /// unchecked.
        /// </summary>
        public ExceptionFilter(Type exceptionType, string message = null, string url = null, bool exactMatch = true)
        {
            ExceptionType = exceptionType;
            Message = message;
            Url = url;
            ExactMatch = exactMatch;
        }

        public bool Check(Type exceptionType, string message, string url)
        {
            // With exactMatch false, a filter for IOException also matches FileNotFoundException.
            var typeMatches = ExactMatch ? exceptionType == ExceptionType : ExceptionType.IsAssignableFrom(exceptionType);
            return typeMatches && IsTextMatch(Message, message) && IsTextMatch(Url, url);
        }

        private bool IsTextMatch(string expected, string actual)
        {
            // No expected text means any value matches, null included.
            if (expected == null)
            {
                return true;
            }

            // Expected text never matches a missing value.
            if (actual == null)
            {
                return false;
            }

            // Both modes ignore case; in loose mode "timeout" matches "Request Timeout".
            return ExactMatch
                ? string.Equals(expected, actual, StringComparison.InvariantCultureIgnoreCase)
                : actual.IndexOf(expected, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }
    }

    /// <summary>
    /// Matches when any filter matches, and an empty group matches nothing. The lock lets filters
    /// be added while checks run.
    /// </summary>
    public class ExceptionFilterGroup
    {
        private readonly List<ExceptionFilter> _filters = new List<ExceptionFilter>();

        public void AddFilter(ExceptionFilter filter)
        {
            lock (_filters)
            {
                _filters.Add(filter);
            }
        }

        public bool Check(Type exceptionType, string message, string url)
        {
            lock (_filters)
            {
                return _filters.Any(filter => filter.Check(exceptionType, message, url));
            }
        }
    }
}
