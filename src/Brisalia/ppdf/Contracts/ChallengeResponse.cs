/*
 * Carries the server's nonce sent back in a challenge-response exchange.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    public class ChallengeResponse
    {
        [Required]
        public Guid ServerNonce { get; set; }
    }
}
