/*
 * User event for denied access that adds the validation code and description behind the denial,
 * plus the document context involved.
 */
using MessagePack;
using Brisalia.Auth.Unlock.Contracts.Structures;

namespace NotificationService.Contracts;
[MessagePackObject]
public class UserAccessDeniedEvent : UserEvent
{
    [Key(5)]
    public ValidationResult Result { get; set; }

    [Key(6)]
    public DocumentContext DocumentContext { get; set; }
}

[MessagePackObject]
public class ValidationResult
{
    [Key(0)]
    public string ValidationCode;

    [Key(1)]
    public string Description;
}
