/*
 * Pass or fail flag, with an accompanying error message.
 */
using MessagePack;

namespace NotificationService.Contracts;

[MessagePackObject]
public class TestResult
{
    [Key(0)]
    public bool IsOk;

    [Key(1)]
    public string ErrorMessage;
}
