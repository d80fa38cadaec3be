using System;
using System.Collections.Generic;
using MessagePack;
using Brisalia.Auth.Contracts;
using Brisalia.ppdf.Contracts;
using Brisalia.WebViewer.Contracts.Portal;
using AccountCustomization = Brisalia.ppdf.Contracts.AccountCustomization;

namespace AccountService.Contracts
{

    /// <summary>
    /// Represents all settings of a specific account
    /// </summary>
    [MessagePackObject]
    public class AccountSetting
    {
        /// <summary>
        /// The ID of the account
        /// </summary>
        [Key(0)]
        public Guid Id { get; set; }

        /// <summary>
        /// The legacy internal account ID
        /// </summary>
        [Key(1)]
        public int InternalId { get; set; }

        /// <summary>
        /// The legacy generic account settings
        /// </summary>
        [Key(2)]
        public AccountSettings Settings { get; set; }

        /// <summary>
        /// The legacy SMTP settings
        /// </summary>
        [Key(3)]
        public Dictionary<Guid, SMTPSetting> SmtpSettings{ get; set; }

        /// <summary>
        /// The legacy portal settings
        /// </summary>
        [Key(4)]
        public PortalSettings PortalSettings { get; set; }

        /// <summary>
        /// The style settings of the account
        /// </summary>
        [Key(5)]
        public AccountCustomization AccountCustomization { get; set; }

        /// <summary>
        /// The legacy account settings
        /// </summary>
        [Key(6)]
        public Account Account { get; set; }

        /// <summary>
        /// The SSO (Single Sign-On) settings for Web Viewer
        /// </summary>
        [Key(7)]
        public Dictionary<Guid, WebViewerSSOSetting> WebViewerSsoSettings { get; set; }
  
        /// <summary>
        /// The notification service settings
        /// </summary>
        [Key(8)]
        public Dictionary<Guid, NotificationSetting> NotificationSettings { get; set; }
    }
}
