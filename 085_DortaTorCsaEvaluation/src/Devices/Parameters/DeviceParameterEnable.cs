/*
 * Builds a tree of enable entries, each reading one parameter as a switch. The switch is on when
 * the parameter's value is set, or when it is clear for an inverted entry. An entry counts as
 * enabled only when its own switch is on and every entry above it is enabled. Each entry listens
 * to its parameter's DataChanged and its parent's EnabledStateChanged, recomputes its effective
 * state and raises EnabledStateChanged only when that state differs from the last one seen. A
 * change near the root thus cascades down through every child whose state flips.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Interfaces;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// The enabled state that one parameter gives to the parameters below it in a device's enable hierarchy: enabled
    /// while its value is set (or clear, when inverted) and its parent is enabled.
    /// </summary>
    public class DeviceParameterEnable : IDisposable
    {
        private readonly List<DeviceParameterEnable> children = new List<DeviceParameterEnable>();
        /// <summary>
        /// The effective state last seen, first taken in the constructor, so the first event marks
        /// a real change.
        /// </summary>
        private bool lastState;

        public DeviceParameterEnable(DeviceParameterEnable parent, IDeviceParameter parameter, bool isInverted, IDevice device)
        {
            parameter.AssertNotNull(nameof(parameter));

            this.Parent = parent;
            this.Parameter = parameter;
            this.IsInverted = isInverted;
            this.Device = device;
            // The entry is linked into the parent's list and hooked to its event here; Dispose
            // undoes both.
            this.Parent?.children.Add(this);
            this.Parameter.DataChanged += this.ParameterOnDataChanged;
            if (this.Parent != null)
            {
                this.Parent.EnabledStateChanged += this.ParentOnEnabledStateChanged;
            }

            this.lastState = this.IsEnabled;
        }

        public event EventHandler<EventArgs<bool>> EnabledStateChanged;

        public DeviceParameterEnable Parent { get; }

        public IEnumerable<DeviceParameterEnable> Children => this.children;

        public IDeviceParameter Parameter { get; }

        public bool IsInverted { get; }

        public IDevice Device { get; }

        /// <summary>
        /// Gets or sets the enabled state; setting it writes the parameter (a set or clear bit, or true/false).
        /// </summary>
        public bool IsEnabled
        {
            // Walks up the whole chain on each read; a root entry depends on its own parameter
            // only.
            get => this.IsSelfEnabled && (this.Parent?.IsEnabled ?? true);
            set
            {
                // For example, setting true on an inverted entry writes false, or zero, to its
                // parameter.
                var data = value != this.IsInverted;
                // Writes only this entry's parameter, so while a parent is off IsEnabled still
                // reads false afterwards; BubbleEnabled switches the parents on.
                switch (this.Parameter)
                {
                    case IDeviceParameter<bool> p:
                        p.Data = data;
                        break;
                    case IDeviceParameter<BigInteger> p:
                        p.Data = data ? BigInteger.One : BigInteger.Zero;
                        break;
                    case IDeviceParameter<int> p:
                        p.Data = data ? 1 : 0;
                        break;
                    case IDeviceParameter<byte> p:
                        p.Data = (byte)(data ? 1 : 0);
                        break;
                    default:
                        // Other data types throw, and nothing is written.
                        throw new NotSupportedException("Parameter " + this.Parameter.UniqueId + " cannot hold an enabled state");
                }
            }
        }

        private bool IsSelfEnabled
        {
            get
            {
                object data = this.Parameter.Data;
                bool set;
                switch (data)
                {
                    case null:
                        set = false;
                        break;
                    case bool b:
                        set = b;
                        break;
                    case BigInteger big:
                        set = !big.IsZero;
                        break;
                    case string s:
                        // "True" or "false" in any case parse as such. Any other text counts as
                        // set unless it is empty or "0", so "abc" is set and "0" is not.
                        set = bool.TryParse(s, out var parsed) ? parsed : s.Length > 0 && s != "0";
                        break;
                    default:
                        // Remaining types go through decimal, so any non-zero number counts as
                        // set; data that cannot become a decimal throws here.
                        set = Convert.ToDecimal(data, CultureInfo.InvariantCulture) != 0m;
                        break;
                }

                return set != this.IsInverted;
            }
        }

        /// <summary>
        /// Enables every parent above this entry, so that the parameter this entry enables takes effect.
        /// </summary>
        public void BubbleEnabled()
        {
            // Starts at the nearest parent and leaves this entry's own parameter as it is. Parents
            // already on are not written, so they raise no extra DataChanged.
            for (var parent = this.Parent; parent != null; parent = parent.Parent)
            {
                if (!parent.IsSelfEnabled)
                {
                    // The write raises that parent's DataChanged, which cascades
                    // EnabledStateChanged to the entries below it.
                    parent.IsEnabled = true;
                }
            }
        }

        public void Dispose()
        {
            // Detaches from the parameter and the parent, so this entry is no longer updated and
            // the parent no longer lists it.
            this.Parameter.DataChanged -= this.ParameterOnDataChanged;
            if (this.Parent != null)
            {
                this.Parent.EnabledStateChanged -= this.ParentOnEnabledStateChanged;
                this.Parent.children.Remove(this);
            }
        }

        private void ParameterOnDataChanged(object sender, DeviceDataChangedEventArgs e) => this.RaiseIfChanged();

        private void ParentOnEnabledStateChanged(object sender, EventArgs<bool> e) => this.RaiseIfChanged();

        private void RaiseIfChanged()
        {
            var state = this.IsEnabled;
            if (state != this.lastState)
            {
                this.lastState = state;
                new EventArgs<bool>(state).Raise(this, ref this.EnabledStateChanged);
            }
        }
    }
}
