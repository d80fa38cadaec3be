/*
 * MessagePack contracts for notifications. NotificationSetting ties a name, event names and target
 * entities, with a type and subtype, to an EmailSetting or an ApiSetting. EmailSetting refers to
 * an SMTPSetting by its Guid and holds a subject, an interval and templates. SMTPSetting holds the
 * host, port, sender, SSL choice and credentials.
 */
using MessagePack;
using System;
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// Each class in this file is written as an array indexed by Key number, so keep the numbers
    /// stable and give new members new numbers so that stored data still reads.
    /// </summary>
    [MessagePackObject]
    public class NotificationEntity
    {
        [Key(0)]
        public string Id { get; set; }

        [Key(1)]
        public string Name { get; set; }

        [Key(2)]
        public NotificationEntityType Type { get; set; }

        [Key(3)]
        public string Email { get; set; }
    }

    [MessagePackObject]
    public class EmailSetting
    {
        [Key(0)]
        public int Interval { get; set; }

        [Key(1)]
        public string Subject { get; set; }

        /// <summary>
        /// Holds only the Guid of an SMTPSetting, not the setting object itself.
        /// </summary>
        [Key(2)]
        public Guid SMTPSettingId { get; set; }

        [Key(3)]
        public string RawTemplate { get; set; }

        [Key(4)]
        public string HtmlTemplate { get; set; }
    }

    [MessagePackObject]
    public class ApiSetting
    {
        [Key(0)]
        public string Url { get; set; }
    }

    [MessagePackObject]
    public class NotificationSetting
    {
        [Key(0)]
        public Guid Id { get; set; }

        [Key(1)]
        public string Name { get; set; }

        [Key(2)]
        public IEnumerable<string> Events { get; set; }

        [Key(3)]
        public IEnumerable<NotificationEntity> Entities { get; set; }

        [Key(4)]
        public NotificationType Type { get; set; }

        [Key(5)]
        public NotificationSubType SubType { get; set; }

        /// <summary>
        /// EmailSetting and ApiSetting can both be set; nothing in this class ties the choice
        /// between them to Type.
        /// </summary>
        [Key(6)]
        public EmailSetting EmailSetting { get; set; }

        [Key(7)]
        public ApiSetting ApiSetting { get; set; }
    }

    [MessagePackObject]
    public class SMTPSetting
    {
        [Key(0)]
        public Guid Id { get; set; }

        [Key(1)]
        public string Name { get; set; }

        [Key(2)]
        public string Host { get; set; }

        /// <summary>
        /// Null leaves the port unset.
        /// </summary>
        [Key(3)]
        public int? Port { get; set; }

        [Key(4)]
        public string From { get; set; }

        [Key(5)]
        public bool SSL { get; set; }

        [Key(6)]
        public bool DefaultCredentials { get; set; }

        [Key(7)]
        public string Username { get; set; }

        [Key(8)]
        public string Password { get; set; }
    }
}
