using System.Collections.Generic;
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol;

namespace ZeroHub.Engine.Logic
{
    /// <summary>
    /// Represents an ADC entities in manner like a dudchub2 sid's ha$h tables.
    /// </summary>
    public interface IEntitiesDictionary : IDictionary<Sid, AbstractEntity>
    {
        /// <summary>
        /// Wait in milliseconds used by the TryEnter overloads that take no timeout argument.
        /// </summary>
        int DefaultTimeout { get; set; }

		/// <summary>
		/// Takes lock as reader.
		/// </summary>
		void EnterReadLock();
		/// <summary>
		/// Takes lock as upgradeable.
		/// </summary>
		void EnterUpgradeableReadLock();
		/// <summary>
		/// Takes lock as writer.
		/// </summary>
		void EnterWriteLock();
		/// <summary>
		/// Releases lock as reader.
		/// </summary>
		void ExitReadLock();
		/// <summary>
		/// Releases lock as uograder.
		/// </summary>
		void ExitUpgradeableReadLock();
		/// <summary>
		/// Releases lock as writer.
		/// </summary>
		void ExitWriteLock();

		/// <summary>
		/// Tries to enter read lock.
		/// </summary>
		/// <returns>
		/// Returns true if can be taken, false if timeout expired.
		/// </returns>
		bool TryEnterReadLock();
		/// <summary>
		/// Tries to enter read lock.
		/// </summary>
		/// <param name="timeout">Timeout on wait handle, can be Timeout.Infinite or time in ms.</param>
		/// <returns>
		/// Returns true if can be taken, false if timeout expired.
		/// </returns>
		bool TryEnterReadLock(int timeout);
		/// <summary>
		/// Tries to take lock as upgradeable.
		/// </summary>
		/// <returns>
		/// Returns true if can be taken, false if timeout expired.
		/// </returns>
		bool TryEnterUpgradeableReadLock();
		/// <summary>
		/// Tries to take lock as upgradeable.
		/// </summary>
		/// <param name="timeout">Timeout on wait handle, can be Timeout.Infinite or time in ms.</param>
		/// <returns>
		/// Returns true if can be taken, false if timeout expired.
		/// </returns>
		bool TryEnterUpgradeableReadLock(int timeout);
		/// <summary>
		/// Tries to take writer ReaderWriterLockSlim lock.
		/// </summary>
		/// <returns>
		/// Returns true if can be taken, false if timeout expired.
		/// </returns>
		bool TryEnterWriteLock();
		/// <summary>
		/// Tries to take writer ReaderWriterLockSlim lock.
		/// </summary>
		/// <param name="timeout">Timeout on wait handle, can be Timeout.Infinite or time in ms.</param>
		/// <returns>
		/// Returns true if can be taken, false if timeout expired.
		/// </returns>
		bool TryEnterWriteLock(int timeout);
	}
}
