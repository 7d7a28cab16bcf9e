/*
 * Repeatedly asks the device to refresh its status until it reports shutting down, pausing roughly
 * 750 ms between refreshes; a thread abort or interrupt also ends the loop.
 */
using System;
using System.Threading;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
    class PollingThread
    {
        IXNEBEX3Device device;

        public PollingThread(IXNEBEX3Device device)
        {
            this.device = device;
        }

        public void Poll()
        {
            while (!device.IsShuttingDown)
            {
                try
                {
                    // Other exceptions are swallowed, so one failed refresh does not stop polling.
                    device.UpdateDeviceStatus();
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (ThreadInterruptedException)
                {
                    break;
                }
                catch (Exception)
                {
                   
                }
                finally
                {
                    // Sleeping in 1 ms steps lets a shutdown request cut the pause short.
                    for (int i = 0; i < 750; i++)
                        if (device.IsShuttingDown)
                            break;
                        else
                            Thread.Sleep(1);
                    
                }

            }
        }
    }
}
