/*
 * Keeps one enable entry per device parameter and lets callers look an entry up by its parameter.
 * Entries come from AddEnable calls or from Load. Load walks the XML tree recursively and hands
 * each resolved parameter to AddEnable, with the nearest resolved ancestor as its parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// The tree of parameters of a device that enable other parameters, built by code (AddEnable) or from the
    /// device's EnableHierarchy XML: nested &lt;Enable Parameter="id" Inverted="false"&gt; elements.
    /// </summary>
    public class DeviceParameterEnableHierarchy
    {
        /// <summary>
        /// Keyed by the parameter object, so a parameter has at most one entry.
        /// </summary>
        private readonly Dictionary<IDeviceParameter, DeviceParameterEnable> enables = new Dictionary<IDeviceParameter, DeviceParameterEnable>();

        public DeviceParameterEnableHierarchy(IDevice device)
        {
            this.Device = device;
        }

        public IDevice Device { get; }

        public IEnumerable<DeviceParameterEnable> Enables => this.enables.Values;

        /// <summary>
        /// Gets the entry of a parameter, or null when the parameter is not in the hierarchy.
        /// </summary>
        public DeviceParameterEnable this[IDeviceParameter parameter]
        {
            get
            {
                if (parameter == null)
                {
                    return null;
                }

                this.enables.TryGetValue(parameter, out var enable);
                return enable;
            }
        }

        public DeviceParameterEnable AddEnable(DeviceParameterEnable parent, IDeviceParameter parameter, bool isInverted)
        {
            parameter.AssertNotNull(nameof(parameter));
            // A parameter added twice keeps its first entry; the parent and isInverted of the
            // later call are ignored.
            if (this.enables.TryGetValue(parameter, out var existing))
            {
                return existing;
            }

            var enable = new DeviceParameterEnable(parent, parameter, isInverted, this.Device);
            this.enables.Add(parameter, enable);
            return enable;
        }

        public void Load(XElement hierarchy)
        {
            hierarchy.AssertNotNull(nameof(hierarchy));
            foreach (var element in hierarchy.Elements())
            {
                this.Load(null, element);
            }
        }

        /// <summary>
        /// An element with no id, or whose parameter the device lacks, adds nothing and passes its
        /// own parent on, so its children attach to the nearest resolved ancestor: for A &gt; X
        /// &gt; B with X unknown, B's parent is A.
        /// </summary>
        private void Load(DeviceParameterEnable parent, XElement element)
        {
            // The id comes from the first of Parameter, ParameterId or UniqueId that is present; a
            // missing Inverted attribute reads as false.
            var id = (string)element.Attribute("Parameter") ?? (string)element.Attribute("ParameterId") ?? (string)element.Attribute("UniqueId");
            var inverted = (bool?)element.Attribute("Inverted") ?? false;
            DeviceParameterEnable enable = parent;
            if (!string.IsNullOrEmpty(id))
            {
                // With no device or no parameter collection, every id is logged as not found.
                if (this.Device?.Parameters != null && this.Device.Parameters.TryGetParameter(id, true, out var parameter))
                {
                    enable = this.AddEnable(parent, parameter, inverted);
                }
                else
                {
                    TraceLogger.WriteLine("Enable hierarchy: parameter " + id + " not found");
                }
            }

            foreach (var child in element.Elements())
            {
                this.Load(enable, child);
            }
        }
    }
}
