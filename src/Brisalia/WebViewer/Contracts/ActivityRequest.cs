/*
 * Unlock request that adds an Unlocked flag to every field inherited from UnlockRequest.
 */
namespace Brisalia.WebViewer.Contracts
{
    public class ActivityRequest : UnlockRequest
    {
        public bool Unlocked { get; set; }
    }
}
