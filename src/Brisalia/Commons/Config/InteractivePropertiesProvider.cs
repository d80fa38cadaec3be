/*
 * Hands a properties source to a callback. In interactive mode it is a source that prompts on the
 * console for missing values; otherwise it is the wrapped provider, after a check that required
 * properties exist. The console provider is created once and reused, so answers typed during one
 * AskForProperties call serve later calls too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brisalia.Commons;
using Brisalia.Commons.Database;

namespace Brisalia.Commons.Config
{
    public class RequiredPropertyNotFoundException : Exception
    {
        public RequiredPropertyNotFoundException(string message)
            : base(message)
        {
        }
    }

    public class InteractivePropertiesProvider : IInteractivePropertiesProvider
    {
        public bool InteractiveMode { get; set; }

        private IPropertiesProvider _propertiesProvider;
        private ConsolePropertiesProvider _consolePropertiesProvider;

        public InteractivePropertiesProvider(IPropertiesProvider propertiesProvider)
        {
            _propertiesProvider = propertiesProvider;
            _consolePropertiesProvider = new ConsolePropertiesProvider(_propertiesProvider);
        }

        /// <summary>
        /// In interactive mode nothing is checked up front; prompting happens lazily as the
        /// callback reads properties. Otherwise a missing required property throws before the
        /// callback runs.
        /// </summary>
        public void AskForProperties(IEnumerable<Property> properties,
            Action<IPropertiesProvider> onPropertyReceived)
        {
            if (InteractiveMode)
            {
                _consolePropertiesProvider.Properties = properties;
                onPropertyReceived(_consolePropertiesProvider);
                return;
            }

            ValidateRequiredProperties(properties);
            onPropertyReceived(_propertiesProvider);
        }

        private void ValidateRequiredProperties(IEnumerable<Property> properties)
        {
            foreach (var requiredProperty in properties.Where(p => p.IsRequired))
            {
                // Only null counts as missing here, so a required property set to an empty string
                // passes.
                if (_propertiesProvider.GetProperty(requiredProperty.Key) == null)
                {
                    throw new RequiredPropertyNotFoundException($"Could not find property \"{requiredProperty.Key}\".");
                }
            }
        }
    }
}
