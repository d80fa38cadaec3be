/*
 * Declares the notification requests: posting events, testing SMTP settings against a target user,
 * and sending email. Email actions come in pairs, one sending a built Email and one, named
 * GenerateAndSend, taking EmailOptions instead. The Default variants take only a
 * NotificationContext, the plain variants also take an SMTP setting id, and the Override variants
 * take an SmtpSetting object with no context.
 */
using NotificationService.Contracts;
using System.Threading;
using System.Threading.Tasks;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Api;
using Brisalia.ppdf.Contracts;

namespace Brisalia.Security.Contracts.VBUS.Api {
    [VBusRequestInterface(IsSingleInstancePerCluster = true)]
    public interface INotificationService {
        [Action((ushort) PostEventOperations.PostEvent)]
        Task<bool> PostEvent(Event @event);
        /// <summary>
        /// This takes SMTPSetting, a different type name from the SmtpSetting used by the Override
        /// actions below.
        /// </summary>
        [Action((ushort) TestSmtpSettingsOperations.TestSmtpSettings)]
        Task<TestResult> TestSmtpSettings(SMTPSetting setting, TargetUser targetUser, CancellationToken ct);

        [Action((ushort)DefaultSendEmailOperation.DefaultSendEmail)]
        Task<bool> DefaultSendEmail(NotificationContext context, Email email);

        [Action((ushort)DefaultGenerateAndSendEmailOperation.DefaultGenerateAndSendEmail)]
        Task<bool> DefaultGenerateAndSendEmail(NotificationContext context, EmailOptions options);

        [Action((ushort)SendEmailOperations.SendEmail)]
        Task<bool> SendEmail(NotificationContext context, Email email, System.Guid smtpSettingId);

        [Action((ushort)GenerateAndSendEmailOperations.GenerateAndSendEmail)]
        Task<bool> GenerateAndSendEmail(NotificationContext context, EmailOptions options, System.Guid smtpSettingId);

        [Action((ushort)OverrideSendEmailOperation.OverrideSendEmail)]
        Task<bool> OverrideSendEmail(Email email, SmtpSetting smtpSetting);

        [Action((ushort)OverrideGenerateAndSendEmailOperation.OverrideGenerateAndSendEmail)]
        Task<bool> OverrideGenerateAndSendEmail(EmailOptions options, SmtpSetting smtpSetting);
    }
}
