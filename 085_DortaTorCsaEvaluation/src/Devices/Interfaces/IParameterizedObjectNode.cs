using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    /// <summary>
    /// An object node that also maintains a device parameter collection for which
    /// values may be overridden (in memory only).
    /// </summary>
    public interface IParameterizedObjectNode : IObjectNode, INotifyCollectionChanged
    {
        /// <summary>
        /// Raised after parameter values are overridden.
        /// </summary>
        event EventHandler<EventArgs> ParametersOverridden;

        IDeviceParameterCollection Parameters { get; }

        /// <summary>
        /// Overrides parameter values in memory only, keyed by parameter name.
        /// </summary>
        void ApplyParameterOverrides(StringKeyDictionary<string> parameters);        

        /// <summary>
        /// Removes the overrides for the named parameters.
        /// </summary>
        void RemoveParameterOverrides(IEnumerable<string> parameters);
    }

}
