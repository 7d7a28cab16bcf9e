/*
 * Turns a queued connection action into a job object, passing the device path to an add or remove
 * job according to the operation type. One shared instance is created lazily and handed out by
 * GetInstance.
 */
using System;

namespace IXNEBEXDownloader.DeviceConnections
{
    internal class DeviceConnectionJobFactory : IDeviceConnectionJobFactory
    {
        private static DeviceConnectionJobFactory uniqueInstance;

        private DeviceConnectionJobFactory()
        {
        }

        public IDeviceConnectionJob CreateJob(DeviceConnectionAction action)
        {
            if (action.OperationType == DeviceConnectionOperationType.ADD)
            {
                return new AddDeviceConnectionJob(action.Path);
            }
            else if (action.OperationType == DeviceConnectionOperationType.REMOVE)
            {
                return new RemoveDeviceConnectionJob(action.Path);
            }
            else
            {
                // Every operation type other than ADD and REMOVE ends here.
                throw new NotImplementedException("Unknown device connection action " + action);
            }
        }

        public static DeviceConnectionJobFactory GetInstance()
        {
            // The instance is created on the first call, and later calls return that same object.
            if (uniqueInstance == null)
            {
                uniqueInstance = new DeviceConnectionJobFactory();
            }

            return uniqueInstance;
        }
    }
}
