/*
 * Ways annotations can be shared: by group hierarchy, by DRM policy, own annotations only, or off.
 */
namespace Brisalia.Commons.Web.Contracts
{
    public enum AnnotationSharingType
    {
        GroupHierarchy,
        DrmPolicy,
        Off,
        OnlyOwnAnnotations
    }
}
