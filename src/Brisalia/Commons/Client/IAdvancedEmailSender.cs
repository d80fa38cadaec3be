/*
 * Sends a fully built MailMessage, asynchronously with optional cancellation or synchronously.
 */
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;

namespace Brisalia.Commons.Client
{
    public interface IAdvancedEmailSender
    {
        Task SendEmailAsync(MailMessage message, CancellationToken ct = default);
        void SendEmail(MailMessage message);
    }
}
