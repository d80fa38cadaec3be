/*
 * Each enum value is cast to ushort in an Action attribute, so the number, not the name,
 * identifies the action: renaming a member leaves the id unchanged, renumbering changes which
 * action an id selects.
 */
namespace Brisalia.Security.Contracts.VBUS.Api
{
    // Action ids of the VBus request interfaces in this folder ([Action((ushort)...)]); ids are unique within each interface.

    // IAccountService
    public enum GetAccountSettingsOperations : ushort
    {
        /// <summary>
        /// IAccountService uses ids 1 to 4, one enum each; a new action there would take 5.
        /// </summary>
        GetAccountSettings = 1
    }

    public enum GetLocalizationDataOperations : ushort
    {
        GetLocalizationData = 2
    }

    public enum ForceReloadLocalizationCacheOperation : ushort
    {
        ForceReloadLocalizationCache = 3
    }

    public enum ForceReloadAccountsCacheOperation : ushort
    {
        ForceReloadAccountsCache = 4
    }

    // IAclService
    public enum GetTargetUsersForDocumentContextActions : ushort
    {
        /// <summary>
        /// Ids restart at 1 for each interface, so 1 here and 1 in ISessionService are different
        /// actions; an id selects an action only together with its interface.
        /// </summary>
        GetTargetUsersForDocumentContext = 1
    }

    public enum GetUsersByIds : ushort
    {
        /// <summary>
        /// The enum is GetUsersByIds and its member GetUsersByIdsName; casts in the Action
        /// attribute must use these names as they stand.
        /// </summary>
        GetUsersByIdsName = 2
    }

    // IAnalyticsService
    public enum DeleteCubesFolderOperation : ushort
    {
        DeleteCubesFolder = 1
    }

    // IFullPermissionDataService
    public enum GetAllPermissionsForDocsAndFoldersOperation : ushort
    {
        GetAllPermissionsForDocsAndFolders = 1
    }

    // INotificationService
    public enum PostEventOperations : ushort
    {
        /// <summary>
        /// INotificationService spans 1 to 8 across eight enums, so its next free id is 9.
        /// </summary>
        PostEvent = 1
    }

    public enum TestSmtpSettingsOperations : ushort
    {
        TestSmtpSettings = 2
    }

    public enum DefaultSendEmailOperation : ushort
    {
        DefaultSendEmail = 3
    }

    public enum DefaultGenerateAndSendEmailOperation : ushort
    {
        DefaultGenerateAndSendEmail = 4
    }

    public enum SendEmailOperations : ushort
    {
        SendEmail = 5
    }

    public enum GenerateAndSendEmailOperations : ushort
    {
        GenerateAndSendEmail = 6
    }

    public enum OverrideSendEmailOperation : ushort
    {
        OverrideSendEmail = 7
    }

    public enum OverrideGenerateAndSendEmailOperation : ushort
    {
        OverrideGenerateAndSendEmail = 8
    }

    // ISessionService
    public enum CreateSessionOperation : ushort
    {
        CreateSession = 1
    }

    public enum GetSessionInfoOperation : ushort
    {
        GetSessionInfo = 2
    }

    public enum MarkSessionAsValidatedBy2FAOperation : ushort
    {
        MarkSessionAsValidatedBy2FA = 3
    }

    public enum DirectCreateSessionOperation : ushort
    {
        DirectCreateSession = 4
    }

    // ISocialDocumentValidator
    public enum ValidateSocialDocumentOperations : ushort
    {
        ValidateSocialDocument = 1
    }

    // ITwoFAService
    public enum TwoFAServiceHandler2FAActions : ushort
    {
        /// <summary>
        /// This enum holds all three ITwoFAService ids, 1 to 3, where other interfaces have one
        /// enum per action.
        /// </summary>
        GenerateCode = 1,
        VerifyCode = 2,
        VerifyDevice = 3
    }

    // IWebViewerUniqueFileService
    public enum BeginCreateUniqueFileOperations : ushort
    {
        BeginCreateUniqueFile = 1
    }
}
