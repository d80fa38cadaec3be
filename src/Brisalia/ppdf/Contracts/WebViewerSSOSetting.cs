/*
 * Stores an account's web viewer single sign-on setup: provider URLs, query and cookie parameters,
 * OAuth credentials, scope and result type, SAML certificate, validation intervals, and login and
 * logout behavior. Each member is serialized with MessagePack under its integer key.
 */
using MessagePack;
using System;
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// With keyAsPropertyName false, each member is written at the array position given by its Key.
    /// The number, not the name, identifies a field in serialized data, so existing keys must keep
    /// their numbers and must not be reused.
    /// </summary>
    [MessagePackObject(false)]
	public class WebViewerSSOSetting
	{
		[Key(0)] public int AccountId { get; set; }
		[Key(1)] public string AuthenticationUrl { get; set; }
		[Key(2)] public string TokenUrl { get; set; }
		[Key(3)] public string UserInfoUrl { get; set; }
		[Key(4)] public bool IsRequired { get; set; }
		[Key(5)] public string AuthenticationFromQueryParam { get; set; }
		[Key(6)] public string QueryParameters { get; set; }
		[Key(7)] public string CookieNames { get; set; }
		[Key(8)] public bool SkipFailedPage { get; set; }
		[Key(9)] public string FailedPageButtonText { get; set; }
		[Key(10)] public int? SessionValidationInterval { get; set; }
		[Key(11)] public int? DocTicketValidationInterval { get; set; }
		[Key(12)] public bool ForceUserByToken { get; set; }
		[Key(13)] public bool RememberMe { get; set; }
		[Key(14)] public string ConsumerKey { get; set; }
		[Key(15)] public string ConsumerSecret { get; set; }
		[Key(16)] public string Scope { get; set; }
		[Key(17)] public string OAuthResultType { get; set; }
		[Key(18)] public string CustomSSOType { get; set; }
		[Key(19)] public string IdentityFieldName { get; set; }
        [Key(20)] public bool AccessTokenInHeader { get; set; }
        [Key(21)] public bool PromptLogin { get; set; }
		[Key(22)] public bool TrustInvalidCertificates { get; set; }
        [Key(23)] public string RedirectAfterLogoutUrl { get; set; }
        [Key(24)] public bool HideLogoutButton { get; set; }
        /// <summary>
        /// Keys 25 and 34 stay declared so no new member takes those positions in already
        /// serialized data.
        /// </summary>
        [Obsolete, Key(25)] public string DO_NOT_USE_3 { get; set; }
        [Key(26)] public string SAMLCertificate { get; set; }
        [Key(27)] public bool ForceAuthentication { get; set; }
        [Key(28)] public Guid Id { get; set; }
        [Key(29)] public string Name { get; set; }
        [Key(30)] public string SignInIcon { get; set; }
        [Key(31)] public string SignInText { get; set; }
        [Key(32)] public bool IsActive { get; set; }
        [Key(33)] public List<string> SsoLevel { get; set; }
        [Obsolete, Key(34)] public int? DO_NOT_USE_4 { get; set; }
        [Key(35)] public string RevokeUrl { get; set; }
        [Key(36)] public bool EnableBotProtection { get; set; }
    }
}
