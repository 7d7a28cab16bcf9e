using System;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.PluginSupport
{
    /// <summary>
    /// Virtual parameter support for plugin devices: creates virtual parameters and adds them to the
    /// device's own parameters. The unique id is the name, so the device finds the parameter as
    /// "virtual-parameter-" + name.
    /// </summary>
    public class VirtualParameterSupport
    {
        private readonly IBuildableDevice device;

        internal VirtualParameterSupport(IBuildableDevice device)
        {
            device.AssertNotNull(nameof(device));
            this.device = device;
        }

        public VirtualParameterSupport CreateBooleanParameter(string name, bool defaultData, Widgets widget = Widgets.Default)
            => this.CreateParameter(name, defaultData, new EmptyValidator<bool>(), widget);

        public VirtualParameterSupport CreateIntegerParameter(string name, int defaultData, Widgets widget = Widgets.Default)
            => this.CreateParameter(name, defaultData, new EmptyValidator<int>(), widget);

        public VirtualParameterSupport CreateIntegerParameter(string name, int defaultData, IValidator<int> validator, Widgets widget = Widgets.Default)
            => this.CreateParameter(name, defaultData, validator, widget);

        public VirtualParameterSupport CreateDecimalParameter(string name, decimal defaultData, IValidator<decimal> validator, Widgets widget = Widgets.Default)
            => this.CreateParameter(name, defaultData, validator, widget);

        public VirtualParameterSupport CreateStringParameter(string name, string defaultData, Widgets widget = Widgets.Default)
            => this.CreateParameter(name, defaultData, new EmptyValidator<string>(), widget);

        /// <summary>
        /// Adds a parameter that the plugin built itself to the device's parameters.
        /// </summary>
        public VirtualParameterSupport AddVirtualParameter(IDeviceParameter parameter)
        {
            parameter.AssertNotNull(nameof(parameter));
            this.device.AddToInternalParameters(parameter);
            return this;
        }

        private VirtualParameterSupport CreateParameter<T>(string name, T defaultData, IValidator<T> validator, Widgets widget)
            where T : IEquatable<T>
        {
            name.AssertNotNull(nameof(name));

            // Plug-ins look the parameter up as "virtual-parameter-" and the name in lower case.
            return this.AddVirtualParameter(new VirtualParameter<T>(name, name.ToLowerInvariant(), defaultData, validator, widget));
        }
    }
}
