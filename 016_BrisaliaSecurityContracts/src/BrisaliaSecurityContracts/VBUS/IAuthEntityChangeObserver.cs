using System.Collections.Generic;
using VBusPInvoke.Api.Attributes;
using Brisalia.Auth.Unlock.Contracts.Structures;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterface]
    public interface IAuthEntityChangeObserver
    {
        void EntityChanged(List<IEntityChangeSet> changeSet);
    }
}
