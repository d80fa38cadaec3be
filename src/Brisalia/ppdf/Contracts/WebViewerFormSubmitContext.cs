/*
 * Carries a web viewer form submission: the account, doc code, server URL, client app, device and
 * IP, the submit type, and form fields keyed by string.
 */
using System;
using System.Collections.Generic;
using Brisalia.ppdf.Contracts.Injector;

namespace Brisalia.ppdf.Contracts
{
    public class WebViewerFormSubmitContext
    {
        public Guid AccountId { get; set; }
        public string DocCode { get; set; }
        public string ServerBaseUrl { get; set; }
        public string ClientAppName { get; set; }
        public string ClientAppVersion { get; set; }
        public string ClientDeviceId { get; set; }
        public FormSubmitType FormSubmitType { get; set; }
        public Dictionary<string, FormField> FormFields { get; set; }
        public string ClientIpAddress { get; set; }
    }
}
