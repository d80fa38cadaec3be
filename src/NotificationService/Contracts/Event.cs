/*
 * Root of the MessagePack event hierarchy, where every event shares an id, account, time and
 * source at keys 0 to 3, and the Union attributes let Event be serialized and read back as its
 * concrete type.
 */
using MessagePack;
using System;

namespace NotificationService.Contracts;
/// <summary>
/// Each tag is written into the serialized data, so reassigning one would make existing messages
/// decode as a different event type.
/// </summary>
[Union(0, typeof(DocumentProcessedEvent))]
[Union(1, typeof(DocumentProcessingFailedEvent))]
[Union(2, typeof(UserAccessDeniedEvent))]
[Union(3, typeof(NewUserRegisteredEvent))]
[Union(4, typeof(ExternalApiFailedEvent))]
[Union(5, typeof(StaffUserLoginEvent))]
[Union(6, typeof(SuperStaffUserLoginEvent))]
[Union(7, typeof(PortalUserFirstLoginEvent))]
[Union(8, typeof(PortalUserLoginEvent))]
[MessagePackObject]
public abstract class Event
{
    [Key(0)]
    public Guid EventId { get; set; }

    [Key(1)]
    public Guid AccountId { get; set; }

    [Key(2)]
    public DateTime Time { get; set; }

    [Key(3)]
    public string Source { get; set; }

    /// <summary>
    /// Returns the runtime type name, for example "StaffUserLoginEvent" rather than "Event".
    /// </summary>
    public string GetName() => GetType().Name;
}
