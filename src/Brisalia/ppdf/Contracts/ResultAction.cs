/*
 * Says whether a result unlocks the document; not unlocking is the default.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum ResultAction
    {
        DoNotUnlockDocument = 0,
        UnlockDocument
    }
}
