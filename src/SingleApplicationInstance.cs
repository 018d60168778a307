/*
 * Detects a second running copy through a named system mutex; the first caller owns and keeps it
 * until ReleaseInstance.
 */
using System.Threading;

namespace Obrotro.Ica.Tools.IcaConfiguration
{
    public static class SingleApplicationInstance
    {
        static Mutex s_singleInstance;
        const string MutexId = "Obrotro.Ica.Tools.IcaConfiguration";
        
        public static bool IsFirstInstance()
        {
            bool firstInstance;
            // A mutex whose name already exists leaves firstInstance false and is not kept.
            var mutex = new Mutex(true, MutexId, out firstInstance);
            if (firstInstance)
            {
                s_singleInstance = mutex;
            }
            return firstInstance;
        }

        public static void ReleaseInstance()
        {
            if (s_singleInstance != null)
            {
                // ReleaseMutex throws unless called on the thread that called IsFirstInstance.
                s_singleInstance.ReleaseMutex();
            }
        }
    }
}
