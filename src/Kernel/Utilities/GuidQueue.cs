/*
 * Keeps a shared pool of pre-made GUIDs in a thread-safe queue and hands them out one at a time.
 * Get tops the pool up to 200000 when it finds it empty. Generate can also be called beforehand to
 * fill it.
 */
using IxlaRia.Kernel.Types.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace IxlaRia.Kernel.Utilities
{
    /// <summary>
    /// Generates Queue of GUIDs when idle to help with GUID Performance
    /// </summary>
    internal class GuidQueue
    {
        internal static ConcurrentQueue<Guid> Qid = new ConcurrentQueue<Guid>();

        internal static Guid Get()
        {
            try
            {
                if (Qid.Count == 0) Generate();

                // Another thread can empty the queue between the refill and this dequeue, so a
                // freshly made GUID is the fallback.
                if (Qid.TryDequeue(out Guid guid))
                {
                    return guid;
                }
                else
                {
                    return Guid.NewGuid();
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (AggregateException ex)
            {
                throw new AFException(ex);
            }
        }

        internal static void Generate()
        {
            try
            {
                if (Qid == null) Qid = new ConcurrentQueue<Guid>();
                // Parallel.For excludes its upper bound, so it adds 200000 minus the current
                // count. With 150000 queued, 50000 are added. The index i only sets how many GUIDs
                // are made, and exceptions thrown in the loop body arrive together as an
                // AggregateException.
                if (Qid.Count < 200000)
                {
                    Parallel.For(Qid.Count, 200000, (i) =>
                    {
                        Qid.Enqueue(Guid.NewGuid());
                    });
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (AggregateException ex)
            {
                throw new AFException(ex);
            }
        }
    }
}
