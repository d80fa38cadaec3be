using System;
using System.Collections.Generic;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Security
{
    /// <summary>
    /// Builds an AuthenticationTokenT from request headers or cookies. Each mapping key is a header
    /// or cookie name, and its value is the name the found value is stored under.
    /// </summary>
    public class GenericTokenExtractor<AuthenticationTokenT> : IAuthenticationTokenExtractor where AuthenticationTokenT : IAuthenticationToken, new()
    {
        private readonly IDictionary<string, string> _mapping;

        public GenericTokenExtractor(IDictionary<string, string> mapping)
        {
            _mapping = mapping;
        }

        public IAuthenticationToken ExtractAuthenticationToken(IRequestContext request)
        {
            var mappedKeys = new Dictionary<string, string>();

            foreach (var kvp in _mapping)
            {
                // A header wins over a cookie of the same name. Names found in neither are left
                // out rather than mapped to null.
                var value = GetFromHeaderOrCookie(kvp.Key, request);
                if (value != null)
                {
                    mappedKeys[kvp.Value] = value;
                }
            }

            try
            {
                // Any failure while converting the collected values is rethrown as
                // InvalidAuthenticationTokenException, keeping the cause as inner exception.
                return mappedKeys.ToObject<AuthenticationTokenT>();
            }
            catch (Exception e)
            {
                throw new InvalidAuthenticationTokenException("Invalid Authentication Token", e);
            }
        }

        private string GetFromHeaderOrCookie(string key, IRequestContext request)
        {
            return request.GetRequestHeader(key) ?? request.GetCookie(key);
        }
    }

    public class InvalidAuthenticationTokenException : AuthenticationException
    {
        public InvalidAuthenticationTokenException(string message) : base(message)
        { }

        public InvalidAuthenticationTokenException(string message, Exception inner) : base(message, inner)
        { }
    }
}
