/*
 * Finds the account id an HTTP request belongs to.
 */
using System;
using System.Net.Http;

namespace Brisalia.Commons.Security
{
    public interface IRequestAccountProvider
    {
        Guid GetAccountId(HttpRequestMessage httpRequestMessage);
    }
}
