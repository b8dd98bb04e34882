using System;
using System.Threading;

namespace UtilsLib.Utills
{
    /// <summary>
    /// A class designed to enter and exit syn objects via IDisposable
    /// Use it wisely, make sure no one will use enter/exit at the same time (on same synchronized object) or problems will arise 
    /// </summary>
    public class SynGuard : IDisposable
    {
        object synObject;
        int counter;
        bool disposed;
        /// <summary>
        /// selfSyn protects counter and disposed; synObject is the lock actually held for callers.
        /// </summary>
        object selfSyn = new object();

        /// <summary>
        /// Ctor - designate object for syncronization guard
        /// </summary>
        /// <param name="synObject">an object for synchronization guard. Other param list methods should lock with no objects just for them to be protected together</param>
        public SynGuard(object synObject)
        {
            this.synObject = synObject;
            // The check follows the assignment; a null argument still throws before use.
            if (this.synObject == null) throw new NullReferenceException("Syn object can't be null");
        }
        /// <summary>
        /// Lock object - do not forget to call <see cref="Exit"/> or <see cref="Dispose"/> somewhere
        /// </summary>
        public void Enter()
        {
            lock (selfSyn)
            {
                if (disposed)
                    return;
                // Monitor.Enter may block while selfSyn is held, so Exit and Dispose from other
                // threads wait too.
                Monitor.Enter(synObject);
                ++counter;
            }
        }

        /// <summary>
        /// UnLock object
        /// </summary>
        public void Exit()
        {
            lock (selfSyn)
            {
                if (disposed)
                    return;
                if (counter > 0)
                {
                    // Monitor ownership is per thread, so Exit must run on the thread that
                    // entered, or it throws.
                    Monitor.Exit(synObject);
                    counter--;
                }

            }
        }

        /// <summary>
        /// DTor - Unlock object
        /// </summary>
        public void Dispose()
        {
            lock (selfSyn)
            {
                disposed = true;
                // Dispose releases every recursive entry, so Enter and Exit become no-ops
                // afterwards.
                while (counter > 0)
                {
                    Monitor.Exit(synObject);
                    counter--;
                }
            }
        }
    }
}
