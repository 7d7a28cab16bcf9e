/*
 * One object serves every step of a fluent binding builder: each step stores its argument and
 * returns the same object as the next step's interface, and SetConverter reads what was stored to
 * create the binding in the device's internal binding collection. Calls go in the order source
 * device (optional), sources, targets, converter.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.PluginSupport.Builders.Bindings.Interfaces;

namespace DortaTor.Csa.PluginSupport.Builders
{
    /// <summary>
    /// The steps of one binding: source device (across devices only), sources, targets, converter.
    /// </summary>
    internal class BindingBuilderSteps : ISetSourceDeviceStep, ISetSourceParameterStep, ISetTargetParameterStep, ISetConverterStep
    {
        private readonly IBuildableDevice device;
        /// <summary>
        /// Stays null unless SetSourceDevice was called; null makes SetConverter create a binding
        /// within the building device.
        /// </summary>
        private IDevice sourceDevice;
        private IEnumerable<IDeviceParameter> sources;
        private IEnumerable<IDeviceParameter> targets;

        internal BindingBuilderSteps(IBuildableDevice device)
        {
            this.device = device;
        }

        public ISetSourceParameterStep SetSourceDevice(IDevice sourceDevice)
        {
            sourceDevice.AssertNotNull(nameof(sourceDevice));
            this.sourceDevice = sourceDevice;
            return this;
        }

        public ISetTargetParameterStep SetSourceParameter(params IDeviceParameter[] sources)
        {
            // With params, a call with no parameters passes an empty array, which passes this
            // check.
            sources.AssertNotNull(nameof(sources));
            this.sources = sources;
            return this;
        }

        public ISetConverterStep SetTargetParameter(params IDeviceParameter[] targets)
        {
            targets.AssertNotNull(nameof(targets));
            this.targets = targets;
            return this;
        }

        /// <summary>
        /// The two delegates are wrapped in an ActionConverter, so both overloads create the
        /// binding the same way.
        /// </summary>
        public DeviceParameterBinding SetConverter(
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> convertTo,
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> convertFrom)
            => this.SetConverter(new ActionConverter(convertTo, convertFrom));

        public DeviceParameterBinding SetConverter(DeviceParameterConverter converter)
        {
            // CreateBinding takes the targets before the sources.
            var bindings = this.device.GetInternalParameterBindingsCollection();

            // Across devices the targets belong to the building device and the sources to the source device.
            return this.sourceDevice == null
                ? bindings.CreateBinding(this.targets, this.sources, converter)
                : bindings.CreateBinding(this.targets, this.sources, converter, this.device as IDevice, this.sourceDevice);
        }
    }
}
