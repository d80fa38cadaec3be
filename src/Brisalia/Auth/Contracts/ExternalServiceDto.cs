/*
 * Holds a subset of settings with the same names and types as in AccountSettings: activated
 * modules, module settings, unlock timeout and external reader visibility.
 */
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts {
    public class ExternalServiceSettings
    {
        public List<System.Guid> ActivatedModules { get; set; }
        public List<KeyValuePair<string, string>> ModuleSettings { get; set; }
        public int UnlockTimeout { get; set; }
        public bool? ShowExternalReaders { get; set; }
    }
}
