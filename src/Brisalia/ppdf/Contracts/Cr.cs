/*
 * Holds a server challenge string and machine id, and stamps an expiry 150 seconds from
 * construction that callers cannot change.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class CR
    {
        public CR()
        {
            Expiry = DateTime.UtcNow.AddSeconds(150);
        }

        public string ServerUniqueChallenge { get; set; }
        public DateTime Expiry { get; private set; }
        public string MachineId { get; set; }
    }
}
