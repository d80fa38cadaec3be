/*
 * Holds per-account settings: the global access policy id, support link, time zone and date
 * format, SSO mode, activated modules with their key/value settings, password and lockout rules,
 * two-factor options, reader visibility, subscription policy level and corporate licensing.
 * MessagePack serializes it by keys 0 through 20, so each key number must keep its meaning. In
 * JSON, SubscriptionPolicyLevel is written as its enum name rather than as a number.
 */
using MessagePack;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts {
    [MessagePackObject]
    public class AccountSettings
    {
        [Key(0)]
        public Guid? GlobalAccessPolicy { get; set; }
        [Key(1)]
        public Uri SupportURL { get; set; }
        [Key(2)]
        public string Timezone { get; set; }
        [Key(3)]
        public SsoLiteMode SsoLiteMode { get; set; }
        [Key(4)]
        public List<Guid> ActivatedModules { get; set; }
        [Key(5)]
        public List<KeyValuePair<string, string>> ModuleSettings { get; set; }
        [Key(6)]
        public bool ForceNewUsersResetPassword { get; set; }
        [Key(7)]
        public bool DeleteActivityWithUser { get; set; }
        [Key(8)]
        public bool EnforceStrongPassword { get; set; }
        /// <summary>
        /// UnlockTimeout is not nullable and is 0 when unset. The nullable counts below can instead
        /// tell "not set" apart from 0.
        /// </summary>
        [Key(9)]
        public int UnlockTimeout { get; set; }
        [Key(10)]
        public int? ForceUserPwdResetDays { get; set; }
        [Key(11)]
        public int? FailedUserLoginLockoutCount { get; set; }
        [Key(12)]
        public int? PreventUsersReuseLastPasswordCount { get; set; }
        [Key(13)]
        public string DateFormat { get; set; }
        [Key(14)]
        public bool User2faFirstLogin { get; set; }
        [Key(15)]
        public bool User2fa { get; set; }
        [Key(16)]
        public Guid? TwoFaSmtpSettings { get; set; }
        [Key(17)]
        public bool? ShowExternalReaders { get; set; }
        [Key(18)]
        public bool PasswordsMandatory { get; set; }
        [Key(19), JsonConverter(typeof(StringEnumConverter))]
        public SubscriptionPolicyLevel SubscriptionPolicyLevel { get; set; }
        [Key(20)]
        public bool CorporateLicenseEnabled { get; set; }
    }


}
