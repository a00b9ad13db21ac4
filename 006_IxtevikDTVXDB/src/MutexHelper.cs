using System;
using System.Threading;

namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// Enters and leaves the named mutexes that serialise access to the store across processes.
    /// </summary>
    public static class MutexHelper
    {
        /// <summary>
        /// Opens (or creates) the named mutex and waits for it.
        /// </summary>
        /// <param name="mutex">The owned mutex, or null when it was not obtained.</param>
        /// <param name="name">Mutex name.</param>
        /// <param name="millisecondsTimeout">Wait time (Timeout.Infinite waits for ever).</param>
        /// <returns>true when the mutex is owned.</returns>
        public static bool EntNamedMutex(out Mutex mutex, string name, int millisecondsTimeout)
        {
            mutex = new Mutex(false, name);
            bool owned;
            try
            {
                owned = mutex.WaitOne(millisecondsTimeout);
            }
            catch (AbandonedMutexException)
            {
                // The previous owner ended without releasing it; the wait still gave ownership.
                owned = true;
            }
            if (!owned)
            {
                mutex.Close();
                mutex = null;
            }
            return owned;
        }

        /// <summary>
        /// Releases and closes a mutex that EntNamedMutex obtained; does nothing for null.
        /// </summary>
        public static void ExtNamedMutex(ref Mutex mutex)
        {
            if (mutex == null)
            {
                return;
            }
            try
            {
                mutex.ReleaseMutex();
            }
            finally
            {
                mutex.Close();
                mutex = null;
            }
        }
    }
}
