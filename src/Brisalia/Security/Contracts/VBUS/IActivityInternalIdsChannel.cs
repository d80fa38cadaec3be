/*
 * Publishes pairings between activity identifiers and their internal numeric ids. The two-argument
 * constructor of ActivityInternalIdsChanged reads external values (Guids and strings) from
 * ActivityIds and assigned int or short ids from ActivityInternalIds. It joins them into one
 * key/value pair per identifier kind. The result is sent through
 * IActivityInternalIdsChannel.Changed and serialized with MessagePack under integer keys 0 to 16.
 * The parameterless constructor serves deserialization.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using Brisalia.Commons.VBUS.Api;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterface]
    public interface IActivityInternalIdsChannel
    {
        /// <summary>
        /// The parameter type resolves to the Activity namespace declared below, inside
        /// Brisalia.Security.Contracts.VBUS.
        /// </summary>
        void Changed(Activity.ActivityInternalIdsChanged ids);
    }
}

namespace Brisalia.Security.Contracts.VBUS.Activity
{
    /// <summary>
    /// Integer MessagePack keys make the serialized form an array ordered by key. Renumbering or
    /// reusing a key changes the layout that existing peers read.
    /// </summary>
    [MessagePackObject]
    public class ActivityInternalIdsChanged
    {
        /// <summary>
        /// MessagePack calls this when deserializing and then fills properties through their
        /// setters. Any property absent from the payload stays null.
        /// </summary>
        [SerializationConstructor]
        public ActivityInternalIdsChanged()
        {
        }

        /// <summary>
        /// Both arguments are dereferenced without checks, so neither may be null. When a pair
        /// cannot be built, the property gets a default pair, not null: (Guid.Empty, 0) for Guid
        /// keys and (null, 0) for string keys.
        /// </summary>
        public ActivityInternalIdsChanged(ActivityIds activityIds, ActivityInternalIds activityInternalIds)
        {
            // Guid entries (Version, Document, GroupingVersion, Account) test only the internal
            // id. Once that is set, the Guid must be set too, because .Value on a null Guid?
            // throws InvalidOperationException. Example: VersionId g with VersionInternalId 42
            // gives (g, 42); VersionInternalId null gives (Guid.Empty, 0) whatever VersionId
            // holds.
            Version = activityInternalIds.VersionInternalId == null ? new KeyValuePair<Guid, int>() : new KeyValuePair<Guid, int>(activityIds.VersionId.Value, activityInternalIds.VersionInternalId.Value);
            Document = activityInternalIds.DocumentInternalId == null ? new KeyValuePair<Guid, int>() : new (activityIds.Document.Value, activityInternalIds.DocumentInternalId.Value);
            GroupingVersion = activityInternalIds.GroupingVersionInternalId == null ? new KeyValuePair<Guid, int>() : new (activityIds.GroupingVersion.Value, activityInternalIds.GroupingVersionInternalId.Value);
            // String entries need both sides. Example: Session "s1" with SessionInternalId 7 gives
            // ("s1", 7), but Session null with SessionInternalId 7 gives (null, 0).
            Session = activityInternalIds.SessionInternalId == null || activityIds.Session == null ? new KeyValuePair<string, int>() : new (activityIds.Session, activityInternalIds.SessionInternalId.Value);
            ReaderId = activityInternalIds.ReaderInternalId == null || activityIds.ReaderId == null ? new KeyValuePair<string, int>() : new (activityIds.ReaderId, activityInternalIds.ReaderInternalId.Value);
            ReaderName = activityInternalIds.ReaderNameInternalId == null || activityIds.ReaderName == null ? new KeyValuePair<string, int>() : new (activityIds.ReaderName, activityInternalIds.ReaderNameInternalId.Value);
            Computer = activityInternalIds.ComputerInternalId == null || activityIds.Computer == null ? new KeyValuePair<string, int>() : new (activityIds.Computer, activityInternalIds.ComputerInternalId.Value);
            FileName = activityInternalIds.FileNameInternalId == null || activityIds.FileName == null ? new KeyValuePair<string, int>() : new (activityIds.FileName, activityInternalIds.FileNameInternalId.Value);
            ErrorTokens = activityInternalIds.ErrorTokensInternalId == null || activityIds.ErrorTokens == null ? new KeyValuePair<string, int>() : new (activityIds.ErrorTokens, activityInternalIds.ErrorTokensInternalId.Value);
            Message = activityInternalIds.MessageInternalId == null || activityIds.Message == null ? new KeyValuePair<string, int>() : new (activityIds.Message, activityInternalIds.MessageInternalId.Value);
            // Account, like Country, ClientApp and ClientOS, carries a short internal id, matching
            // the short? fields of ActivityInternalIds.
            Account = activityInternalIds.AccountInternalId == null ? new KeyValuePair<Guid, short>() : new (activityIds.Account.Value, activityInternalIds.AccountInternalId.Value);
            Country = activityInternalIds.CountryInternalId == null || activityIds.Country == null ? new KeyValuePair<string, short>() : new (activityIds.Country, activityInternalIds.CountryInternalId.Value);
            ClientApp = activityInternalIds.ClientAppInternalId == null || activityIds.ClientApp == null ? new KeyValuePair<string, short>() : new (activityIds.ClientApp, activityInternalIds.ClientAppInternalId.Value);
            ClientAppVersion = activityInternalIds.ClientAppVersionInternalId == null || activityIds.ClientAppVersion == null ? new KeyValuePair<string, int>() : new (activityIds.ClientAppVersion, activityInternalIds.ClientAppVersionInternalId.Value);
            ClientLanguage = activityInternalIds.ClientLanguageInternalId == null || activityIds.ClientLanguage == null ? new KeyValuePair<string, int>() : new (activityIds.ClientLanguage, activityInternalIds.ClientLanguageInternalId.Value);
            ClientOS = activityInternalIds.ClientOSInternalId == null || activityIds.ClientOS == null ? new KeyValuePair<string, short>() : new (activityIds.ClientOS, activityInternalIds.ClientOSInternalId.Value);
            ClientDevice = activityInternalIds.ClientDeviceInternalId == null || activityIds.ClientDevice == null ? new KeyValuePair<string, int>() : new (activityIds.ClientDevice, activityInternalIds.ClientDeviceInternalId.Value);
        }


        /// <summary>
        /// After the two-argument constructor, a pair with a default key and value 0 stands for an
        /// id that was not supplied. Null appears only after the parameterless constructor or an
        /// explicit assignment.
        /// </summary>
        [Key(0)] // Versions
        public KeyValuePair<Guid, int>? Version { get; set; }

        [Key(1)] // Documents
        public KeyValuePair<Guid, int>? Document { get; set; }
        /// <summary>
        /// Pairs ActivityIds.GroupingVersion with GroupingVersionInternalId.
        /// </summary>
        [Key(2)]
        public KeyValuePair<Guid, int>? GroupingVersion { get; set; }

        [Key(3)] // Sessions
        public KeyValuePair<string, int>? Session { get; set; }

        [Key(4)] // ReaderIds
        public KeyValuePair<string, int>? ReaderId { get; set; }

        [Key(5)] // ReaderNames
        public KeyValuePair<string, int>? ReaderName { get; set; }

        [Key(6)] // Computers
        public KeyValuePair<string, int>? Computer { get; set; }

        [Key(7)] // FileNames
        public KeyValuePair<string, int>? FileName { get; set; }

        [Key(8)] // ErrorTokens
        public KeyValuePair<string, int>? ErrorTokens { get; set; }

        [Key(9)] // Messages
        public KeyValuePair<string, int>? Message { get; set; }

        [Key(10)] // Accounts
        public KeyValuePair<Guid, short>? Account { get; set; }

        [Key(11)] // Countries
        public KeyValuePair<string, short>? Country { get; set; }

        [Key(12)] // Client Apps
        public KeyValuePair<string, short>? ClientApp { get; set; }

        [Key(13)] // Client App Versions
        public KeyValuePair<string, int>? ClientAppVersion { get; set; }

        [Key(14)] // Client Languages
        public KeyValuePair<string, int>? ClientLanguage { get; set; }

        [Key(15)] // Client OS
        public KeyValuePair<string, short>? ClientOS { get; set; }

        [Key(16)] // Client Device
        public KeyValuePair<string, int>? ClientDevice { get; set; }
    }

    /// <summary>
    /// Null in any field here makes the matching pair default. The int and short types must match
    /// the value types of the pairs in ActivityInternalIdsChanged, because the constructor assigns
    /// them directly.
    /// </summary>
    public class ActivityInternalIds
    {
        public int? VersionInternalId { get; set; }
        public int? DocumentInternalId { get; set; }
        public int? GroupingVersionInternalId { get; set; }
        public int? SessionInternalId { get; set; }
        public int? ReaderInternalId { get; set; }
        public int? ReaderNameInternalId { get; set; }
        public int? ComputerInternalId { get; set; }
        public int? FileNameInternalId { get; set; }
        public int? ErrorTokensInternalId { get; set; }
        public int? MessageInternalId { get; set; }
        public short? AccountInternalId { get; set; }
        public short? CountryInternalId { get; set; }
        public short? ClientAppInternalId { get; set; }
        public int? ClientAppVersionInternalId { get; set; }
        public int? ClientLanguageInternalId { get; set; }
        public short? ClientOSInternalId { get; set; }
        public int? ClientDeviceInternalId { get; set; }
    }

    /// <summary>
    /// Guids hold the version, document, grouping version and account. Strings hold the other
    /// kinds. A Guid is read only when its internal id is set.
    /// </summary>
    public class ActivityIds
    {
        /// <summary>
        /// id/internalId
        /// </summary>
        public Guid? VersionId { get; set; }
        public string DocCode { get; set; }
        public Guid? Document { get; set; }
        public Guid? GroupingVersion { get; set; }
        public string Session { get; set; }
        public string ReaderId { get; set; }
        public string ReaderName { get; set; }
        public string Computer { get; set; }
        public string FileName { get; set; }
        public string ErrorTokens { get; set; }
        public string Message { get; set; }
        public Guid? Account { get; set; }
        public string Country { get; set; }
        public string ClientApp { get; set; }
        public string ClientAppVersion { get; set; }
        public string ClientLanguage { get; set; }
        public string ClientOS { get; set; }
        public string ClientDevice { get; set; }
    }
}
