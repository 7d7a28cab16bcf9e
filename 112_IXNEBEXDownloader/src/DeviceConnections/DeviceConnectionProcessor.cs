/*
 * Drains the device connection queue on a dedicated background thread. Every JobRunInterval
 * milliseconds it takes at most one action, asks the factory for a job and runs that job against
 * the main panel. Start launches the thread. Stop clears the enable flag and waits for the loop to
 * finish, after which Start may launch a fresh thread. Jobs therefore run on this worker thread,
 * not on the UI thread.
 */
using System;
using System.Threading;

namespace IXNEBEXDownloader.DeviceConnections
{
    internal class DeviceConnectionProcessor
    {

        private IDeviceConnectionEventQueue connectonEventQueue;
        private IDeviceConnectionJobFactory deviceConnectionJobFactory;
        private IMainIxnebexPanel mainIxnebexPanel;

        private Thread thread1;
        /// <summary>
        /// The worker checks this once per pass, and Stop clears it to end the loop.
        /// </summary>
        private bool isThreadEnabled;

        /// <summary>
        /// Sets the milliseconds to sleep before each queue check and defaults to 100. Only one
        /// action is handled per pass, so five queued actions take about half a second to drain.
        /// </summary>
        public int JobRunInterval { get; set; }

        public DeviceConnectionProcessor(IDeviceConnectionEventQueue connectionEventQueue,
                        IDeviceConnectionJobFactory deviceConnectionJobFactory,
                        IMainIxnebexPanel mainIxnebexPanel)
        {
            connectonEventQueue = connectionEventQueue;
            this.deviceConnectionJobFactory = deviceConnectionJobFactory;
            this.mainIxnebexPanel = mainIxnebexPanel;
            JobRunInterval = 100;
        }

        public void Start()
        {
            // While a thread is running, Start does nothing. After Stop the field is null, so a
            // new thread is created.
            if (thread1 == null || thread1.ThreadState == ThreadState.Unstarted)
            {
                thread1 = new Thread(RunProcess);
                thread1.Name = "ConnectionProcessor";
                // A background thread does not keep the process alive if Stop is never called.
                thread1.IsBackground = true;
                isThreadEnabled = true;
                thread1.Start();
            }
        }

        public void Stop()
        {
            if (thread1 != null && thread1.ThreadState != ThreadState.Unstarted)
            {
                isThreadEnabled = false;
                // Blocks the caller until the worker notices the flag, which can take a full
                // interval plus one running job.
                thread1.Join();
                thread1 = null;
            }

        }

        private void RunProcess()
        {
            while (true)
            {
                if (!isThreadEnabled)
                {
                    break;
                }
                System.Threading.Thread.Sleep(JobRunInterval);

                if (connectonEventQueue.HasConnection)
                {
                    DeviceConnectionAction action = connectonEventQueue.GetConnectionAction();
                    try
                    {
                        IDeviceConnectionJob connectionJob =
                            deviceConnectionJobFactory.CreateJob(action);
                        if (action.OperationType == DeviceConnectionOperationType.ADD)
                        {
                            connectionJob.Run(mainIxnebexPanel);
                        }
                        else if (action.OperationType == DeviceConnectionOperationType.REMOVE)
                        {
                            connectionJob.Run(mainIxnebexPanel);
                        }
                        else if (action.OperationType == DeviceConnectionOperationType.QUERY_NIVISA)
                        {
                            connectionJob.Run(mainIxnebexPanel);
                        }
                        else
                        {
                            // Any failure, including a QUERY_NIVISA action the factory rejects, is
                            // traced and skipped so the loop keeps running; that action is lost.
                            throw new Exception("Invalid connection action " + action.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.TraceError("Device connection action failed: " + ex);
                    }
                }

            }
        }

    }
}
