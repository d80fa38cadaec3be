/*
 * Data sent with a form submission. It holds the account, the document version being opened, the
 * submitted fields in a string-keyed dictionary, and server details. It also holds facts about the
 * client app, device, platform and language, including the events the client logged while offline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    public class FormSubmitContext
    {
        public string Version { get; set; }

        public Guid AccountId { get; set; }

        public FormSubmitDocumentVersion DocVersion { get; set; }

        public FormSubmitType FormSubmitType { get; set; }

        /// <summary>
        /// Keys are strings, and each FormField also carries its own Name; nothing in this class
        /// ties the key to that Name.
        /// </summary>
        public Dictionary<string, FormField> FormFields { get; set; }

        public string ServerBaseUrl { get; set; }

        public string ServerLicenseKey { get; set; }

        public DateTime ServerTime { get; set; }

        public string ClientAppName { get; set; }

        public string ClientAppVersion { get; set; }

        public string ClientDeviceId { get; set; }

        public bool ClientHasOfflineAccess { get; set; }

        public string ClientInjectVersion { get; set; }

        public string ClientIpAddress { get; set; }

        public string ClientLanguage { get; set; }

        public List<OfflineEvent> ClientOfflineEvents { get; set; }

        public bool ClientOutOfBrowser { get; set; }

        public string ClientPlatform { get; set; }

        /// <summary>
        /// IsSilent and IsSameSessionSso are nullable, so "not set" can be told apart from false.
        /// </summary>
        public bool? IsSilent { get; set; }

        public bool? IsSameSessionSso { get; set; }

        public string VersionName { get; set; }

        /// <summary>
        /// Set by the sender; it is not derived from DocVersion here.
        /// </summary>
        public bool IsMostRecentVersion { get; set; }

        public string ClientOperatingSystem { get; set; }

        public string ClientDeviceName { get; set; }
    }
}
