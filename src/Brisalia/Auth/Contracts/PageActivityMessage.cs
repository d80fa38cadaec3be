/*
 * Plain data message of three integers: a duration, a page and a total page count.
 */
namespace Brisalia.Auth.Contracts
{
    public class PageActivityMessage
    {
        #region Public Properties

        public int Duration { get; set; }

        public int Page { get; set; }

        public int TotalPageCount { get; set; }

        #endregion
    }
}
