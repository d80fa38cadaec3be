/*
 * Email request naming an optional template, a language and a recipient, with the template model
 * passed as a JSON string.
 */
using MessagePack;

namespace NotificationService.Contracts;
[MessagePackObject]
public class EmailOptions
{
    [Key(0)]
    public string? TemplateId;

    [Key(1)]
    public string Language;

    [Key(2)]
    public string To;

    [Key(3)]
    public string? TemplateModelJson;
}
