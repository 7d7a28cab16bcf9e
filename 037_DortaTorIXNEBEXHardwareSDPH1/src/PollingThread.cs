/*
 * Runs a status-polling loop for one SDPH1Device. It calls the device's UpdateDeviceStatus, waits
 * about 750 ms, and repeats. It stops when the device's pollDeviceStatus flag goes false, when its
 * usb handle becomes null, or when the thread is aborted or interrupted.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
    internal class PollingThread
    {
        private SDPH1Device device;

        public PollingThread(SDPH1Device device)
        {
            this.device = device;
        }

        public event SDPH1Device.EvalBoardConnectedArgs EvalBoardConnectedChanged;

        public void Poll()
        {
            // The flag is re-read from the device on every pass, so clearing it elsewhere ends the
            // loop after the current update and wait.
            while (this.device.pollDeviceStatus)
            {
                if (this.device.usb == null)
                { // If a ADSDPH1 disconnect event occurred, then kill the  polling thread.
                    break;
                }
                try
                {
                    this.device.UpdateDeviceStatus();
                }
                catch (ThreadAbortException)
                {
                    System.Diagnostics.Trace.WriteLine("ThreadAbortException in PollingThread.Poll for Unit " + this.device.DeviceIndex);
                    break;
                }
                catch (ThreadInterruptedException)
                {
                    System.Diagnostics.Trace.WriteLine("ThreadInterruptedException in PollingThread.Poll for Unit " + this.device.DeviceIndex);
                    break;
                }
                catch (Exception)
                {
                    System.Diagnostics.Trace.WriteLine("Unhandled Exception in PollingThread.Poll for Unit " + this.device.DeviceIndex);
                    // The continue still runs the finally block, so a failed update is retried
                    // only after the usual wait.
                    continue;
                }
                finally
                {
                    Stopwatch stopWatch = Stopwatch.StartNew();
                    for (int i = 0; i < 750; i++)
                    {
                        if (!this.device.pollDeviceStatus)
                        {
                            break;
                        }
                        Thread.Sleep(1);
                        // Setting i to the elapsed milliseconds makes the count a clock. If a 1 ms
                        // sleep really takes 15 ms, i jumps to 16, and the wait still ends near
                        // 750 ms.
                        i = (int)stopWatch.ElapsedMilliseconds;
                    }
                }
            }
        }
    }
}
