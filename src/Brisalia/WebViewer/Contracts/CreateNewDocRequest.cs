/*
 * Request to create a document, naming the external account key and the external version key.
 */
namespace Brisalia.WebViewer.Contracts
{
    public class CreateNewDocRequest
    {
        public string ExternalAccountKey
        {
            get; set;
        }

        public string ExternalVersionKey
        {
            get; set;
        }
    }
}
