/*
 * Exercises several Commons types through their observable results. These are a sequential cache
 * that applies numbered change sets and reloads, a folder-backed message queue replayed by a later
 * instance, two-way dictionaries with and without dates, a three-key dictionary with a MessagePack
 * round trip, and keys built from account-based ids. Numbers is the cache item: it records each
 * accepted change and refuses negative ones, which is how the cache test forces a reload. Loader
 * supplies the reloaded state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Brisalia.Commons.Cache;
using Brisalia.Commons.Concurrent;
using Brisalia.Commons.Dictionary;
using Brisalia.Commons.SteadyClock;
using MessagePack;
using NUnit.Framework;

namespace Brisalia.Tests.Commons
{
    [TestFixture]
    public class ConcurrentTests
    {
        private class Numbers : IConcurrentCacheItem<Numbers, int>
        {
            public readonly List<int> Values = new List<int>();

            public bool Update(int changes)
            {
                // A negative change is refused and leaves Values as it was; the cache test uses -1
                // and -2 to make an update fail.
                if (changes < 0)
                {
                    return false;
                }
                Values.Add(changes);
                return true;
            }

            public Numbers Clone()
            {
                // The clone gets its own list holding the same numbers.
                var clone = new Numbers();
                clone.Values.AddRange(Values);
                return clone;
            }
        }

        private class Loader : IValueLoader<Numbers>
        {
            /// <summary>
            /// Every reload yields the single value 100, which shows the item was replaced rather
            /// than updated.
            /// </summary>
            public Numbers LoadValue() => new Numbers { Values = { 100 } };
        }

        [Test]
        public void KeepsCacheCurrentFromNumberedChangeSetsAndReloadsOnGap()
        {
            // The 10 acts as the last applied change set: the buffered update 10 is skipped, so
            // the first flush gives [1, 2], not [0, 1, 2], with 12 applied after 11 though it was
            // buffered first.
            var cache = new SequentialConcurrentCache<Numbers, int>(new Numbers(), 10);
            var loads = new List<SequentialConcurrentCache<Numbers, int>.ResetContext>();
            var loader = new Loader().Convert<Numbers, Numbers>(n => n);
            // Records each context and answers with the change set number the reloaded item stands
            // at: 20 for a reload without a context, 21 otherwise.
            Func<SequentialConcurrentCache<Numbers, int>.ResetContext, KeyValuePair<long, Numbers>> reload = context =>
            {
                loads.Add(context);
                if (context?.ChangeSet == -1)
                {
                    cache.BufferUpdate(22, -2); // arrives while reloading and resets the cache once more
                }
                return new KeyValuePair<long, Numbers>(context == null ? 20 : 21, loader.LoadValue());
            };

            cache.BufferUpdate(12, 2);
            cache.BufferUpdate(10, 0);
            cache.BufferUpdate(11, 1);
            cache.FlushUpdateBufferOrReload(TimeSpan.FromMinutes(1), reload);
            CollectionAssert.AreEqual(new[] { 1, 2 }, cache.CacheItem.Values);

            // 14 leaves a gap after 12, and under a one-minute limit the flush keeps waiting for
            // 13, neither applying 14 nor reloading.
            cache.BufferUpdate(14, 4);
            cache.FlushUpdateBufferOrReload(TimeSpan.FromMinutes(1), reload);
            CollectionAssert.AreEqual(new[] { 1, 2 }, cache.CacheItem.Values);
            Assert.IsEmpty(loads);

            // With a zero limit the gap is given up: reload runs with a null context, and Values
            // becomes [100] at change set 20.
            cache.FlushUpdateBufferOrReload(TimeSpan.Zero, reload);
            CollectionAssert.AreEqual(new[] { 100 }, cache.CacheItem.Values);
            Assert.IsNull(loads.Single());

            // 21 follows 20, but its change -1 is refused and triggers a reload with ChangeSet -1.
            // The update 22 buffered during that reload follows the returned 21 and is refused in
            // turn, so a second reload with -2 follows.
            cache.BufferUpdate(21, -1);
            cache.FlushUpdateBufferOrReload(TimeSpan.FromMinutes(1), reload);
            CollectionAssert.AreEqual(new[] { -1, -2 }, loads.Skip(1).Select(context => context.ChangeSet));
            CollectionAssert.AreEqual(new[] { 100 }, cache.CacheItem.Values);

            var start = SteadyClockTimePoint.Now();
            Thread.Sleep(20);
            // At least 15 ms must show after a 20 ms sleep, which leaves 5 ms of slack.
            Assert.That(SteadyClockTimePoint.Now() - start, Is.GreaterThanOrEqualTo(TimeSpan.FromMilliseconds(15)));
        }

        [Test]
        public void ReplaysStoredMessagesAfterRestart()
        {
            var folder = Path.Combine(Path.GetTempPath(), "commons-queue-" + Guid.NewGuid().ToString("N"));
            try
            {
                var before = new FileSystemQueue(folder);
                var first = before.Store(Encoding.UTF8.GetBytes("one"));
                before.Store(Encoding.UTF8.GetBytes("two"));
                before.Remove(first);
                before.Store(Encoding.UTF8.GetBytes("three"));
                // The instance that stored the messages replays none of them; only a new instance
                // on the same folder does.
                Assert.IsEmpty(before.LoadReplayData());

                Thread.Sleep(1100);
                var after = new FileSystemQueue(folder);
                var replayed = after.LoadReplayData().ToList();

                // The removed "one" is not replayed, and "two" and "three" come back in the order
                // stored.
                CollectionAssert.AreEqual(new[] { "two", "three" }, replayed.Select(r => Encoding.UTF8.GetString(r.Value)));
                after.Remove(replayed[0].Key);
                // The removal made through the second instance lasts, so a third instance replays
                // only one message.
                Assert.AreEqual(1, new FileSystemQueue(folder).LoadReplayData().Count());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Test]
        public void TwoWayMapsFollowUpdatesAndRemovals()
        {
            // Both implementations must pass the same checks on how keys and values pin each
            // other.
            foreach (var map in new IConcurrentTwoWayDictionary<string, int>[] { new ConcurrentTwoWayDictionary<string, int>(), new DatedConcurrentTwoWayDictionary<string, int>() })
            {
                Assert.IsTrue(map.TryAdd("a", 1));
                Assert.IsFalse(map.TryAdd("a", 2));
                map.AddOrUpdate("a", 3);
                // AddOrUpdate moved "a" to 3, so the old value 1 no longer maps back to it.
                Assert.IsFalse(map.TryGetKeyByValue(1, out _));
                Assert.IsTrue(map.TryGetKeyByValue(3, out var key) && key == "a");
                Assert.IsTrue(map.TryRemoveByValue(3));
                // Removing by value removes the key as well.
                Assert.IsFalse(map.TryGetValueByKey("a", out _));

                Assert.IsTrue(map.TryAdd("b", 5));
                // Values are unique too: 5 already belongs to "b", so "c" is refused.
                Assert.IsFalse(map.TryAdd("c", 5));
                Assert.IsFalse(map.TryGetValueByKey("c", out _));
                // AddOrUpdate takes the value 5 from "b", which drops "b" entirely.
                map.AddOrUpdate("d", 5);
                Assert.IsFalse(map.TryGetValueByKey("b", out _));
                Assert.IsTrue(map.TryRemoveByKey("d") && !map.TryGetKeyByValue(5, out _));
            }

            var dated = new DatedConcurrentTwoWayDictionary<string, int>();
            dated.TryAdd("old", 1);
            Thread.Sleep(20);
            // The entry is about 20 ms old, past the 10 ms limit, so Clean must remove it in both
            // directions.
            dated.Clean(TimeSpan.FromMilliseconds(10));
            Assert.IsFalse(dated.TryGetValueByKey("old", out _));
            Assert.IsFalse(dated.TryGetKeyByValue(1, out _));
        }

        [Test]
        public void IndexesByThreeKeysAndAccountBasedIds()
        {
            var items = new List<string> { "alpha", "beta" };
            // Keys are the first letter, the length, and the upper-cased word or null for "beta",
            // so "alpha" is a/5/ALPHA and "beta" is b/4/null.
            var dictionary = new TripleKeyDictionary<string, int, string, string>(items, s => s.Substring(0, 1), s => s.Length, s => s == "beta" ? null : s.ToUpper());
            Assert.AreEqual("beta", dictionary.GetByKey1("b"));
            Assert.AreEqual("alpha", dictionary.GetByKey3("ALPHA"));
            // Refused because the second key, 5, already belongs to "alpha". With 6 the add
            // succeeds even though its third key is null like that of "beta", so null third keys
            // do not clash.
            Assert.IsFalse(dictionary.TryAdd("g", 5, null, "gamma"));
            Assert.IsTrue(dictionary.TryAdd("g", 6, null, "gamma2"));
            // The copy made by the MessagePack round trip must still find the added entry by its
            // second key.
            var copy = MessagePackSerializer.Deserialize<TripleKeyDictionary<string, int, string, string>>(MessagePackSerializer.Serialize(dictionary));
            Assert.AreEqual("gamma2", copy.GetByKey2(6));

            var account = Guid.NewGuid();
            var id = Guid.NewGuid();
            var byGuid = new AccountBasedId { AccountId = account, Id = id.ToString() };
            // An Id that parses as a GUID must give the same key as building it from that GUID
            // directly.
            Assert.AreEqual(AccountBasedIdExtensions.CreateKeyFromGuid(account, id), byGuid.GetKeyFromId());
            // Keys built separately from equal ids must match in a HashSet, and a different Id
            // must not.
            var keys = new HashSet<ByteArrayKey> { new AccountBasedId { AccountId = account, Id = "x" }.GetKeyFromId() };
            Assert.IsTrue(keys.Contains(new AccountBasedId { AccountId = account, Id = "x" }.GetKeyFromId()));
            Assert.IsFalse(keys.Contains(new AccountBasedId { AccountId = account, Id = "y" }.GetKeyFromId()));
        }
    }
}
