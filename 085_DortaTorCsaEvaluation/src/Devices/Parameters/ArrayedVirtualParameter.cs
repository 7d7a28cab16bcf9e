using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Represents a collection of parameters data with dot-array access
    /// </summary>
    /// <typeparam name="TData">the data type of the parameter</typeparam>
    public class ArrayedVirtualParameter<TData> : VirtualParameter<TData>, IArrayedParameter<TData> where TData : IEquatable<TData>
    {
        /// <summary>
        /// Create an array of device parameters using the given name, default value, and count.
        /// </summary>
        /// <param name="name">the name of the parameter</param>
        /// <param name="defaultData">the default data of the parameter</param>
        /// <param name="parameterCount">the number of parameters</param>
        public ArrayedVirtualParameter(string name, TData defaultData, int parameterCount)
            : this(name, defaultData, parameterCount, new EmptyValidator<TData>())
        {
        }

        /// <summary>
        /// Create an array of device parameters using the given name, default value, count, and validator
        /// </summary>
        /// <param name="name">the name of the parameter</param>
        /// <param name="defaultData">the default data of the parameter</param>
        /// <param name="parameterCount">the number of parameters</param>
        /// <param name="validator">the validator of the parameter</param>
        public ArrayedVirtualParameter(string name, TData defaultData, int parameterCount, IValidator<TData> validator)
            : this(name, defaultData, parameterCount, validator, Widgets.None)
        {
        }
        
        /// <summary>
        /// Create an array of device parameters using the given name, default value, count, and widget.
        /// </summary>
        /// <param name="name">the name of the device parameter</param>
        /// <param name="defaultData">the default data of device parameter</param>
        /// <param name="parameterCount">the count</param>
        /// <param name="widget">the widget</param>
        public ArrayedVirtualParameter(string name, TData defaultData, int parameterCount, Widgets widget)
            : this(name, defaultData, parameterCount, new EmptyValidator<TData>(), widget)
        {
        }

        /// <summary>
        /// This is only a cached value; the getter recomputes it from the children every time.
        /// </summary>
        private bool autoSync = true;

        /// <summary>
        /// Construct a new instance of <see cref="ArrayedVirtualParameter{TData}"/> using the
        /// given name, validator, and widget.
        /// </summary>
        /// <param name="name">the name of the parameter</param>
        /// <param name="defaultData">the default data of the parameter</param>
        /// <param name="parameterCount">the number of parameters</param>
        /// <param name="validator">the validator of the parameter</param>
        /// <param name="widget">the widget</param>
        public ArrayedVirtualParameter(string name, TData defaultData, int parameterCount, IValidator<TData> validator, Widgets widget)
            : base(name, GetUniqueId(name), default(TData), new EmptyValidator<TData>(), Widgets.None)
        {
            // The real default, validator and widget are kept here and given to the children. The
            // base receives default(TData), an empty validator and no widget, so the arrayed
            // parent holds no data of its own.
            this.defaultData = defaultData;
            parameterList = new List<VirtualParameter<TData>>(parameterCount);
            this.validator = validator;

            for (int i = 0; i < parameterCount; i++)
            {
                // Child names are the parent name plus the index. For example, "Rx Gain" with a
                // count of 2 gives "Rx Gain0" and "Rx Gain1", with unique ids "rx-gain0" and
                // "rx-gain1".
                var childName = string.Format("{0}{1}", name, i);
                // Every child shares the same validator instance and widget, and starts at the
                // same default.
                parameterList.Add(new VirtualParameter<TData>(childName, GetUniqueId(childName), defaultData, this.validator, widget));
            }
        }

        /// <summary>
        /// Gets the validator for the parameter
        /// </summary>
        public override IValidator<TData> Validator { get { return validator; } }

        /// <summary>
        /// Gets if the parameter is read only
        /// </summary>
        public override bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Gets the number of parameters in the collection
        /// </summary>
        public int ParameterCount { get { return parameterList.Count; } }

        /// <summary>
        /// Gets if the parameter is dirty
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                AccessControl.AssertAccess(AccessLevel.Read);

                lock (AccessControl)
                {
                    // The parent counts as dirty when at least one child is dirty. With zero
                    // children it is never dirty.
                    return parameterList.Any(p => p.IsDirty);
                }
            }
        }

        /// <summary>
        /// Gets or sets if all the children parameters should sync automatically when changed.
        /// </summary>
        public bool AutoSync
        {
            get
            {
                // The value is recomputed because children can have AutoSync changed one by one.
                // It is true only when every child auto-syncs, and it is also true for an empty
                // list.
                autoSync = parameterList.All(p => p.AutoSync);
                return this.autoSync;
            }

            set
            {
                // Pending edits are synced before auto-sync is turned on, so values changed while
                // it was off still reach the Software level.
                if (IsDirty && value)
                {
                    this.Sync();
                }

                this.autoSync = value;
                // The setting is pushed to every child so that the parent and children agree.
                parameterList.ForEach(p => p.AutoSync = value);
            }
        }

        /// <summary>
        /// Gets or sets the IDeviceParameter data at the given index.
        /// </summary>
        /// <param name="index">the index</param>
        /// <returns>an ArrayedParameterProxy instance at the index</returns>
        public VirtualParameter<TData> this[int index]
        {
            get { return parameterList[index]; }
            // The setter is private, so callers can change child data but cannot replace a child
            // instance.
            private set { parameterList[index] = value; }
        }

        /// <summary>
        /// Set the data on all devices to the given value.
        /// </summary>
        /// <param name="level">the target level</param>
        /// <param name="data">the data to set</param>
        public void SetData(DeviceDataLevel level, TData data)
        {
            // The same value goes to every child. Each child applies its own validation.
            parameterList.ForEach(p => p.SetData(level, data));
        }

        /// <summary>
        /// Sets the data on one devices to the given value.
        /// </summary>
        /// <param name="level">the target level</param>
        /// <param name="index">the index of the device to set</param>
        /// <param name="data">the data to set</param>
        public void SetData(DeviceDataLevel level, int index, TData data)
        {
            // An index outside 0..ParameterCount-1 throws from the list.
            parameterList[index].SetData(level, data);
        }

        /// <summary>
        /// Gets an array of parameters values
        /// </summary>
        /// <param name="level">the target level</param>
        /// <returns>the data at the level</returns>
        public TData[] GetArrayedData(DeviceDataLevel level)
        {
            // The result has one element per child, in index order.
            return parameterList.Select(p => p.GetData(level)).ToArray();
        }

        /// <summary>
        /// Gets data at a given level
        /// </summary>
        /// <param name="level">the level</param>
        /// <returns>the data</returns>
        public override TData GetData(DeviceDataLevel level)
        {
            // Only the Default level has a single value for the whole array. Every other level
            // must be read per child through GetArrayedData.
            if (level == DeviceDataLevel.Default)
            {
                return defaultData;
            }

            throw new NotImplementedException("Not implemented for ArrayedVirtualParameter. Use GetArrayedData instead");
        }

        /// <summary>
        /// Sets the data for the parameter to the default value
        /// </summary>
        public override void SetToDefault()
        {
            // The lock is held across the loop so that no child can have its synchronization
            // changed partway through the reset.
            AccessControl.AssertAccess(AccessLevel.Read | AccessLevel.Write);

            // Lock the entire list operation so no child
            // can have its synchronization changed.
            lock (AccessControl)
            {
                for (int i = 0; i < ParameterCount; i++)
                {
                    // Only the Software level is reset. Each child goes through its own SetData,
                    // so its validation and sync rules still apply.
                    this.SetData(DeviceDataLevel.Software, i, defaultData);
                }
            }
        }

        /// <summary>
        /// Synchronizes all the children parameters to the Software level if not AutoSyncing
        /// </summary>
        public override void Sync()
        {
            parameterList.ForEach(p => p.Sync());
        }

        /// <summary>
        /// Gets the enumerator for children parameters
        /// </summary>
        /// <returns>an enumerator</returns>
        public IEnumerator<IDeviceParameter> GetEnumerator()
        {
            return parameterList.GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator for children parameters
        /// </summary>
        /// <returns>an enumerator</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Untyped access returns a TData[] rather than a single value, because GetData throws for
        /// non-Default levels.
        /// </summary>
        protected override object CastDataToObject(DeviceDataLevel level)
        {
            return GetArrayedData(level);
        }

        private readonly IValidator<TData> validator;
        private readonly List<VirtualParameter<TData>> parameterList;
        private readonly TData defaultData;

        /// <summary>
        /// Generates a unique id from the parameter name.
        /// </summary>
        /// <param name="name">the parameter name</param>
        /// <returns>the unique id</returns>
        private static string GetUniqueId(string name)
        {
            // Spaces become hyphens and case is folded, so "Rx Gain" becomes "rx-gain". Names that
            // differ only by case or spacing therefore map to the same id.
            return name.ToLowerInvariant().Replace(' ', '-');
        }
    }
}
