/*
 * Static lists of PDF app ids and PDF app names.
 */
namespace Brisalia.ppdf.Contracts
{
    public static class SupportedPdfApps
    {
        /// <summary>
        /// The two arrays differ in length, five and three, so a position in one does not match the
        /// same position in the other.
        /// </summary>
        public static string[] Ids = { "Exchange", "Exchange-Pro", "Adobe Pro", "Reader", "PDF-XChange" };
        public static string[] Names = { "Adobe Reader DC", "Acrobat DC", "PDF-XChange" };
    }
}
