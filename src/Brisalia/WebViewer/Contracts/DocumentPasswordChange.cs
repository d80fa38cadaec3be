/*
 * Request to replace a document's password. The document is identified by its external key and
 * account id, and the request gives both the old and the new password.
 */
namespace Brisalia.WebViewer.Contracts
{
    public class DocumentPasswordChange
    {
        public string ExternalDocumentKey
        {
            get;
            set;
        }

        public string ExternalAccountId
        {
            get;
            set;
        }

        public string OldPassword
        {
            get;
            set;
        }

        public string NewPassword
        {
            get;
            set;
        }
    }
}
