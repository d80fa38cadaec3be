/*
 * Carries a form submission's outcome as public fields: an optional result action, a message, a
 * URL and an offline duration.
 */
using System;

using Brisalia.ppdf.Contracts;

namespace Brisalia.Auth.Contracts
{
    public class FormSubmitResponse
    {
        public ResultAction? Result;
        public string        Message;
        public string        Url;
        public TimeSpan      OfflineDuration;
    }
}
