/*
 * Holds a device's parameters in insertion order and indexes them by unique id twice, once exactly
 * and once ignoring case, keeping the list and both dictionaries in step under one lock on the
 * list. DoAdd, DoRemove and DoClear are the only writers and can be overridden. Each hooks or
 * unhooks the parameter's DataChanged outside the lock. Every hooked change is forwarded as
 * ParameterDataChanged with the parameter as sender, followed by IsDirtyChanged with the
 * collection as sender. Reads and enumeration work on array snapshots, so a parameter added or
 * removed during a loop does not disturb it. Dispose clears the collection and then disposes the
 * parameters that implement IDisposable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// The parameters of a device by unique id; forwards their DataChanged as ParameterDataChanged.
    /// </summary>
    public class DeviceParameterCollection : IDeviceParameterCollection, IDisposable
    {
        /// <summary>
        /// Gets a collection that holds no parameter, for devices without parameters.
        /// </summary>
        public static DeviceParameterCollection Empty { get; } = new DeviceParameterCollection();

        /// <summary>
        /// Keeps insertion order for enumeration and snapshots.
        /// </summary>
        private readonly List<IDeviceParameter> parameters = new List<IDeviceParameter>();
        private readonly Dictionary<string, IDeviceParameter> byId = new Dictionary<string, IDeviceParameter>();
        /// <summary>
        /// Filled by overwriting, so of two ids that differ only in case, the one added later is
        /// found here.
        /// </summary>
        private readonly Dictionary<string, IDeviceParameter> byIdIgnoreCase = new Dictionary<string, IDeviceParameter>(StringComparer.OrdinalIgnoreCase);

        public DeviceParameterCollection()
        {
        }

        public DeviceParameterCollection(IEnumerable<IDeviceParameter> parameters)
        {
            this.AddRange(parameters);
        }

        public event EventHandler<DeviceDataChangedEventArgs> ParameterDataChanged;

        public event EventHandler IsDirtyChanged;

        public int Count
        {
            get
            {
                lock (this.parameters)
                {
                    return this.parameters.Count;
                }
            }
        }

        /// <summary>
        /// Recomputed on each call from a snapshot: true when any one parameter is dirty, false for
        /// an empty collection.
        /// </summary>
        public bool IsDirty => this.Snapshot().Any(p => p.IsDirty);

        /// <summary>
        /// Exact-case lookup; an unknown or null id throws KeyNotFoundException.
        /// </summary>
        public IDeviceParameter this[string uniqueId] => this[uniqueId, false];

        public IDeviceParameter this[string uniqueId, bool ignoreCase]
        {
            get
            {
                if (!this.TryGetParameter(uniqueId, ignoreCase, out var parameter))
                {
                    throw new KeyNotFoundException("No parameter " + uniqueId);
                }

                return parameter;
            }
        }

        public void Add(IDeviceParameter parameter)
        {
            parameter.AssertNotNull(nameof(parameter));
            this.DoAdd(parameter);
        }

        /// <summary>
        /// Adds a parameter and hands it back, so a chip can create, add and keep it in one statement.
        /// </summary>
        public T Add<T>(T parameter)
            where T : IDeviceParameter
        {
            this.Add((IDeviceParameter)parameter);
            return parameter;
        }

        public void AddRange(IEnumerable<IDeviceParameter> parameters)
        {
            // Stops at the first null parameter or duplicate id with that exception, and the
            // parameters added before it stay in the collection.
            foreach (var parameter in parameters)
            {
                this.Add(parameter);
            }
        }

        /// <summary>
        /// Matches the parameter object itself, so a different parameter that merely has the same
        /// unique id is not removed; null gives false.
        /// </summary>
        public bool Remove(IDeviceParameter parameter) => parameter != null && this.Contains(parameter) && this.DoRemove(parameter.UniqueId) != null;

        public IDeviceParameter Remove(string uniqueId) => this.DoRemove(uniqueId);

        /// <summary>
        /// Unhooks every parameter but disposes none; Dispose does both.
        /// </summary>
        public void Clear() => this.DoClear();

        /// <summary>
        /// Adds, once, the flag "virtual-parameter-wasdeserialized" (true) that tells the device's wizards
        /// (WizardControllerAccessProxy) that its values were restored from a session.
        /// </summary>
        public void AddDeserializedIndicatorParameter()
        {
            // Looks up the id with the virtual-parameter prefix added, in exact case, so a second
            // call adds nothing.
            if (!this.TryGetParameter(VirtualParameter<bool>.VirtualParameterUniqueIdPrefix + "wasdeserialized", out _))
            {
                this.Add(new VirtualParameter<bool>("Was Deserialized", "wasdeserialized", true));
            }
        }

        protected virtual IDeviceParameter DoAdd(IDeviceParameter parameter)
        {
            lock (this.parameters)
            {
                // Duplicates are checked in exact case only, so ids that differ only in case can
                // both be added.
                if (this.byId.ContainsKey(parameter.UniqueId))
                {
                    // Thrown before anything changes, so the collection stays as it was.
                    throw new ArgumentException("A parameter with the unique id " + parameter.UniqueId + " is already in the collection");
                }

                this.parameters.Add(parameter);
                this.byId.Add(parameter.UniqueId, parameter);
                this.byIdIgnoreCase[parameter.UniqueId] = parameter;
            }

            // Hooked after the lock is released, so a change raised at once is not forwarded while
            // the lock is held.
            parameter.DataChanged += this.ParameterOnDataChanged;
            return parameter;
        }

        /// <summary>
        /// Removes the parameter of a unique id; returns it, or null when there is none.
        /// </summary>
        protected virtual IDeviceParameter DoRemove(string uniqueId)
        {
            IDeviceParameter parameter;
            lock (this.parameters)
            {
                // A null id returns null before reaching the dictionary, which throws on a null
                // key.
                if (uniqueId == null || !this.byId.TryGetValue(uniqueId, out parameter))
                {
                    return null;
                }

                this.parameters.Remove(parameter);
                this.byId.Remove(uniqueId);
                this.byIdIgnoreCase.Remove(uniqueId);
            }

            parameter.DataChanged -= this.ParameterOnDataChanged;
            return parameter;
        }

        protected virtual void DoClear()
        {
            IDeviceParameter[] removed;
            lock (this.parameters)
            {
                // The copy is taken under the lock so the parameters can be unhooked after it is
                // released.
                removed = this.parameters.ToArray();
                this.parameters.Clear();
                this.byId.Clear();
                this.byIdIgnoreCase.Clear();
            }

            foreach (var parameter in removed)
            {
                parameter.DataChanged -= this.ParameterOnDataChanged;
            }
        }

        public bool Contains(IDeviceParameter parameter)
        {
            lock (this.parameters)
            {
                return this.parameters.Contains(parameter);
            }
        }

        public bool TryGetParameter(string uniqueId, out IDeviceParameter parameter) => this.TryGetParameter(uniqueId, false, out parameter);

        public bool TryGetParameter(string uniqueId, bool ignoreCase, out IDeviceParameter parameter)
        {
            parameter = null;
            // A null id answers false, since the dictionaries reject a null key.
            if (uniqueId == null)
            {
                return false;
            }

            lock (this.parameters)
            {
                return (ignoreCase ? this.byIdIgnoreCase : this.byId).TryGetValue(uniqueId, out parameter);
            }
        }

        /// <summary>
        /// Removes the parameters, which the collection's owner made, and disposes them.
        /// </summary>
        public void Dispose()
        {
            // Taken before DoClear empties the list. The parameters are unhooked before they are
            // disposed, so events raised while disposing are not forwarded.
            var parameters = this.Snapshot();
            this.DoClear();
            foreach (var parameter in parameters.OfType<IDisposable>())
            {
                parameter.Dispose();
            }
        }

        public IEnumerator<IDeviceParameter> GetEnumerator() => ((IEnumerable<IDeviceParameter>)this.Snapshot()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        private IDeviceParameter[] Snapshot()
        {
            lock (this.parameters)
            {
                return this.parameters.ToArray();
            }
        }

        private void ParameterOnDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            e.Raise(sender, ref this.ParameterDataChanged);
            // Raised for every data change, whether or not IsDirty actually changes.
            EventArgs.Empty.Raise(this, ref this.IsDirtyChanged);
        }
    }
}
