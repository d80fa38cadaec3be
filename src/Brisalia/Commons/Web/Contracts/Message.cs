/*
 * Carries a message key together with named string arguments.
 */
using System.Collections.Generic;

namespace Brisalia.Commons.Web.Contracts
{
    public class Message
    {
        public string Key { get; set; }
        public Dictionary<string, string> Args { get; set; }
    }
}
