/*
 * Declares the MessagePack and JSON wire types for checking documents and for the many credential
 * kinds a client can present. A CheckDocumentsRequest carries an account, a list of
 * DocumentContext entries with their folders, metadata and status, client metadata and one
 * ICredentials value; the response returns a list of CheckDocumentResult plus a success flag and
 * error text. Each credential class answers GetUsername, GetUserId and SetUsername in its own way,
 * and those with token dictionaries also implement ICredentialsHasTokens. Key numbers fix field
 * positions in the serialized array, so they must stay stable between sender and receiver.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using Newtonsoft.Json;
using Brisalia.Auth.Contracts;
using Brisalia.ppdf.Contracts;

namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    /// <summary>
    /// Credentials is typed as the interface, so the concrete credential class decides which
    /// username and user id the request exposes.
    /// </summary>
    [MessagePackObject]
    public class CheckDocumentsRequest
    {
        [Key(0)]
        public Guid AccountId { get; set; }

        [Key(1)]
        public string Version { get; set; }

        [Key(2)]
        public List<DocumentContext> Documents { get; set; }

        [Key(3)]
        public UserClientMetadata UserClient { get; set; }

        [Key(4)]
        public ICredentials Credentials { get; set; }
    }

    /// <summary>
    /// One outcome per check: a validation code and whether protected and source downloads are
    /// allowed.
    /// </summary>
    [MessagePackObject]
    public class CheckDocumentResult
    { 
        [Key(0)]
        public ValidationCode Code { get; set; }

        [Key(1)]
        public bool AllowProtectedDownload { get; set; }

        [Key(2)]
        public bool AllowSourceDownload { get; set; }
    }

    /// <summary>
    /// CheckDocumentResult carries no document identifier, so nothing in an entry itself names the
    /// document it belongs to.
    /// </summary>
    [MessagePackObject]
    public class CheckDocumentsResponse
    {
        [Key(0)]
        public List<CheckDocumentResult> Results { get; set; }

        [Key(1)]
        public bool IsSuccess { get; set; }

        [Key(2)]
        public string ErrorMessage { get; set; }
    }

    [MessagePackObject]
    public class DocumentMetadata
    {
        [Key(0)]
        public string ContentType { get; set; }

        [Key(1)]
        public string Title { get; set; }

        [Key(2)]
        public string VersionName { get; set; }

        [Key(3)]
        public List<WatermarkTemplate> UserSpecificWatermarkTemplates { get; set; }
    }

    [MessagePackObject]
    public class WatermarkTemplate
    {
        [Key(0)]
        public Guid Id { get; set; }

        [Key(1)]
        public string Name { get; set; }

        [Key(2)]
        public string TextTemplate { get; set; }
    }

    [MessagePackObject]
    public class DocumentStatus
    {
        [Key(0)]
        public bool IsActive { get; set; }

        [Key(1)]
        public bool IsMostRecentVersion { get; set; }

        [Key(2)]
        public bool IsMostRecentVersionActive { get; set; }
    }

    /// <summary>
    /// Per-document context sent in a check request; keys 0 to 12 go over MessagePack, while the
    /// two IgnoreMember members below never do.
    /// </summary>
    [MessagePackObject]
    public class DocumentContext
    {
        [Key(0)]
        public List<Guid> FolderPath { get; set; }

        [Key(1)]
        public Guid DocumentId { get; set; }

        [Key(2)]
        public Guid VersionId { get; set; }

        [Key(3)]
        public string DocCode { get; set; }

        [Key(4)]
        public DocumentMetadata Metadata { get; set; }

        [Key(5)]
        public string ExternalKey { get; set; }

        [Key(6)]
        public DocumentStatus Status { get; set; }

        [Key(7)]
        public string Alias { get; set; }

        [Key(8)]
        public string WebViewerUrl { get; set; }

        [Key(9)]
        public DateTime? DeletionDate { get; set; }

        /// <summary>
        /// Keyed by processing step; serialized as a dictionary and also exposed as JSON text
        /// through ProcessInfoString.
        /// </summary>
        [Key(10)]
        public Dictionary<ProcessingStep, ProcessInfo> ProcessInfo { get; set; }

        [Key(11)]
        public DateTime? PublishDate { get; set; }
        [Key(12)]
        public string Authors { get; set; }

        /// <summary>
        /// Computed with Newtonsoft on every read, not stored; a null ProcessInfo yields the text
        /// null.
        /// </summary>
        [IgnoreMember]
        public string ProcessInfoString => JsonConvert.SerializeObject(ProcessInfo);

        /// <summary>
        /// Excluded from the MessagePack payload, so a deserialized DocumentContext has Folders
        /// null until code fills it.
        /// </summary>
        [IgnoreMember]
        public List<FolderContext> Folders { get; set; }

    }

    /// <summary>
    /// Uses public fields; AccountId is carried in MessagePack but left out of Newtonsoft JSON
    /// output.
    /// </summary>
    [MessagePackObject]
    public class FolderContext
    {
        [JsonIgnore]
        [Key(0)]
        public Guid AccountId;

        [Key(1)]
        public Guid Id;
        [Key(2)]
        public string Name;
        [Key(3)]
        public string PortalFolderName;
        [Key(4)]
        public string ExternalKey;
        [Key(5)]
        public string CustomField;
    }

    /// <summary>
    /// Describes the calling client app and device; the same type is reused by the social
    /// validation request.
    /// </summary>
    [MessagePackObject]
    public class UserClientMetadata
    {
        [Key(0)]
        public string AppName { get; set; }

        [Key(1)]
        public string AppVersion { get; set; }

        [Key(2)]
        public string Platform { get; set; }

        [Key(3)]
        public string OperatingSystem { get; set; }

        [Key(4)]
        public string DeviceName { get; set; }

        [Key(5)]
        public string DeviceId { get; set; }

        [Key(6)]
        public bool HasOfflineAccess { get; set; }

        [Key(7)]
        public string InjectVersion { get; set; }

        [Key(8)]
        public string IpAddress { get; set; }

        [Key(9)]
        public string Language { get; set; }

        [Key(10)]
        public bool OutOfBrowser { get; set; }

        [Key(11)]
        public string ServerUrl { get; set; }
    }

    /// <summary>
    /// The Obsolete members keep keys 0 and 2 so Timestamp stays at index 1 and older payloads
    /// still line up; Obsolete only raises compile-time warnings.
    /// </summary>
    [MessagePackObject]
    public class OfflineEvent
    {
        [Obsolete] [Key(0)] public string Name { get; set; }

        [Key(1)] public DateTime Timestamp { get; set; }

        [Obsolete] [Key(2)] public int RemainingOfflineDays { get; set; }
    }

    /// <summary>
    /// Plain username and password; GetUserId always returns null, so this credential identifies
    /// the user only by name.
    /// </summary>
    [MessagePackObject]
    public class UserCredentials : ICredentials
    {
        [Key(0)] public string Username { get; set; }

        /// <summary>
        /// Left out of Newtonsoft JSON output but still written by MessagePack.
        /// </summary>
        [JsonIgnore] [Key(1)] public string Password { get; set; }
        [Key(2)] public bool CaseSensitivePassword { get; set; }
        public string GetUsername()
        {
            return Username;
        }

        public string GetUserId()
        {
            return null;
        }

        public void SetUsername(string username)
        {
            Username = username;
        }
    }
    /// <summary>
    /// Like UserCredentials but with a hashed password and the key it was hashed with;
    /// HashedPassword is hidden from JSON while HashingKey is not.
    /// </summary>
    [MessagePackObject]
    public class HashedUserCredentials : ICredentials
    {
        [Key(0)] public string Username { get; set; }

        [JsonIgnore] [Key(1)] public string HashedPassword { get; set; }

        [Key(2)] public string HashingKey { get; set; }
        [Key(3)] public bool CaseSensitivePassword { get; set; }
        public string GetUsername()
        {
            return Username;
        }

        public string GetUserId()
        {
            return null;
        }

        public void SetUsername(string username)
        {
            Username = username;
        }
    }

    /// <summary>
    /// Both getters return null and SetUsername discards its argument, so only UniqueDocCopyId and
    /// Type carry identity.
    /// </summary>
    [MessagePackObject]
    public class UniqueDocCopyIdToken : ICredentials
    {
        [Key(0)]
        public string UniqueDocCopyId { get; set; }

        [Key(1)]
        public string Type { get; set; }

        public string GetUsername()
        {
            return null;
        }

        public string GetUserId()
        {
            return null;
        }

        public void SetUsername(string username)
        {
        }
    }

    /// <summary>
    /// Keys start at 1, so MessagePack writes index 0 as nil and shifting them would change the
    /// layout; like UniqueDocCopyIdToken it yields no username or user id.
    /// </summary>
    [MessagePackObject]
    public class SsoLiteToken : ICredentials
    {
        [Key(1)]
        public string DeviceId { get; set; }

        [Key(2)]
        public string IpAddress { get; set; }

        public string GetUsername()
        {
            return null;
        }

        public string GetUserId()
        {
            return null;
        }

        public void SetUsername(string username)
        {
        }
    }

    /// <summary>
    /// Username and UserId are returned as stored and SetUsername updates Username; Tokens sits at
    /// key 0 here but at other keys in the other token-bearing classes, so payloads are not
    /// interchangeable between these types.
    /// </summary>
    [MessagePackObject]
    public class WebViewerSso : ICredentials, ICredentialsHasTokens
    {
        [Key(0)]
        public Dictionary<string, string> Tokens { get; set; }

        [Key(1)]
        public WebViewerSessionTokenVerificationType Type { get; set; }

        [Key(2)]
        public string Username { get; set; }

        [Key(3)]
        public string UserId { get; set; }

        public string GetUsername()
        {
            return Username;
        }

        public string GetUserId()
        {
            return UserId;
        }

        public void SetUsername(string username)
        {
            Username = username;
        }
    }

    /// <summary>
    /// SetUsername ignores its argument, so the username stays as deserialized or as set through
    /// the property.
    /// </summary>
    [MessagePackObject]
    public class PrintMeteringUsernameToken : ICredentials, ICredentialsHasTokens
    {
        [Key(0)]
        public string Username { get; set; }

        [Key(1)]
        public Dictionary<string, string> Tokens { get; set; }

        [Key(2)]
        public string UserId { get; set; }

        public string GetUsername()
        {
            return Username;
        }

        public string GetUserId()
        {
            return UserId;
        }

        public void SetUsername(string username)
        {
        }
    }

    /// <summary>
    /// Carries a single Token string beside the Tokens dictionary; unlike the metering and download
    /// tokens, SetUsername here updates Username.
    /// </summary>
    [MessagePackObject]
    public class WebViewerSessionTokenVerification : ICredentials, ICredentialsHasTokens
    {
        [Key(0)]
        public string Token { get; set; }

        [Key(1)]
        public string Username { get; set; }

        [Key(2)]
        public WebViewerSessionTokenVerificationType Type { get; set; }

        [Key(3)]
        public Dictionary<string, string> Tokens { get; set; }

        [Key(4)]
        public string UserId { get; set; }

        public string GetUsername()
        {
            return Username;
        }

        public string GetUserId()
        {
            return UserId;
        }

        public void SetUsername(string username)
        {
            Username = username;
        }
    }

    /// <summary>
    /// Holds a generated unlock code and a document access code next to the user identity;
    /// SetUsername overwrites Username.
    /// </summary>
    [MessagePackObject]
    public class PhoneUnlockToken : ICredentials
    {
        [Key(0)]
        public string Username { get; set; }

        [Key(1)]
        public string UserId { get; set; }

        [Key(2)]
        public string GeneratedUnlockCode { get; set; }

        [Key(3)]
        public string DocumentAccessCode { get; set; }

        public string GetUsername()
        {
            return Username;
        }

        public string GetUserId()
        {
            return UserId;
        }

        public void SetUsername(string username)
        {
            Username = username;
        }
    }

    /// <summary>
    /// Same member layout as PrintMeteringUsernameToken, but SetUsername here does write Username.
    /// </summary>
    [MessagePackObject]
    public class PortalDocumentCheck : ICredentials, ICredentialsHasTokens
    {
        [Key(0)]
        public string Username { get; set; }

        [Key(1)]
        public Dictionary<string, string> Tokens { get; set; }

        [Key(2)]
        public string UserId { get; set; }

        public string GetUsername()
        {
            return Username;
        }

        public string GetUserId()
        {
            return UserId;
        }

        public void SetUsername(string username)
        {
            Username = username;
        }
    }

    /// <summary>
    /// Username plus a numeric verification code; GetUserId always returns null.
    /// </summary>
    [MessagePackObject]
    public class TwoFaUserCredentials : ICredentials
    {
        [Key(0)] public string Username { get; set; }

        [Key(1)] public int VerificationCode { get; set; }

        public string GetUsername()
        {
            return Username;
        }

        public string GetUserId()
        {
            return null;
        }

        public void SetUsername(string username)
        {
            Username = username;
        }
    }

    /// <summary>
    /// SetUsername is a no-op, so the username cannot be replaced through the ICredentials
    /// interface.
    /// </summary>
    [MessagePackObject]
    public class DownloadProtectedUsernameToken : ICredentials, ICredentialsHasTokens
    {
        [Key(0)]
        public string Username { get; set; }

        [Key(1)]
        public Dictionary<string, string> Tokens { get; set; }

        [Key(2)]
        public string UserId { get; set; }

        public string GetUsername()
        {
            return Username;
        }

        public string GetUserId()
        {
            return UserId;
        }

        public void SetUsername(string username)
        {
        }
    }

    /// <summary>
    /// Identical layout to DownloadProtectedUsernameToken; only the target class tells them apart
    /// when deserializing.
    /// </summary>
    [MessagePackObject]
    public class DownloadUniqueUsernameToken : ICredentials, ICredentialsHasTokens
    {
        [Key(0)]
        public string Username { get; set; }

        [Key(1)]
        public Dictionary<string, string> Tokens { get; set; }

        [Key(2)]
        public string UserId { get; set; }

        public string GetUsername()
        {
            return Username;
        }

        public string GetUserId()
        {
            return UserId;
        }

        public void SetUsername(string username)
        {
        }
    }

    /// <summary>
    /// Pairs a group id string with its GroupPermission value, using public fields.
    /// </summary>
    [MessagePackObject]
    public class GroupIdPermissions
    {
        [Key(0)]
        public string Id;
        [Key(1)]
        public GroupPermission Permissions;
    }
}
