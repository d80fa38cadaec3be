/*
 * Wraps another provider and asks on the console for a key whenever the wrapped provider has no
 * non-empty value for it. The prompt label and whether a value is required come from the
 * Properties list, which must be set before any lookup. Keys absent from that list are treated as
 * required and shown by key. Each answer is cached, so a key is asked for at most once per
 * instance, and Keys lists only the keys that were asked for.
 */
using System.Collections.Generic;
using System.Linq;
using Brisalia.Commons;
using Brisalia.Commons.Database;

namespace Brisalia.Commons.Config
{
    public class ConsolePropertiesProvider : IPropertiesProvider
    {
        private readonly IPropertiesProvider _propertiesProvider;
        public IEnumerable<Property> Properties { get; set; }
        private readonly Dictionary<string, string> _readProperties = new Dictionary<string, string>();

        public ConsolePropertiesProvider(IPropertiesProvider propertiesProvider)
        {
            _propertiesProvider = propertiesProvider;
        }

        public string GetProperty(string key)
        {
            var value = _propertiesProvider.GetProperty(key);
            // TryGetValue runs only when the wrapped value is empty. It overwrites value even on a
            // miss, so a cached answer wins over an empty wrapped value, and a miss leaves value
            // null before prompting.
            if (string.IsNullOrEmpty(value) && !_readProperties.TryGetValue(key, out value))
            {
                var required = true;
                var name = key;
                var property = Properties.FirstOrDefault(a => a.Key == key);
                if (property != null)
                {
                    if (!string.IsNullOrEmpty(property.Label))
                    {
                        name = property.Label;
                    }
                    required = property.IsRequired;
                }
                value = ReadProperty(required, value, name);
                // An optional answer can be null at end of input; it is still cached, so the key
                // is not asked for again.
                _readProperties[key] = value;
            }
            return value;
        }

        public IEnumerable<string> Keys
        {
            get
            {
                return _readProperties.Keys;
            }
        }

        private static string ReadProperty(bool required, string propertyValue, string name)
        {
            if (required)
            {
                propertyValue = ReadRequiredProperty(propertyValue, name);
            }
            else
            {
                propertyValue = ReadOptionalProperty(name);
            }
            return propertyValue;
        }

        private static string ReadOptionalProperty(string name)
        {
            System.Console.WriteLine($"Enter value for property \"{name}\" (optional):");
            return System.Console.ReadLine();
        }

        /// <summary>
        /// Loops until a non-empty line is read, so a required property cannot be skipped with an
        /// empty line. Closed input ends the loop with an EndOfStreamException.
        /// </summary>
        private static string ReadRequiredProperty(string propertyValue, string name)
        {
            while (string.IsNullOrEmpty(propertyValue))
            {
                System.Console.WriteLine($"Enter value for property \"{name}\" (required):");
                propertyValue = System.Console.ReadLine() ?? throw new System.IO.EndOfStreamException($"no value for property \"{name}\": the input has ended");
            }
            return propertyValue;
        }
    }
}
