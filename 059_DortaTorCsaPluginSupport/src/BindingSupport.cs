/*
 * Gives a plugin fluent calls for wiring device parameters together on one buildable device. Every
 * binding overload turns its arguments into target and source sequences, wrapping a single
 * parameter in a one-element array. It then forwards them with a converter to the same internal
 * parameter-bindings collection of that device, and returns the same instance so calls can be
 * chained. Action-based overloads first turn their two plain callbacks into an ActionConverter.
 * The class keeps no binding state of its own, so RefreshBindings and GetBindingBuilder also just
 * reach the stored device.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.PluginSupport.Builders.Bindings.Interfaces;

namespace DortaTor.Csa.PluginSupport
{
    /// <summary>
    /// Binding support for plugin devices.
    /// </summary>
    public class BindingSupport
    {
        /// <summary>
        /// Device for the support.
        /// </summary>
        private readonly IBuildableDevice device;

        /// <summary>
        /// Initializes a new instance of the <see cref="BindingSupport"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        internal BindingSupport(IBuildableDevice device)
        {
            // The device is checked here once, because every later call dereferences it without
            // any further check.
            device.AssertNotNull(nameof(device));
            this.device = device;
        }

        #region Creating Parameter Bindings With Converter Class

        /// <summary>
        /// Single target, single source, with explicit parent devices: both parameters become
        /// one-element arrays so the call reaches the collection's sequence-based CreateBinding,
        /// and tgtParent and srcParent pass through unchanged.
        /// </summary>
        public BindingSupport CreateBinding(IDeviceParameter target, IDeviceParameter source,
                                            DeviceParameterConverter converter, IDevice tgtParent, IDevice srcParent)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(
                new[] { target }, new[] { source }, converter, tgtParent, srcParent);
            return this;
        }

        /// <summary>
        /// One target fed by several sources; the sources sequence is passed as given and only the
        /// target is wrapped.
        /// </summary>
        public BindingSupport CreateBinding(IDeviceParameter target, IEnumerable<IDeviceParameter> sources,
                                            DeviceParameterConverter converter, IDevice tgtParent, IDevice srcParent)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(
                new[] { target }, sources, converter, tgtParent, srcParent);
            return this;
        }

        /// <summary>
        /// Several targets driven by one source; only the source is wrapped in an array.
        /// </summary>
        public BindingSupport CreateBinding(IEnumerable<IDeviceParameter> targets, IDeviceParameter source,
                                            DeviceParameterConverter converter, IDevice tgtParent, IDevice srcParent)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(
                targets, new[] { source }, converter, tgtParent, srcParent);
            return this;
        }

        /// <summary>
        /// Both sides are already sequences, so nothing is wrapped; the other parent-aware
        /// overloads reduce to this same call.
        /// </summary>
        public BindingSupport CreateBinding(IEnumerable<IDeviceParameter> targets, IEnumerable<IDeviceParameter> sources,
                                            DeviceParameterConverter converter, IDevice tgtParent, IDevice srcParent)
        {
            this.device.GetInternalParameterBindingsCollection()
                .CreateBinding(targets, sources, converter, tgtParent, srcParent);
            return this;
        }

        /// <summary>
        /// Same shape as the converter overloads with parents, but the converter is built from
        /// convertTo and convertFrom by GetConverterFromActions, so either action may be null and
        /// that direction then gets no delegate.
        /// </summary>
        public BindingSupport CreateMultiDeviceActionBinding(IDeviceParameter target, IDeviceParameter source,
                                                             Action convertTo, Action convertFrom,
                                                             IDevice tgtParent, IDevice srcParent)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(
                new[] { target }, new[] { source }, this.GetConverterFromActions(convertTo, convertFrom),
                tgtParent, srcParent);
            return this;
        }

        /// <summary>
        /// Sequences on both sides; a new ActionConverter is built for this call from the two
        /// actions.
        /// </summary>
        public BindingSupport CreateMultiDeviceActionBinding(IEnumerable<IDeviceParameter> targets,
                                                             IEnumerable<IDeviceParameter> sources,
                                                             Action convertTo, Action convertFrom,
                                                             IDevice tgtParent, IDevice srcParent)
        {
            this.device.GetInternalParameterBindingsCollection()
                .CreateBinding(targets, sources, this.GetConverterFromActions(convertTo, convertFrom), tgtParent, srcParent);
            return this;
        }

        /// <summary>
        /// One target wrapped, several sources passed as given, with the action-built converter.
        /// </summary>
        public BindingSupport CreateMultiDeviceActionBinding(IDeviceParameter target,
                                                             IEnumerable<IDeviceParameter> sources,
                                                             Action convertTo, Action convertFrom,
                                                             IDevice tgtParent, IDevice srcParent)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(
                new[] { target }, sources, this.GetConverterFromActions(convertTo, convertFrom), tgtParent, srcParent);
            return this;
        }

        /// <summary>
        /// Several targets passed as given, one source wrapped, with the action-built converter.
        /// </summary>
        public BindingSupport CreateMultiDeviceActionBinding(IEnumerable<IDeviceParameter> targets,
                                                             IDeviceParameter source,
                                                             Action convertTo, Action convertFrom,
                                                             IDevice tgtParent, IDevice srcParent)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(
                targets, new[] { source }, this.GetConverterFromActions(convertTo, convertFrom), tgtParent, srcParent);
            return this;
        }

        #endregion
        #region Creating Parameter Bindings With Converter Class

        /// <summary>
        /// Overloads from here on omit the parent devices and call the collection's three-argument
        /// CreateBinding; a single target and a single source are each wrapped in a one-element
        /// array.
        /// </summary>
        public BindingSupport CreateBinding(IDeviceParameter target, IDeviceParameter source,
                                            DeviceParameterConverter converter)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(
                new[] { target }, new[] { source }, converter);
            return this;
        }

        /// <summary>
        /// One target wrapped, sources passed as given.
        /// </summary>
        public BindingSupport CreateBinding(IDeviceParameter target, IEnumerable<IDeviceParameter> sources,
                                            DeviceParameterConverter converter)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(
                new[] { target }, sources, converter);
            return this;
        }

        /// <summary>
        /// Targets passed as given, single source wrapped.
        /// </summary>
        public BindingSupport CreateBinding(IEnumerable<IDeviceParameter> targets, IDeviceParameter source,
                                            DeviceParameterConverter converter)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(targets, new[] { source }, converter);
            return this;
        }

        /// <summary>
        /// Direct pass-through with no wrapping.
        /// </summary>
        public BindingSupport CreateBinding(IEnumerable<IDeviceParameter> targets, IEnumerable<IDeviceParameter> sources,
                                            DeviceParameterConverter converter)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(targets, sources, converter);
            return this;
        }


        /// <summary>
        /// The parentless action overloads mirror the ones above: the actions become an
        /// ActionConverter through GetConverterFromActions, a fresh one per call, and single
        /// parameters are wrapped in arrays.
        /// </summary>
        public BindingSupport CreateActionBinding(IDeviceParameter target, IDeviceParameter source,
                                                  Action convertTo, Action convertFrom)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(new[] { target }, new[] { source },
                this.GetConverterFromActions(convertTo, convertFrom));
            return this;
        }

        /// <summary>
        /// Both sides are sequences, so only the converter is derived.
        /// </summary>
        public BindingSupport CreateActionBinding(IEnumerable<IDeviceParameter> targets,
                                                  IEnumerable<IDeviceParameter> sources,
                                                  Action convertTo, Action convertFrom)
        {
            this.device.GetInternalParameterBindingsCollection()
                .CreateBinding(targets, sources, this.GetConverterFromActions(convertTo, convertFrom));
            return this;
        }

        /// <summary>
        /// Single target wrapped; sources passed through.
        /// </summary>
        public BindingSupport CreateActionBinding(IDeviceParameter target, IEnumerable<IDeviceParameter> sources,
                                                  Action convertTo, Action convertFrom)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(new[] { target }, sources,
                this.GetConverterFromActions(convertTo, convertFrom));
            return this;
        }

        /// <summary>
        /// Targets passed through; single source wrapped.
        /// </summary>
        public BindingSupport CreateActionBinding(IEnumerable<IDeviceParameter> targets, IDeviceParameter source,
                                                  Action convertTo, Action convertFrom)
        {
            this.device.GetInternalParameterBindingsCollection().CreateBinding(targets, new[] { source },
                this.GetConverterFromActions(convertTo, convertFrom));
            return this;
        }

        #endregion

        /// <summary>
        /// Each call returns a new BindingBuilder over the same device, giving a step-based
        /// alternative to the overloads above.
        /// </summary>
        public BindingBuilder GetBindingBuilder ()
        {
            return new BindingBuilder (device);
        }

        /// <summary>
        /// Delegates to the device's bindings collection; unlike the creation methods it returns
        /// void, so it ends a chain.
        /// </summary>
        public void RefreshBindings()
        {
            device.GetInternalParameterBindingsCollection().RefreshBindings();
        }

        #region Private Methods

        /// <summary>
        /// Adapts parameterless actions to the two-argument delegates ActionConverter takes: each
        /// non-null action is wrapped in a lambda that ignores both arguments and just invokes it,
        /// and a null action is passed as null. For example, convertTo set and convertFrom null
        /// selects the third branch, giving a converter with only its first delegate.
        /// </summary>
        private ActionConverter GetConverterFromActions(Action convertTo, Action convertFrom)
        {
            if (convertTo != null && convertFrom != null)
                return new ActionConverter((prov, cons) => convertTo?.Invoke(),
                    (prov, cons) => convertFrom.Invoke());
            // Only convertFrom given: the first delegate slot stays null.
            if (convertTo == null && convertFrom != null)
                return new ActionConverter(null, (prov, cons) => convertFrom.Invoke());
            if (convertTo != null && convertFrom == null)
                return new ActionConverter((prov, cons) => convertTo.Invoke(), null);
            // Both actions null: a converter with no delegates is still returned, never null.
            return new ActionConverter(null, null);
        }

        #endregion
    }
}
