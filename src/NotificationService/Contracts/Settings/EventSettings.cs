using MessagePack;
using System;
using System.Collections.Generic;
using Brisalia.ppdf.Contracts;

namespace NotificationService.Contracts.Settings;
/// <summary>
/// Keys are positions in a MessagePack array and stored settings depend on them. Add new fields
/// after key 6 rather than renumbering.
/// </summary>
[MessagePackObject]
public class EventSettings
{ 
    /// <summary>
    /// Name of the event setting
    /// </summary>
    [Key(0)]
    public string Name;

    /// <summary>
    /// Reference to the target setting id associated with this event setting
    /// </summary>
    [Key(1)]
    public Guid TargetSettings;

    /// <summary>
    /// A list of event names that uses these target settings
    /// </summary>
    [Key(2)]
    public List<string> Events;

    /// <summary>
    /// The entity configuration associated with this event setting
    /// </summary>
    [Key(3)]
    public List<NotificationEntity> Entities;

    /// <summary>
    /// The time to wait before sending out accumulated events
    /// </summary>
    [Key(4)]
    public TimeSpan EventBufferDelay;
    
    /// <summary>
    /// Determines if the delay period should delay the emission of the compiled events.
    /// If this setting is true, then on every new event, the delay time is delayed once more
    /// If this setting is false, then on every new event, the delay time is ignored, and the emission of that email continues
    /// </summary>
    [Key(5)]
    public bool ProlongEventBufferOnEvent;


    /// <summary>
    /// Stored email message settings
    /// </summary>
    [Key(6)]
    public EmailMessageSettings MessageSettings; 
}


/// <summary>
/// Stores the email message templates in both HTML format, and plain-text format
/// </summary>
[MessagePackObject]
public class EmailMessageSettings
{
    /// <summary>
    /// Swapping keys 1 and 2 would silently exchange the plain-text and HTML templates in stored
    /// settings.
    /// </summary>
    [Key(0)]
    public string Subject;

    [Key(1)]
    public string RawTemplate;
    [Key(2)]
    public string HtmlTemplate;


}
