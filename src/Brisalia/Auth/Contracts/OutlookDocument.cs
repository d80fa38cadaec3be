/*
 * Holds a document id, a document code and a return URL, as public fields.
 */
using System;

namespace Brisalia.Auth.Contracts
{
    public class OutlookDocument
    {
        public Guid DocumentId;
        public string DocCode;
        public string BackUrl;
    }
}
