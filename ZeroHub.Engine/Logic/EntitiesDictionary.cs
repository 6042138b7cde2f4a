/*
 * Wraps one ReaderWriterLockSlim so that holders of the Sid-to-entity table can lock it for
 * reading, upgradeable reading or writing. The Try methods without an argument use DefaultTimeout,
 * which starts infinite. Each successful Enter or TryEnter must be followed by the Exit of the
 * same mode on the same thread.
 */
using System.Threading;

namespace ZeroHub.Engine.Logic
{
    /// <summary>
    /// The Sid-to-entity table guarded by one ReaderWriterLockSlim; callers take and release the
    /// lock around their access.
    /// </summary>
    internal class EntitiesDictionary : UsersHashTable, IEntitiesDictionary
    {
        /// <summary>
        /// Built with the default no-recursion policy, so a thread that enters a mode it already
        /// holds gets a LockRecursionException.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        public EntitiesDictionary()
        {
            // Timeout.Infinite is -1, so until this is changed the parameterless Try methods block
            // until they get the lock and then return true.
            DefaultTimeout = Timeout.Infinite;
        }

        public int DefaultTimeout { get; set; }

        public void EnterReadLock()
        {
            _lock.EnterReadLock();
        }

        /// <summary>
        /// Only one thread at a time can hold upgradeable mode; while holding it, that thread may
        /// also take the write lock.
        /// </summary>
        public void EnterUpgradeableReadLock()
        {
            _lock.EnterUpgradeableReadLock();
        }

        public void EnterWriteLock()
        {
            _lock.EnterWriteLock();
        }

        public void ExitReadLock()
        {
            _lock.ExitReadLock();
        }

        /// <summary>
        /// Exiting a mode that the thread does not hold throws SynchronizationLockException, so
        /// call this only after a successful enter.
        /// </summary>
        public void ExitUpgradeableReadLock()
        {
            _lock.ExitUpgradeableReadLock();
        }

        public void ExitWriteLock()
        {
            _lock.ExitWriteLock();
        }

        public bool TryEnterReadLock()
        {
            return TryEnterReadLock(DefaultTimeout);
        }

        /// <summary>
        /// The timeout is in milliseconds: 0 tries once without waiting and -1 waits forever. A
        /// false result means the lock was not taken and must not be exited.
        /// </summary>
        public bool TryEnterReadLock(int timeout)
        {
            return _lock.TryEnterReadLock(timeout);
        }

        public bool TryEnterUpgradeableReadLock()
        {
            return TryEnterUpgradeableReadLock(DefaultTimeout);
        }

        public bool TryEnterUpgradeableReadLock(int timeout)
        {
            return _lock.TryEnterUpgradeableReadLock(timeout);
        }

        public bool TryEnterWriteLock()
        {
            return TryEnterWriteLock(DefaultTimeout);
        }

        public bool TryEnterWriteLock(int timeout)
        {
            return _lock.TryEnterWriteLock(timeout);
        }
    }
}
