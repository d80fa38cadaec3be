using MessagePack;

namespace Brisalia.Auth.Contracts
{
    /// <summary>
    /// WebViewer settings a DRM policy overrides (AccessPolicy.WebViewerDocPolicyOverride); no caller reads a member yet.
    /// </summary>
    [MessagePackObject]
    public class WebViewerDocPolicy
    {
    }
}
