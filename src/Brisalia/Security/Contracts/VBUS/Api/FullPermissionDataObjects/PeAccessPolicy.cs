/*
 * Named access policy record that carries its DRM limits through the inherited Policy at key 0, so
 * its own keys start at 1.
 */
using System;
using MessagePack;

namespace Brisalia.Security.Contracts.VBUS.Api.FullPermissionDataObjects
{
    [MessagePackObject]
    public class PeAccessPolicy : PeObjectWithDrm
    {
        [Key(1)]
        public Guid Id { get; set; }

        [Key(2)]
        public string AccountId { get; set; }
        
        [Key(3)]
        public string Name { get; set; }
        [Key(4)]
        public string CustomField { get; set; }
    }
}
