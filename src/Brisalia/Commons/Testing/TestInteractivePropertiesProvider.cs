/*
 * Answers every property request at once by passing the preset PropertiesProvider to the callback,
 * whatever properties were asked for. An unset provider is passed as null.
 */
using System;
using System.Collections.Generic;
using Brisalia.Commons.Config;
using Brisalia.Commons.Database;

namespace Brisalia.Commons.Testing
{
    public class TestInteractivePropertiesProvider : IInteractivePropertiesProvider
    {
        public IPropertiesProvider PropertiesProvider;

        public void AskForProperties(IEnumerable<Property> properties, Action<Brisalia.Commons.Config.IPropertiesProvider> onPropertyReceived)
        {
            onPropertyReceived(PropertiesProvider);
        }
    }
}
