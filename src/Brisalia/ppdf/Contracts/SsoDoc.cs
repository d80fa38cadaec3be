namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// A document reference and the username it is opened for through single sign-on.
    /// </summary>
    public class SsoPdfDoc
    {
        public string DocCode { get; set; }

        public string ExternalKey { get; set; }

        public string Username { get; set; }
    }
}
