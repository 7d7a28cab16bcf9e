/*
 * Loops polling ADS7Device status: each pass calls UpdateDeviceStatus, then waits about 750 ms.
 * The loop stops when the device is shutting down, DoPolling turns false, usb becomes null, or the
 * thread is aborted or interrupted; any other exception from a pass is swallowed so polling goes
 * on.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    /// <summary>
    /// Contains the polling thread that checks status information from the KC705 evaluation board.
    /// </summary>
    class PollingThread
    {

        public event ADS7Device.EvalBoardConnectedArgs EvalBoardConnectedChanged;
        ADS7Device device;

        public PollingThread(ADS7Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// Polling thread main function. Gets status information and throws events.
        /// </summary>
        public void Poll()
        {
            while (!device.IsShuttingDown && device.DoPolling)
            {
                if (device.usb == null)
                {
                    break;
                }
                try
                {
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
                catch (Exception) { }
                finally
                {
                    // The wait sits in finally, so it also runs before a break leaves the loop. i
                    // is reset to the elapsed milliseconds each pass, so the wait ends near 750 ms
                    // of real time however long Sleep(1) takes, and ends early on shutdown.
                    System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                    for (int i = 0; i < 750; i++)
                    {
                        if (device.IsShuttingDown)
                            break;
                        Thread.Sleep(1);
                        i = (int)(watch.ElapsedMilliseconds);
                    }
                }
            }
        }
    }
}
