/*
 * Holds a settable error recipient collection, which stays null until assigned.
 */
using System.Collections.Generic;

namespace Brisalia.Commons.Web
{
    public class DefaultErrorRecipientsProvider : IErrorRecipientsProvider
    {
        public ICollection<string> ErrorRecipients { get; set; }
    }
}
