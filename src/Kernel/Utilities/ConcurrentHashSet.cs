/*
 * Wraps a HashSet so several threads can use it at once. Contains, Count and the two copy methods
 * share a read lock, while Add, Remove and Clear each take the write lock exclusively. Each method
 * enters the lock inside its try block and leaves it in finally only if the lock is actually held.
 * That way an exception thrown while entering does not lead to exiting a lock that was never
 * taken. All members are internal except Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace IxlaRia.Kernel.Utilities
{
    /// <summary>
    /// A thread-safe wrapper for HashSet
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class ConcurrentHashSet<T> : IDisposable
    {
        /// <summary>
        /// Recursion is allowed, so a thread that already holds the lock can enter it again without
        /// a LockRecursionException.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// Every access to this set happens under _lock, because the HashSet itself is not
        /// thread-safe.
        /// </summary>
        private readonly HashSet<T> _hashSet = new HashSet<T>();

        internal bool Add(T item)
        {
            try
            {
                _lock.EnterWriteLock();
                // Returns false and leaves the set unchanged when the item is already present.
                return _hashSet.Add(item);
            }
            finally
            {
                if (_lock.IsWriteLockHeld) _lock.ExitWriteLock();
            }
        }

        internal void Clear()
        {
            try
            {
                _lock.EnterWriteLock();
                _hashSet.Clear();
            }
            finally
            {
                if (_lock.IsWriteLockHeld) _lock.ExitWriteLock();
            }
        }

        internal bool Contains(T item)
        {
            try
            {
                _lock.EnterReadLock();
                // Several readers can run Contains at the same time, since only writers need
                // exclusive access.
                return _hashSet.Contains(item);
            }
            finally
            {
                if (_lock.IsReadLockHeld) _lock.ExitReadLock();
            }
        }

        internal bool Remove(T item)
        {
            try
            {
                _lock.EnterWriteLock();
                return _hashSet.Remove(item);
            }
            finally
            {
                if (_lock.IsWriteLockHeld) _lock.ExitWriteLock();
            }
        }

        internal int Count
        {
            get
            {
                try
                {
                    _lock.EnterReadLock();
                    // The count can change as soon as the read lock is released, so the caller
                    // gets a snapshot.
                    return _hashSet.Count;
                }
                finally
                {
                    if (_lock.IsReadLockHeld) _lock.ExitReadLock();
                }
            }
        }

        internal ConcurrentQueue<T> ToQueue()
        {
            ConcurrentQueue<T> q = new ConcurrentQueue<T>();
            // Both this and ToList hold the read lock while enumerating, so concurrent writers wait.
            // Parallel insertion also means the queue order is arbitrary.
            try
            {
                _lock.EnterReadLock();
                System.Threading.Tasks.Parallel.ForEach(_hashSet, item =>
                {
                    // ConcurrentQueue accepts enqueues from the parallel workers without further
                    // locking.
                    q.Enqueue(item);
                });
            }
            finally
            {
                if (_lock.IsReadLockHeld) _lock.ExitReadLock();
            }
            return q;
        }

        internal List<T> ToList()
        {
            try
            {
                _lock.EnterReadLock();
                // The list is a copy taken under the read lock, so later changes to the set do not
                // affect it.
                return new List<T>(_hashSet);
            }
            finally
            {
                if (_lock.IsReadLockHeld) _lock.ExitReadLock();
            }
        }

        public void Dispose()
        {
            // After Dispose, any further call that enters the lock throws ObjectDisposedException.
            if (_lock != null) _lock.Dispose();
        }
    }
}
