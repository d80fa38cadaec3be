/*
 * Declares a published notification that carries a batch of entity change sets as a list of
 * IEntityChangeSet.
 */
using System.Collections.Generic;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Auth.Unlock.Contracts.Structures;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterface]
    public interface IAuthEntityChangeObserver
    {
        void EntityChanged(List<IEntityChangeSet> changeSet);
    }
}
