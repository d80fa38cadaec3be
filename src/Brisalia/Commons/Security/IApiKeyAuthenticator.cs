using System;
using System.Collections.Generic;

namespace Brisalia.Commons.Security
{
    /// <summary>
    /// Distinguish null, an unknown key, from an empty role list when authorising.
    /// </summary>
    public interface IApiKeyAuthenticator
    {
        /// <summary>
        /// If the key is in not in the database, it returns null. 
        /// Otherwise it return list of roles assigned to the API key.
        /// </summary>
        IEnumerable<Role> AuthenticateApiKey(Guid id);
    }
}
