// Stand-in for the DentalConfig library's DAccessSynchronizer, written from this program's calls:
// the named inter-process mutex that the programs sharing the dental database synchronize on.
using System.Threading;
using System.Windows;

namespace DentalConfig.Utils
{
    public static class DAccessSynchronizer
    {
        public const string MutexName = @"Global\DentalDB.DAccessSynchronizer";

        private static readonly object _lock = new object();
        private static Mutex _mutex;

        /// <summary>
        /// Opens the named mutex (creating it if no other process has), once per process; the
        /// mutex is not taken. It is released when the application exits.
        /// </summary>
        public static void InitMutexOnce(Application application)
        {
            lock (_lock)
            {
                if (_mutex != null)
                    return;
                _mutex = new Mutex(false, MutexName);
            }
            if (application != null)
            {
                application.Exit += (sender, e) =>
                {
                    lock (_lock)
                    {
                        _mutex?.Dispose();
                        _mutex = null;
                    }
                };
            }
        }
    }
}
