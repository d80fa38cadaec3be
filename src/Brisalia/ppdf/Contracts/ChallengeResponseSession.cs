/*
 * Tracks one challenge-response exchange as a client nonce, a server nonce and an expiry set 150
 * seconds after creation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    public class ChallengeResponseSession
    {
        public const int KEY_CHALLENGE_RESPONSE_TIMEOUT_SECONDS = 150;

        /// <summary>
        /// The private constructor sets nothing, leaving the nonces and Expiry at their defaults.
        /// </summary>
        private ChallengeResponseSession()
        {
        }

        public ChallengeResponseSession(Guid clientNonce, Guid serverNonce)
        {
            ClientNonce = clientNonce;
            ServerNonce = serverNonce;
            Expiry = DateTime.UtcNow.AddSeconds(KEY_CHALLENGE_RESPONSE_TIMEOUT_SECONDS);
        }

        [Required]
        public Guid ClientNonce { get; private set; }

        [Required]
        public Guid ServerNonce { get; private set; }

        public DateTime Expiry { get; set; }
    }
}
