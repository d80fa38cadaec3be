/*
 * MessagePack email with subject, recipient, and plain-text and HTML bodies at keys 0 to 3.
 */
using MessagePack;

namespace NotificationService.Contracts;

[MessagePackObject]
public class Email
{
    [Key(0)]
    public string Subject;

    [Key(1)]
    public string To;

    [Key(2)]
    public string RawBody;

    [Key(3)]
    public string HtmlBody;
}
