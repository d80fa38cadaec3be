/*
 * Builds a text report of an exception, extra key/value details and, optionally, its stack trace.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.Commons.Format
{
    public interface IExceptionFormatter
    {
        string FormatException(Exception ex, IEnumerable<KeyValuePair<string, string>> info, bool printStackTrace);
    }
}
