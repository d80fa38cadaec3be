/*
 * Each send takes a new SmtpClient from the injected factory and a MailMessage from CreateMessage,
 * and disposes both when the send ends; the overload without a token forwards with
 * CancellationToken.None.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;

namespace Brisalia.Commons.Client
{
    public class SmtpEmailSender : IEmailSender
    {
        private readonly Func<SmtpClient> _smtpClientFactory;

        public string EmailSenderFromAddress { get; set; }

        public SmtpEmailSender(Func<SmtpClient> smtpClientFactory)
        {
            _smtpClientFactory = smtpClientFactory;
        }

        public async Task SendEmailAsync(string subject, string body, IEnumerable<string> recipients, CancellationToken ct, bool isBodyHtml = false)
        {
            using (var smtpClient = _smtpClientFactory())
            using (var message = CreateMessage(subject, body, recipients, isBodyHtml))
            using (ct.Register(smtpClient.SendAsyncCancel))
            {
                // Cancelling ct calls SendAsyncCancel on this client; the usings dispose in
                // reverse order, so the registration is removed before the client is disposed.
                await smtpClient.SendMailAsync(message);
            }
        }

        public Task SendEmailAsync(string subject, string body, IEnumerable<string> recipients, bool isBodyHtml = false)
        {
            return SendEmailAsync(subject, body, recipients, CancellationToken.None, isBodyHtml);
        }

        public void SendEmail(string subject, string body, IEnumerable<string> recipients, bool isBodyHtml = false)
        {
            using (var smtpClient = _smtpClientFactory())
            using (var message = CreateMessage(subject, body, recipients, isBodyHtml))
            {
                smtpClient.Send(message);
            }
        }

        private MailMessage CreateMessage(string subject, string body, IEnumerable<string> recipients, bool isBodyHtml)
        {
            var message = new MailMessage
            {
                Subject = subject,
                Body = body,
                IsBodyHtml = isBodyHtml
            };
            // From is set only when EmailSenderFromAddress is not null; an address MailAddress
            // can't parse throws here, before anything is sent.
            if (EmailSenderFromAddress != null)
            {
                message.From = new MailAddress(EmailSenderFromAddress);
            }

            foreach (var recipient in recipients)
            {
                // MailAddressCollection.Add also takes a comma-separated list in one string; an
                // unparsable recipient throws before the send.
                message.To.Add(recipient);
            }

            return message;
        }
    }
}
