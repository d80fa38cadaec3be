/*
 * Reports a bulk operation's success count and its error messages.
 */
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts
{
    public class BulkResponse
    {
        public int SuccessCount { get; set; }
        public List<string> ErrorMessages { get; set; }
    }
}
