/*
 * Identifies a document for one user by username, document code, account id and custom field.
 */
namespace Brisalia.Auth.Contracts
{
    public class UniqueDocumentRequest
    {
        public string Username { get; set; }
        public string DocCode { get; set; }
        public string AccountId { get; set; }
        public string CustomField { get; set; }
    }
}
