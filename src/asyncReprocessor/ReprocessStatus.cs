/*
 * Reprocess states; Initial is 0 and so the default value.
 */
namespace asyncReprocessor
{
    public enum ReprocessStatus
    {
        Initial,
        Requested,
        Failed
    }
}
