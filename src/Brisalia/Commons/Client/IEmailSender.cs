/*
 * Sends email from a subject, body and recipients, asynchronously with or without a cancellation
 * token, or synchronously; bodies are plain text unless isBodyHtml is set.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Brisalia.Commons.Client
{
    public interface IEmailSender
    {
        Task SendEmailAsync(string subject, string body, IEnumerable<string> recipients, CancellationToken ct, bool isBodyHtml = false);
        Task SendEmailAsync(string subject, string body, IEnumerable<string> recipients, bool isBodyHtml = false);
        void SendEmail(string subject, string body, IEnumerable<string> recipients, bool isBodyHtml = false);
    }
}
