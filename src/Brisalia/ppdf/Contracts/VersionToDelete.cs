/*
 * Carries the account, version and document ids, year, stored file names and keys needed to find a
 * version's files, as public fields.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class VersionToDelete
    {
        public Guid AccountGuid;
        public Guid VersionGuid;
        public int DocId;
        public int VersionId;
        public int AccountId;
        public int Year;
        public string RawFileName;
        public string OriginalFileName;
        public string ProtectedFileName;
        public string Alias;
        public string LicenseCode;
        public string DocTypeKey;
    }
}
