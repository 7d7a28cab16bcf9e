using DortaTor.EvalClient.EvalClientServerInterface;
using DortaTor.Peitho;
using System;
using System.Collections.Generic;
using System.Linq;
namespace DortaTor.EvalClient
{
    /// <summary>
    /// Devices are built once, on first access to Devices, from DeviceTypes through the factory,
    /// and are returned to the factory on Dispose.
    /// </summary>
    public abstract class BaseBoard : DortaTor.Peitho.ChildExecutionContext, IDisposable
    {
        public abstract List<Type> DeviceTypes { get; }
        public abstract string Name { get; }
        private EvalClient_server_interface common;
        private IClientFactory<BaseDevice> deviceFactory;

        protected BaseBoard(ExecutionContextBase executionContext, IClientFactory<BaseDevice> deviceFactory) : base(executionContext)
        {
            this.deviceFactory = deviceFactory;
            this.common = new EvalClient_server_interface(this);
        }

        private List<BaseDevice> devices = null;

        public IEnumerable<BaseDevice> Devices
        {
            get
            {
                if (devices == null)
                {
                    Dictionary<Type, uint> deviceCounts = new Dictionary<Type, uint>();
                    devices = new List<BaseDevice>();
                    foreach (Type t in DeviceTypes)
                    {
                        // Each entry in DeviceTypes yields its own device, so a type listed twice
                        // produces two devices.
                        BaseDevice d = deviceFactory.GetById(t.GetClientTypeId(), this);
                        devices.Add(d);
                        // DeviceIndex counts per type, from 0, in DeviceTypes order. For example,
                        // [A, B, A] with A multi-instance gives the A devices indexes 0 and 1.
                        // Devices without the interface neither get an index nor advance the
                        // count.
                        if (d is ISupportsMultipleInstances)
                        {
                            if (!deviceCounts.ContainsKey(t))
                            {
                                deviceCounts.Add(t, 0);
                            }
                            ((ISupportsMultipleInstances)d).DeviceIndex = deviceCounts[t];
                            deviceCounts[t]++;
                        }
                    }

                }
                // The wrapper stops callers from adding or removing entries, but the device
                // objects are shared.
                return devices.AsReadOnly();
            }
        }

        /// <summary>
        /// Retrieve a device of a given type and index
        /// </summary>
        /// <param name="type">The fully qualified type name of the device</param>
        /// <param name="index">The index of the device instance. For example, to access the second AD9545, this would be 1 (zero index)</param>
        /// <returns>a client for the specified device</returns>
        public BaseDevice DeviceGet(string type, int index)
        {
            Func<BaseDevice, bool> isMatch = device =>
            {
                Type deviceType = device.GetType();
                // Walks up the inheritance chain, so a subclass matches by its base's client type
                // id. The loop stops before BaseDevice, whose id is never compared.
                while (true)
                {
                    if (deviceType.GetClientTypeId().Equals(type))
                    {
                        return true;
                    }
                    deviceType = deviceType.BaseType;
                    if (deviceType.Equals(typeof(BaseDevice)))
                    {
                        return false;
                    }
                }
            };
            // Lazy query: Count and ElementAt each re-run the match. Index is the position among
            // matches in DeviceTypes order, subclasses included, so it can differ from
            // DeviceIndex.
            var devices = Devices.Where(d => isMatch(d));
            // A negative or too-large index throws instead of returning null.
            if (0 <= index && devices.Count() > index)
            {
                return devices.ElementAt(index);
            }
            else
            {
                throw new InvalidOperationException(
                    String.Format("Failed to locate device of type {0} and index {1}. Found {2} devices of type {3}.",
                    type, index, devices.Count(), type));
            }
        }

        /// <summary>
        /// Retrieve a device of a given type and index
        /// </summary>
        /// <typeparam name="T">Any class that inherits from BaseDevice</typeparam>
        /// <param name="index">The index of the device instance. For example, to access the second AD9545, this would be 1 (zero index)</param>
        /// <returns>a client for the specified device</returns>
        public T DeviceGet<T>(int index) where T : BaseDevice
        {
            // The "as" cast yields null rather than throwing if the matched device is not a T.
            return DeviceGet(typeof(T).GetClientTypeId(), index) as T;
        }

        /// <summary>
        /// Determines if this platform has a device of the given type.
        /// </summary>
        /// <param name="type">The name of the device type in EvalClient code. For example, "AD9545_client"</param>
        /// <returns></returns>
        public bool HasDevice(string type)
        {
            // Checks declared types only, without creating devices. Only an exact id matches, with
            // no base-type walk as in DeviceGet.
            return DeviceTypes.Select(t => t.GetClientTypeId()).Contains(type);
        }

        /// <summary>
        /// Determines if this device has a device of the given type.
        /// </summary>
        /// <param name="type">The name of the device type in EvalClient code. For example, "AD9545_client"</param>
        /// <returns></returns>
        public bool HasDevice(Type type)
        {
            // Exact Type equality, so a subclass of a listed type does not match.
            return DeviceTypes.Contains(type);
        }
        /// <summary>
        /// Retrieve the name of the connected board. For example, EvaluationBoard1. This is
        /// typically used to validate a conenction in test scripts.
        /// </summary>
        /// <returns></returns>
        public virtual string Identify()
        {
            var identity = new board_identity_t();
            // Asks the server on every call. Nothing is cached here, unlike BasePlatform.
            this.common.board_identify(identity);
            return identity.name;
        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// A second call does nothing. If Release throws ObjectDisposedException, the remaining
        /// devices are not released, yet the list is still dropped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (devices != null)
                    {
                        var list = devices.ToList<BaseDevice>(); // make copy of list, as foreach below will modify devices variable
                        try
                        {
                            foreach (var device in list)
                            {
                                deviceFactory.Release(device);
                            }
                        }
                        catch (ObjectDisposedException)
                        {
                            // we don't care about exceptions thrown here, it might be that the device
                            // is already disposed
                        }
                        devices = null;
                    }
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
