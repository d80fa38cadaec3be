/*
 * Client side of a response step: a nonce, a hash, a username and an application id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    public class ResponseContext
    {
        public Guid ClientNonce { get; set; }

        public string ClientHash { get; set; }

        public string UserName { get; set; }

        public string ApplicationId { get; set; }
    }
}
