using System;
using System.Linq;

namespace DortaTor.Zenrator.App.ProcessMonitor
{
    class Program
    {
        // Usage: do 'start /w' to have Windows wait for this program to complete.
        //        MUTEX_NAME  TIMEOUT  PROCESS_PATH  [ARGS...]
        //  e.g.: "AppMutex 5000 .\App.exe -a 192.168.33.100 ..."
        public static void Main(string[] args)
        {
            int timeout;

            // With fewer than three arguments, everything received is echoed and the mutex is
            // never touched.
            if (args.Length < 3)
            {
                var all = string.Join(" ", args);
                Console.WriteLine($"Error [BadArgs]: Expected MUTEX_NAME TIMEOUT PROCESS_NAME [ARGS], got {all}");
                return;
            }

            // Milliseconds passed straight to the wait. For example, 5000 waits up to five
            // seconds.
            if (!int.TryParse(args[1], out timeout))
            {
                Console.WriteLine($"Error [BadArgs]: Expected integer timeout, got {args[1]}");
                return;                
            }

            var mutexName = args[0];
            var process = args[2];

            // Everything after the path is forwarded. Null, not an empty array, means none.
            args =  args.Length > 3
                ? args.Skip(3).ToArray()
                : null;

            // Every outcome prints one line. Main returns void, so the exit code is zero in every
            // case shown.
            try
            {
                Monitor.Run(mutexName, timeout, process, args);
            }
            catch (MutexAcquiredException e)
            {
                // somebody else grabbed the mutex before us -- this means that
                // the monitored program is already running, so this process is unnecessary.
                Console.WriteLine($"Error [MutexError]: {e.Message}");
                return;
            }
            catch (Exception e)
            {
                Console.WriteLine($"Error [Unknown]: {e.Message}");
                return;
            }

            Console.WriteLine("Success");
        }
    }
}
