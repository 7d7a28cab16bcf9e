/*
 * Pairs a string key with a typed device parameter, exposing it as IDeviceParameter<T> while
 * handing the same object to the base pair. A pair may hold no parameter, through the key-only
 * constructor or Emtpy.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    public sealed class DeviceParameterKeyValuePair<T> : DeviceParameterKeyValuePair
        where T : IEquatable<T>
    {
        public DeviceParameterKeyValuePair(string key, IDeviceParameter<T> parameter) : base(key, parameter)
        {
            this.Value = parameter;
        }

        /// <summary>
        /// A pair that keeps the key of a parameter the device does not have (yet).
        /// </summary>
        public DeviceParameterKeyValuePair(string key) : this(key, null)
        {
        }

        private DeviceParameterKeyValuePair() : base()
        {
        }

        /// <summary>
        /// Creates a new instance on each read, with an empty key and a null value.
        /// </summary>
        public static DeviceParameterKeyValuePair<T> Emtpy
        {
            get
            {
                return new DeviceParameterKeyValuePair<T>()
                {
                    Key = string.Empty,
                    Value = null
                };
            }
        }

        /// <summary>
        /// Hides the base Value with a typed one; the private setter lets the Emtpy initializer
        /// assign it.
        /// </summary>
        public new IDeviceParameter<T> Value { get; private set; }
    }

}
