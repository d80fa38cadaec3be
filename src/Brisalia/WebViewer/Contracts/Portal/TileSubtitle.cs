/*
 * Selects which field, if any, a tile subtitle shows; None is zero.
 */
namespace Brisalia.WebViewer.Contracts.Portal
{
    public enum TileSubtitle
    {
        None,
        Tags,
        AddedDate,
        ModifiedDate,
        PublishedDate,
        Authors,
        Description
    }
}
