/*
 * Authenticates an API key by checking that it is in a fixed key collection, and gives every
 * accepted key the same role set.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.Commons.Security
{
    public class DefaultApiKeyAuthenticator : IApiKeyAuthenticator
    {
        private readonly ICollection<Guid> _apiKeys;
        private readonly IEnumerable<Role> _roles;

        public DefaultApiKeyAuthenticator(ICollection<Guid> apiKeys, IEnumerable<Role> roles)
        {
            _apiKeys = apiKeys;
            _roles = roles;
        }

        public IEnumerable<Role> AuthenticateApiKey(Guid id)
        {
            // An unknown key throws AuthenticationException naming the key, rather than returning
            // an empty role list.
            if (_apiKeys.Contains(id))
            {
                // The enumerable passed to the constructor is returned itself, not a copy.
                return _roles;
            }

            throw new AuthenticationException($"api key '{id}' is not allowed");
        }
    }
}
