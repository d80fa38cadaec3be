/*
 * Items that can clone themselves and apply a change set; when Update returns false,
 * SequentialConcurrentCache reloads.
 */
using System.Collections.Concurrent;

namespace Brisalia.Commons.Concurrent
{
    public interface IConcurrentCacheItem<T, ChangeSetT>
    {
        bool Update(ChangeSetT changes);

        T Clone();
    }
}
