using System;
using System.Threading;

namespace SolleLor.Application.WPF
{
    public class SingleInstanceManager : IDisposable
    {
        private SingleInstanceManager( Mutex appMutex )
        {
            AppMutex = appMutex;
        }
        
        private Mutex AppMutex { get; }

        /// <summary>
        /// A zero timeout means no waiting. Null is returned when another process holds the mutex.
        /// A mutex left abandoned by an instance that ended without releasing it is owned all the
        /// same. The caller must keep the instance and dispose it to give up ownership.
        /// </summary>
        public static SingleInstanceManager GetInstance(string appName, Guid appGuid)
        {
            var appMutex = new Mutex( false, $"{appName}:{appGuid}" );

            bool owned;
            try
            {
                owned = appMutex.WaitOne(TimeSpan.Zero);
            }
            catch (AbandonedMutexException)
            {
                owned = true;
            }

            if (owned)
                return new SingleInstanceManager( appMutex );

            appMutex.Dispose();
            return null;
        }

        public void Dispose()
        {
            // A mutex must be released on the thread that acquired it.
            AppMutex.ReleaseMutex();
            AppMutex.Dispose();
        }
    }
}
