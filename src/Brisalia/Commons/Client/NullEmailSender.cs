/*
 * An IEmailSender whose methods all return at once without sending: the async overloads hand back
 * an already completed task, so awaiting them never waits, and subject, body, recipients and token
 * are never read.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Brisalia.Commons.Client
{
    /// <summary>
    /// Sends nothing; used when the application runs in local debug mode.
    /// </summary>
    public class NullEmailSender : IEmailSender
    {
        public Task SendEmailAsync(string subject, string body, IEnumerable<string> recipients, CancellationToken ct, bool isBodyHtml = false)
        {
            return Task.FromResult(0);
        }

        public Task SendEmailAsync(string subject, string body, IEnumerable<string> recipients, bool isBodyHtml = false)
        {
            return Task.FromResult(0);
        }

        public void SendEmail(string subject, string body, IEnumerable<string> recipients, bool isBodyHtml = false)
        {
        }
    }
}
