/*
 * Collects device arrival, departure and query requests in a first-in, first-out queue shared
 * between threads, and raises DeviceConnectionChanged for each one. Producers call the Add
 * methods. A consumer checks HasConnection and then takes actions one at a time with
 * GetConnectionAction. Every access to the queue holds lockObject.
 */
using System;
using System.Collections.Generic;

namespace IXNEBEXDownloader.DeviceConnections
{
    internal class DeviceConnectionEventQueue : IDeviceConnectionEventQueue
    {
        private object lockObject = new object();
        public event DeviceConnectionChangedEventHandler DeviceConnectionChanged;
        private Queue<DeviceConnectionAction> connectionQueue = new Queue<DeviceConnectionAction>();

        public DeviceConnectionEventQueue()
        {
        }

        public void AddArrivedPath(string path)
        {
            lock (lockObject)
            {
                connectionQueue.Enqueue(new DeviceConnectionAction
                {
                    OperationType = DeviceConnectionOperationType.ADD,
                    Path = path
                });
            }
            // The event fires after the lock is released, on the caller's thread, so the new
            // action is already visible to other threads when handlers run.
            OnChanged(new DeviceConnectionChangedEventArgs() { ConnectionType = DeviceConnectionOperationType.ADD, DevicePath = path });
        }

        public void AddDepartPath(string path)
        {
            lock (lockObject)
            {
                connectionQueue.Enqueue(new DeviceConnectionAction
                {
                    OperationType = DeviceConnectionOperationType.REMOVE,
                    Path = path
                });
            }

            OnChanged(new DeviceConnectionChangedEventArgs() { ConnectionType = DeviceConnectionOperationType.REMOVE, DevicePath = path });

        }

        public void AddQueryNiVisa(string path)
        {
            lock (lockObject)
            {
                connectionQueue.Enqueue(new DeviceConnectionAction
                {
                    OperationType = DeviceConnectionOperationType.QUERY_NIVISA,
                    Path = path
                });
            }

            OnChanged(new DeviceConnectionChangedEventArgs() { ConnectionType = DeviceConnectionOperationType.QUERY_NIVISA, DevicePath = path });
        }

        /// <summary>
        /// Returns the oldest action. It throws when the queue is empty, so call it only after
        /// HasConnection reports true.
        /// </summary>
        public DeviceConnectionAction GetConnectionAction()
        {
            lock (lockObject)
            {
                if (connectionQueue.Count > 0)
                {
                    return connectionQueue.Dequeue();
                }
                throw new Exception("Tried to remove connection from empty queue.");
            }
        }

        /// <summary>
        /// The answer can change once the lock is released. With a single consumer, a true result
        /// stays true until that consumer dequeues.
        /// </summary>
        public bool HasConnection
        {
            get
            {
                lock (lockObject)
                    return connectionQueue.Count > 0;
            }
        }


        protected virtual void OnChanged(DeviceConnectionChangedEventArgs e)
        {
            // This is null when no handler is subscribed, and then nothing is raised.
            if (DeviceConnectionChanged != null)
            {
                DeviceConnectionChanged(this, e);
            }
        }
    }
}
