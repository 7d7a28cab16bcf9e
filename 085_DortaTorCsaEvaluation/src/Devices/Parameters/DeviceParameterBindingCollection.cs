/*
 * Holds the bindings of one owner device in a list guarded by a lock, building each binding
 * through a CreateBinding overload and handing it out after BindingAdded is raised. The enabled
 * state is stored on the collection and pushed to every binding, and Add copies the stored state
 * onto each new binding, so a binding created while the collection is disabled starts muted. Every
 * loop works on a Snapshot copy taken under the lock, so bindings are refreshed, toggled and
 * released outside the lock and a handler may add or release bindings meanwhile. Dispose releases
 * each binding in turn, disposing it and raising BindingRemoved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// The parameter bindings of one device: creates, refreshes, suspends and releases them.
    /// </summary>
    public class DeviceParameterBindingCollection : IEnumerable<DeviceParameterBinding>, IDisposable
    {
        private readonly List<DeviceParameterBinding> bindings = new List<DeviceParameterBinding>();
        private bool isEnabled = true;

        public DeviceParameterBindingCollection()
        {
        }

        public DeviceParameterBindingCollection(IDevice owner)
        {
            // The owner becomes both target and source parent of bindings created without explicit
            // parents; with the parameterless constructor it is null.
            this.Owner = owner;
        }

        public event EventHandler<EventArgs<DeviceParameterBinding>> BindingAdded;

        public event EventHandler<EventArgs<DeviceParameterBinding>> BindingRemoved;

        public IDevice Owner { get; }

        public int Count
        {
            get
            {
                lock (this.bindings)
                {
                    return this.bindings.Count;
                }
            }
        }

        public bool IsEnabled => this.isEnabled;

        public DeviceParameterBinding CreateBinding(IDeviceParameter target, IDeviceParameter source, DeviceParameterConverter converter)
            => this.CreateBinding(new[] { target }, new[] { source }, converter);

        public DeviceParameterBinding CreateBinding(IDeviceParameter p_result, IEnumerable<IDeviceParameter> sources, DeviceParameterConverter conv)
            => this.CreateBinding(new[] { p_result }, sources, conv);

        public DeviceParameterBinding CreateBinding(IEnumerable<IDeviceParameter> targets, IDeviceParameter source, DeviceParameterConverter converter)
            => this.CreateBinding(targets, new[] { source }, converter);

        /// <summary>
        /// The shorter overloads end here or in the overload with parents. Creating a binding runs
        /// no conversion, so targets keep their data until a source changes or RefreshBindings
        /// runs.
        /// </summary>
        public DeviceParameterBinding CreateBinding(IEnumerable<IDeviceParameter> targets, IEnumerable<IDeviceParameter> sources, DeviceParameterConverter converter)
            => this.Add(new DeviceParameterBinding(targets, sources, converter, DeviceParameterBindingMode.TwoWay, this.Owner, this.Owner));

        public DeviceParameterBinding CreateBinding(IEnumerable<IDeviceParameter> targets, IEnumerable<IDeviceParameter> sources, DeviceParameterConverter converter, DeviceParameterBindingMode mode)
            => this.Add(new DeviceParameterBinding(targets, sources, converter, mode, this.Owner, this.Owner));

        public DeviceParameterBinding CreateBinding(IDeviceParameter target, IDeviceParameter source, DeviceParameterConverter converter, IDevice targetParent, IDevice sourceParent)
            => this.CreateBinding(new[] { target }, new[] { source }, converter, targetParent, sourceParent);

        /// <summary>
        /// The given parents replace Owner, and the mode is always TwoWay here.
        /// </summary>
        public DeviceParameterBinding CreateBinding(IEnumerable<IDeviceParameter> targets, IEnumerable<IDeviceParameter> sources, DeviceParameterConverter converter, IDevice targetParent, IDevice sourceParent)
            => this.Add(new DeviceParameterBinding(targets, sources, converter, DeviceParameterBindingMode.TwoWay, targetParent, sourceParent));

        public void ReleaseBinding(DeviceParameterBinding binding)
        {
            bool removed;
            lock (this.bindings)
            {
                // Only a binding found in the list is disposed and reported, so releasing one
                // twice, or releasing one held by another collection, does nothing.
                removed = this.bindings.Remove(binding);
            }

            if (removed)
            {
                // Disposing before the event unhooks the binding's parameter handlers before
                // listeners learn of its removal.
                binding.Dispose();
                new EventArgs<DeviceParameterBinding>(binding).Raise(this, ref this.BindingRemoved);
            }
        }

        public void DisableBindings()
        {
            this.SetEnabled(false);
        }

        public void EnableBindings()
        {
            this.SetEnabled(true);
        }

        /// <summary>
        /// Converts the current data of every binding's sources into its targets.
        /// </summary>
        public void RefreshBindings()
        {
            // A single binding's Refresh ignores IsEnabled, but this does nothing while the
            // collection is disabled.
            if (!this.isEnabled)
            {
                return;
            }

            foreach (var binding in this.Snapshot())
            {
                binding.Refresh();
            }
        }

        public void Dispose()
        {
            foreach (var binding in this.Snapshot())
            {
                this.ReleaseBinding(binding);
            }
        }

        public IEnumerator<DeviceParameterBinding> GetEnumerator() => this.Snapshot().AsEnumerable().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        private DeviceParameterBinding Add(DeviceParameterBinding binding)
        {
            // Set before the binding joins the list and before BindingAdded, so listeners already
            // see its enabled state.
            binding.IsEnabled = this.isEnabled;
            lock (this.bindings)
            {
                this.bindings.Add(binding);
            }

            new EventArgs<DeviceParameterBinding>(binding).Raise(this, ref this.BindingAdded);
            return binding;
        }

        private void SetEnabled(bool enabled)
        {
            // The field is written first, so a binding added during the loop takes the new state
            // from Add.
            this.isEnabled = enabled;
            foreach (var binding in this.Snapshot())
            {
                binding.IsEnabled = enabled;
            }
        }

        private DeviceParameterBinding[] Snapshot()
        {
            lock (this.bindings)
            {
                // The copy keeps callers' loops undisturbed by a concurrent Add or ReleaseBinding.
                return this.bindings.ToArray();
            }
        }
    }
}
