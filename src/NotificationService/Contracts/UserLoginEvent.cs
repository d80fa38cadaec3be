/*
 * Login events share a base that adds the client IP address at key 5; the staff and obsolete
 * super-staff login events add nothing more.
 */
using MessagePack;
using System;

namespace NotificationService.Contracts
{
    [MessagePackObject]
    public abstract class UserLoginEvent : UserEvent
    {
        [Key(5)]
        public string IPAddress { get; set; }
    }


    [MessagePackObject]
    public class StaffUserLoginEvent : UserLoginEvent { }

    [Obsolete]
    [MessagePackObject]
    public class SuperStaffUserLoginEvent : UserLoginEvent { }
}
