/*
 * Keeps one cached item in step with a stream of numbered change sets. Callers buffer updates with
 * BufferUpdate and call FlushUpdateBufferOrReload, which sorts the buffer and applies consecutive
 * updates to a clone of the current item, then publishes the clone with the last applied sequence
 * number; updates after a gap stay queued. A reload through the supplied loader happens when
 * forced, when a gap has lasted at least the given time span, or when an item's Update returns
 * false. During a load, a second queue collects arriving updates, which are replayed onto the
 * loaded item afterwards. _updateMutex guards both queues and each publication, and _reloadMutex
 * lets only one reload run at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using Brisalia.Commons.Concurrent;
using Brisalia.Commons.SteadyClock;
using Common.Logging;

namespace Brisalia.Commons.Cache
{
    public class SequentialConcurrentCache<T, ChangeSetT>
		where T : class, IConcurrentCacheItem<T, ChangeSetT>
    {
        private readonly ILog _log;

        /// <summary>
        /// The item and its sequence number are replaced together as one immutable holder, so
        /// readers of CacheItem never see a half-applied update; volatile makes a new holder
        /// visible to other threads without taking a lock.
        /// </summary>
        private volatile CacheItemHolder _item;
        /// <summary>
        /// Every use of _queue and _itemsReceivedWhileReloading happens under this lock, as does
        /// every replacement of _item during flushes and reloads.
        /// </summary>
        private readonly object _updateMutex = new object();
        private readonly ItemQueue _queue = new ItemQueue();

        /// <summary>
        /// Taken with TryEnter for a whole reload, so a second reload request is skipped instead of
        /// waiting.
        /// </summary>
        private readonly object _reloadMutex = new object();
        /// <summary>
        /// Non-null only while a loader call is running; it collects a copy of each update buffered
        /// during the load so the update can be replayed on the loaded item.
        /// </summary>
        private ItemQueue _itemsReceivedWhileReloading = null;


        public SequentialConcurrentCache(T item, long sequenceNumber)
        {
            _item = new CacheItemHolder(item, sequenceNumber);
            var typeName = typeof(T).Name;
            _log = LogManager.GetLogger("Brisalia.ConcurrentCache[" + typeName + "]");
        }

        public T CacheItem { get { return _item.Item; } }

        /// <summary>
        /// The staleness check reads _item outside the lock, so an update can still become stale
        /// before it is applied; the apply step consumes such items without applying them.
        /// </summary>
        public void BufferUpdate(long sequenceNumber, ChangeSetT changeSet)
        {
            if (sequenceNumber > _item.SequenceNumber)
            {
                lock (_updateMutex)
                {
                    var item = new BufferedItem(sequenceNumber, changeSet);
                    _queue.BufferUpdate(item);
                    // also add to items received while reloading
                    _itemsReceivedWhileReloading?.BufferUpdate(item);
                }

                _log.Debug(m => m("buffering update with sequenceNumber={0}", sequenceNumber));
            }
            else
            {
                _log.Debug(m => m("throwing away update with sequenceNumber={0}", sequenceNumber));
            }
        }

        /// <summary>
        /// Overload for loaders that ignore the ResetContext.
        /// </summary>
        public void FlushUpdateBufferOrReload(TimeSpan timeSpan, Func<KeyValuePair<long, T>> itemLoader, bool forceReload = false)
        {
            FlushUpdateBufferOrReload(timeSpan, ctx => itemLoader(), forceReload);
        }

        /// <summary>
        /// The choice between applying and reloading is made under _updateMutex, but Reload runs
        /// after the lock is released so BufferUpdate can keep queuing while the loader works.
        /// </summary>
        public void FlushUpdateBufferOrReload(TimeSpan timeSpan, Func<ResetContext, KeyValuePair<long, T>> itemLoader, bool forceReload = false)
        {
            var sw = Stopwatch.StartNew();

            if (forceReload)
            {
                Reload("Forced cache reload", itemLoader);
                return;
            }

            ResetContext resetContext = null;
            string cause = null;

            lock (_updateMutex)
            {
                var cacheState = _item;
                var flushedQueue = _queue.Flush();
                // Example: cached sequence 5 and buffer [6, 8]. If 8 has waited at least timeSpan,
                // the cache reloads; otherwise 6 is applied and 8 keeps waiting.
                if (flushedQueue.HasLongStandingOutOfOrderUpdates(cacheState.SequenceNumber, timeSpan))
                {
                    // if the queue has items with gap greater than or equal the timeout, we'll reload
                    _log.Debug(m => m("existing out of order updates triggering cache reset : {0}", string.Join(",", flushedQueue.Items.Select(b => b.SequenceNumber))));

                    cause = "Out of order messages reload";
                }
                else
                {
                    // apply the update buffer in order
                    resetContext = ApplyUpdateBufferInSequence(cacheState, flushedQueue);
                    if (resetContext != null)
                    {
                        cause = "Local updates reload";
                    }
                }
            }

            if (cause != null)
            {
                Reload(cause, itemLoader, resetContext);
            }

            sw.Stop();
            _log.TraceFormat("FlushUpdateBufferOrReload took {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// If another reload already holds _reloadMutex, this request is dropped together with its
        /// cause and reset context. Otherwise loads repeat, up to ten times, while replaying
        /// updates on the loaded item keeps producing a new reset context.
        /// </summary>
        private void Reload(string cause, Func<ResetContext, KeyValuePair<long, T>> itemLoader, ResetContext resetContext = null)
        {
            if (Monitor.TryEnter(_reloadMutex))
            {
                try
                {
                    _log.Info(m => m("{0}: cache reloading started", cause));

                    var p = Stopwatch.StartNew();

                    // repeat reload internal until we have a successfull load
                    ResetContext reloadResetCtx = resetContext;
                    int i = 0;
                    do
                    {
                        _log.InfoFormat("{0}: cache ReloadInternal started: {1}", cause, i);

                        // Each retry hands the previous round's reset context to the loader.
                        reloadResetCtx = ReloadInternal(itemLoader, reloadResetCtx);
                        i++;
                    } while (reloadResetCtx != null && i < 10);

                    _log.InfoFormat("{0}: cache reloading finished with i={1} in {2}", cause, i, p.Elapsed);
                }
                finally
                {
                    Monitor.Exit(_reloadMutex);
                }
            }
            else
            {
                _log.Debug(m => m("{0}: cache reload skipped (already in progress)", cause));
            }
        }

        /// <summary>
        /// Called under _updateMutex; it ends the collection that ReloadInternal started.
        /// </summary>
        private ItemQueue GetItemsReceivedWhileReloadingAndReset()
        {
            var result = _itemsReceivedWhileReloading;
            _itemsReceivedWhileReloading = null;
            return result;
        }

        private ResetContext ReloadInternal(Func<ResetContext, KeyValuePair<long, T>> itemLoader, ResetContext resetContext)
        {
            // the update mutex is aquired only to set the _itemsReceivedWhileReloading to the new queue
            // all the items received from now will be added to both queues
            lock (_updateMutex)
            {
                _itemsReceivedWhileReloading = new ItemQueue();
            }

            // The loader runs without _updateMutex, so updates arriving now go into both queues.
            var loadedItem = itemLoader(resetContext);

            lock (_updateMutex)
            {
                // then return the queue used via 'FlushUpdateBufferOrReload' to its original list and combine it with the previous queue
                var previouslyAddedItems = GetItemsReceivedWhileReloadingAndReset().Flush();

                // Replays on the loaded item itself, which is not yet published; updates numbered
                // at or below loadedItem.Key are consumed as stale.
                var (newResetCtx, newSequence, itemCount) = ApplyLocalUpdatesInSequence(loadedItem.Value, loadedItem.Key, previouslyAddedItems.Items);

                if (previouslyAddedItems.Items.Length > 0)
                {
                    _log.InfoFormat("ReloadInternal: processedItemsCount={0}, flushedQueue.Items.Length={1}, SequenceNumber={2}, loadedItem.Key={3}", itemCount,
                        previouslyAddedItems.Items.Length, newSequence, loadedItem.Key);
                }

                // The updates left in _queue are discarded. Only the unapplied tail of those
                // received during the load is kept, starting at the first gap or after a failed
                // Update.
                _item = new CacheItemHolder(loadedItem.Value, newSequence);
                _queue.Clear();
                _queue.Prepend(itemCount, previouslyAddedItems.Items);

                return newResetCtx;
            }
        }

        /// <summary>
        /// Works on a clone so readers keep the old item until the new holder is swapped in. The
        /// clone is published even when an Update returned false, and its sequence number then
        /// includes that change set.
        /// </summary>
        private ResetContext ApplyUpdateBufferInSequence(CacheItemHolder cacheState, FlushedQueue flushedQueue)
        {
            var updatedItem = cacheState.Item.Clone();

            var (newResetCtx, newSequence, processedItems) = ApplyLocalUpdatesInSequence(updatedItem, cacheState.SequenceNumber, flushedQueue.Items);

            _item = new CacheItemHolder(updatedItem, newSequence);
            _queue.Prepend(processedItems, flushedQueue.Items);

            return newResetCtx;
        }

        /// <summary>
        /// Walks the sorted buffer and returns the reset context, the last sequence reached and how
        /// many items were consumed. Example: sequence 5, buffer [4, 6, 7, 9]. Item 4 is below the
        /// expected 6 and is consumed without applying, 6 and 7 are applied, and 9 exceeds the
        /// expected 8, so the walk stops with (null, 7, 3) and 9 stays queued.
        /// </summary>
        private (ResetContext, long, int) ApplyLocalUpdatesInSequence(T updatedItem, long sequenceNumber, BufferedItem[] buffer)
        {
            ResetContext resetContext = null;
            var currentSequence = sequenceNumber;
            int processedItems = 0;

            int len = buffer.Length;
            for (; processedItems != len; ++processedItems)
            {
                var bufferedItem = buffer[processedItems];

                var sequence = bufferedItem.SequenceNumber;

                var expectedSequence = currentSequence + 1;
                if (expectedSequence == sequence)
                {
                    // - exactly as expected
                    currentSequence = expectedSequence;
                    // A false result from Update ends the walk. The change set counts as consumed
                    // and its number as reached, and the reset context carries the partly updated
                    // item and that change set to the reload.
                    if (!updatedItem.Update(bufferedItem.Data))
                    {
                        // we needed to reset the cache so we have to start from scratch
                        ++processedItems; // we've already consumed this object
                        resetContext = new ResetContext
                        {
                            ClonedItem = updatedItem,
                            ChangeSet = bufferedItem.Data
                        };
                        break;
                    }
                }
                else if (sequence > expectedSequence)
                {
                    // - a gap in the sequence, stop here
                    break;
                }
            }

            if (buffer.Length > 0)
            {
                _log.DebugFormat("ApplyUpdateBufferInSequence: processedItems={0}, flushedQueue.Items.Length={1}, SequenceNumber={2}", processedItems, buffer.Length, currentSequence);
            }

            return (resetContext, currentSequence, processedItems);
        }

        /// <summary>
        /// Given to the loader after an Update returns false; it is null for forced and
        /// out-of-order reloads.
        /// </summary>
        public class ResetContext
        {
            public T ClonedItem;
            public ChangeSetT ChangeSet;
        }

        #region private classes

        private class CacheItemHolder
        {
            public readonly T Item;
            public readonly long SequenceNumber;

            public CacheItemHolder(T item, long sequenceNumber)
            {
                Item = item;
                SequenceNumber = sequenceNumber;
            }
        }

        private class BufferedItem
        {
            /// <summary>
            /// Steady-clock creation time, used to measure how long an out-of-order update has
            /// waited.
            /// </summary>
            public readonly SteadyClockTimePoint Created;
            public readonly long SequenceNumber;
            public readonly ChangeSetT Data;

            public BufferedItem(long sequenceNumber, ChangeSetT data)
            {
                SequenceNumber = sequenceNumber;
                Created = SteadyClockTimePoint.Now();
                Data = data;
            }
        }

        /// <summary>
        /// Has no locking of its own and relies on callers holding _updateMutex.
        /// </summary>
        private class ItemQueue
        {
            private List<BufferedItem> _buffer = new List<BufferedItem>();

            public void BufferUpdate(BufferedItem item)
            {
                _buffer.Add(item);
            }

            /// <summary>
            /// Drops the first skipIndex items and places the rest ahead of the current contents.
            /// Example: items [6, 7, 9] with skipIndex 2 gives [9] followed by the existing buffer.
            /// </summary>
            public void Prepend(int skipIndex, BufferedItem[] items)
            {
                var newBuffer = new List<BufferedItem>(_buffer.Count + (items.Length - skipIndex));
                for (int i = skipIndex, len = items.Length; i < len; i++)
                {
                    newBuffer.Add(items[i]);
                }
                newBuffer.AddRange(_buffer);

                _buffer = newBuffer;
            }

            public FlushedQueue Flush()
            {
                var result = new FlushedQueue(_buffer.ToArray());
                _buffer.Clear();

                return result;
            }

            public void Clear()
            {
                _buffer.Clear();
            }
        }

        private class FlushedQueue
        {
            public readonly BufferedItem[] Items;

            /// <summary>
            /// Sorts the copied array in place by ascending sequence number, which is the order the
            /// apply loop and the gap check require.
            /// </summary>
            public FlushedQueue(BufferedItem[] items)
            {
                Array.Sort(items, (a, b) => a.SequenceNumber.CompareTo(b.SequenceNumber));
                Items = items;
            }

            /// <summary>
            /// The first item whose number is not exactly one more than its predecessor decides by
            /// its age alone, whether it marks a gap, a duplicate or a stale number. Example:
            /// cached 5 and items [6, 8] compare only the age of 8 with timeSpan. An empty or fully
            /// consecutive queue returns false.
            /// </summary>
            public bool HasLongStandingOutOfOrderUpdates(long cacheStateSequenceNumber, TimeSpan timeSpan)
            {
                if (Items.Length == 0)
                {
                    return false;
                }

                var sequence = cacheStateSequenceNumber;

                int len = Items.Length;
                for (int i = 0; i != len; ++i)
                {
                    var itemSequence = Items[i].SequenceNumber;
                    if (itemSequence != sequence + 1)
                    {
                        var elapsed = SteadyClockTimePoint.Now() - Items[i].Created;
                        return elapsed >= timeSpan;
                    }

                    sequence = itemSequence;
                }

                return false;
            }
        }
        #endregion private classes
    }
}
