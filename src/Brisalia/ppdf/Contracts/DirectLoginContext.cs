/*
 * Login request with an API key, username and password, all required, plus an optional account id
 * and application id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    public class DirectLoginContext
    {
        [Required]
        public string ApiKey { get; set; }

        [Required]
        public string Username { get; set; }

        [Required]
        public string Password { get; set; }

        public Guid AccountId { get; set; }

        public string ApplicationId { get; set; }
    }
}
