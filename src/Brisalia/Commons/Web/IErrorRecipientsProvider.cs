/*
 * Supplies the recipients of error reports.
 */
using System.Collections.Generic;

namespace Brisalia.Commons.Web
{
    public interface IErrorRecipientsProvider
    {
        ICollection<string> ErrorRecipients { get; }
    }
}
