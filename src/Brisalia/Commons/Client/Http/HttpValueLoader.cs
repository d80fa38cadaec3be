/*
 * Loads a cached value of type T over HTTP from a fixed URI with a fixed set of headers.
 */
using System;
using System.Collections.Generic;
using Brisalia.Commons.Cache;

namespace Brisalia.Commons.Client.Http
{
    public class HttpValueLoader<T> : IValueLoader<T>
    {
        private readonly Uri _uri;
        private readonly IEnumerable<KeyValuePair<string, string>> _headers;

        public HttpValueLoader(Uri uri, IEnumerable<KeyValuePair<string, string>> headers)
        {
            _uri = uri;
            _headers = headers;
        }

        public T LoadValue()
        {
            // Every call sends a new request, passing the stored headers unchanged and null as the
            // second argument.
            return Http.GetForJsonSync<T>(_uri, null, _headers);
        }
    }
}
