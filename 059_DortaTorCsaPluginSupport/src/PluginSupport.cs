/*
 * Extension methods that let any IDevice reach the plugin support classes: each call checks the
 * device with AssertNotNull, then builds a new VirtualParameterSupport or BindingSupport around it
 * without caching, so two calls give two separate instances over the same device.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Interfaces;
using System;

namespace DortaTor.Csa.PluginSupport
{
    public static class PluginSupport
    {
        public static VirtualParameterSupport GetParameterSupport(this IDevice device)
        {
            device.AssertNotNull(nameof(device), "Cannot create support class, device cannot be null.");
            // Only devices that also implement IBuildableDevice qualify; any other device falls
            // through to the InvalidOperationException below.
            if (device is IBuildableDevice t)
            {
                return new VirtualParameterSupport(t);
            }
            throw new InvalidOperationException("Cannot create support module for the device supplied, it is not buildable!");
        }

        public static BindingSupport GetBindingSupport(this IDevice device)
        {
            device.AssertNotNull(nameof(device), "Cannot create support class, device cannot be null.");
            if (device is IBuildableDevice t)
            {
                return new BindingSupport(t);
            }
            throw new InvalidOperationException("Cannot create support module for the device supplied, it is not buildable!");
        }
    }
}
