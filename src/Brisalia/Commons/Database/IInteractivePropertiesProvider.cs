/*
 * Asks for the given properties and passes the answers to the callback as a properties provider.
 */
using System.Collections.Generic;
using Brisalia.Commons.Config;

namespace Brisalia.Commons.Database
{
    public interface IInteractivePropertiesProvider
    {
        void AskForProperties(IEnumerable<Property> properties, System.Action<IPropertiesProvider> onPropertyReceived);
    }
}
