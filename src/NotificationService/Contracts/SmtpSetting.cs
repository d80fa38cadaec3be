/*
 * Standalone SMTP connection settings with the same fields as SmtpNotificationTargetSettings but
 * no id or name, so the keys start at 0.
 */
using MessagePack;

namespace NotificationService.Contracts;

[MessagePackObject]
public class SmtpSetting
{
    [Key(0)]
    public string Host;

    [Key(1)]
    public string From;

    [Key(2)]
    public int? Port;

    [Key(3)]
    public bool SSL;

    [Key(4)]
    public bool DefaultCredentials;

    [Key(5)]
    public string Username;

    [Key(6)]
    public string Password;
}
