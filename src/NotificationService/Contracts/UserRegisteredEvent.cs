/*
 * Three user events with no added fields; their union tags alone distinguish registration, first
 * portal login and portal login.
 */
using MessagePack;

namespace NotificationService.Contracts;

[MessagePackObject]
public class NewUserRegisteredEvent : UserEvent { }


[MessagePackObject]
public class PortalUserFirstLoginEvent : UserEvent { }


[MessagePackObject]
public class PortalUserLoginEvent : UserEvent { }
