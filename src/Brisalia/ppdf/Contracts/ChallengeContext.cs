/*
 * Carries the client's nonce that opens a challenge-response exchange.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    public class ChallengeContext
    {
        [Required]
        public Guid ClientNonce { get; set; }
    }
}
