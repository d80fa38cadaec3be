/*
 * Enqueue only adds to a BlockingCollection; a background thread started by the constructor takes
 * the items in order and passes each to the consumer, one at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Common.Logging;

namespace Brisalia.Commons.Concurrent
{
    /// <summary>
    /// Queue consumed in order by one background thread; Dispose lets the queued items finish, then stops the thread.
    /// </summary>
    public class ConsumerQueue<T> : IDisposable
    {
        private readonly BlockingCollection<T> _queue = new BlockingCollection<T>();
        private readonly Action<T> _consumer;
        private readonly Thread _thread;
        private readonly ILog _log = LogManager.GetLogger<ConsumerQueue<T>>();

        public ConsumerQueue(string name, Action<T> consumer)
        {
            _consumer = consumer;
            _thread = new Thread(Consume) { Name = name, IsBackground = true };
            _thread.Start();
        }

        public void Enqueue(T item)
        {
            // Throws InvalidOperationException after Dispose, because CompleteAdding has been
            // called.
            _queue.Add(item);
        }

        private void Consume()
        {
            // Blocks while the queue is empty; the loop ends only after CompleteAdding, once every
            // queued item was taken.
            foreach (var item in _queue.GetConsumingEnumerable())
            {
                try
                {
                    _consumer(item);
                }
                catch (Exception e)
                {
                    // Catching here keeps one failing item from ending the thread (and, unhandled,
                    // the process), which would stop all later items.
                    _log.Error("consumer queue " + _thread.Name + " failed to process an item", e);
                }
            }
        }

        public void Dispose()
        {
            _queue.CompleteAdding();
            // Joining from the consumer thread itself, such as a consumer that disposes its own
            // queue, would wait on itself forever.
            if (Thread.CurrentThread != _thread)
            {
                _thread.Join();
            }
        }
    }
}
