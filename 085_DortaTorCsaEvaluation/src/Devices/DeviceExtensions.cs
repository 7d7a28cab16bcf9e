/*
 * Extension methods that give any IDevice shared helpers: snapshots of its parameters filtered by
 * computed status and data type, lookup of one parameter by id, a plugin identifier resolved
 * through a fallback chain, validation messages, and edits to its wizard collection. The typed
 * parameter listing builds on the untyped one. The parameter and plugin helpers call AssertNotNull
 * on the device before reading it; the message and wizard helpers do not.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.Devices
{
    public static class DeviceExtensions
    {
        /// <summary>
        /// Only hands the device to a new SuspendedPollingToken; disposing the returned object is
        /// the caller's job, as with any IDisposable.
        /// </summary>
        public static IDisposable SuspendPolling(this IDevice device)
        {
            return new SuspendedPollingToken(device);
        }

        /// <summary>
        /// Lists the parameters of a device by unique id; computed (expression) parameters only when asked for.
        /// </summary>
        public static IEnumerable<DeviceParameterKeyValuePair> GetDeviceParameters(this IDevice device, bool includeComputed)
        {
            device.AssertNotNull(nameof(device));
            // A device with a null Parameters collection yields an empty list. ToList takes a
            // snapshot, so later changes to the collection do not show up in the result. With
            // includeComputed false every ExpressionParameter is dropped, and each remaining
            // parameter is keyed by its UniqueId.
            return (device.Parameters ?? Enumerable.Empty<IDeviceParameter>())
                   .Where(p => includeComputed || !(p is ExpressionParameter))
                   .Select(p => new DeviceParameterKeyValuePair(p.UniqueId, p))
                   .ToList();
        }

        /// <summary>
        /// Lists the parameters of a device whose data is of type <typeparamref name="T"/>.
        /// </summary>
        public static IEnumerable<DeviceParameterKeyValuePair<T>> GetDeviceParameters<T>(this IDevice device, bool includeComputed)
            where T : IEquatable<T>
        {
            // Reuses the untyped listing, then keeps only parameters implementing
            // IDeviceParameter<T>; for T = int, a parameter implementing only
            // IDeviceParameter<double> is dropped.
            return device.GetDeviceParameters(includeComputed)
                         .Where(p => p.Value is IDeviceParameter<T>)
                         .Select(p => new DeviceParameterKeyValuePair<T>(p.Key, (IDeviceParameter<T>)p.Value))
                         .ToList();
        }

        /// <summary>
        /// Finds a parameter of the device by its unique id.
        /// </summary>
        public static bool TryGetParameter<T>(this IDevice device, string uniqueId, bool ignoreCase, out T parameter)
            where T : class, IDeviceParameter
        {
            device.AssertNotNull(nameof(device));
            parameter = null;
            // Reports false when no parameter matches uniqueId, when the match is not a T (the as
            // cast then leaves parameter null), and when Parameters is null.
            if (device.Parameters != null && device.Parameters.TryGetParameter(uniqueId, ignoreCase, out var found))
            {
                parameter = found as T;
            }

            return parameter != null;
        }

        public static string GetPluginId(this IDevice device)
        {
            device.AssertNotNull(nameof(device));
            var plugin = device as IObjectNode;
            // The null-conditional call gives null for a device that is not an IObjectNode, and
            // comparing with true turns that into a skip rather than an error.
            if (plugin?.TryGetPlugin(out var pluginTmp) == true)
            {
                if (!string.IsNullOrEmpty(pluginTmp.PluginId))
                {
                    return pluginTmp.PluginId;
                }
            }

            // Fallback order: the plugin's non-empty PluginId, then the ComponentId from Info when
            // the device is an IEvalComponent with Info, then ComponentName().
            return (device as IEvalComponent)?.Info?.ComponentId ?? device.ComponentName();
        }

        public static ValidationMessage AddErrorMessage(this IDevice device, string message, string propertyName = "", ValidationMessageCode code = ValidationMessageCode.None)
        {
            var provider = ValidationMessageService.OpenProvider();
            // An empty or null propertyName attaches the message to the device's name instead.
            var target = string.IsNullOrEmpty(propertyName) ? device.Name : propertyName;
            return provider.AddMessage(device, target, ValidationMessageType.Error, code, message);
        }

        public static ValidationMessage AddInfoMessage(this IDevice device, string message, string propertyName = "", ValidationMessageCode code = ValidationMessageCode.None)
        {
            // Same targeting as AddErrorMessage; only the message type differs.
            var provider = ValidationMessageService.OpenProvider();
            var target = string.IsNullOrEmpty(propertyName) ? device.Name : propertyName;
            return provider.AddMessage(device, target, ValidationMessageType.Info, code, message);
        }

        public static ValidationMessage AddWarningMessage(this IDevice device, string message, string propertyName = "", ValidationMessageCode code = ValidationMessageCode.None)
        {
            // Same targeting as AddErrorMessage, with the Warning type.
            var provider = ValidationMessageService.OpenProvider();
            var target = string.IsNullOrEmpty(propertyName) ? device.Name : propertyName;
            return provider.AddMessage(device, target, ValidationMessageType.Warning, code, message);
        }
         
        /// <summary>
        /// The wizard helpers silently do nothing when Wizards is not an
        /// IModifiableWizardCollection, including when it is null.
        /// </summary>
        public static void AddWizard(this IDevice device, Wizard.Wizard wizard)
        {
            (device.Wizards as IModifiableWizardCollection)?.AddWizard(wizard);
        }

        public static void RemoveWizard(this IDevice device, string wizardUniqueId)
        {
            (device.Wizards as IModifiableWizardCollection)?.RemoveWizard(wizardUniqueId);
        }

        public static void AddWizards(this IDevice device, IEnumerable<Wizard.Wizard> wizardsToAdd)
        {
            (device.Wizards as IModifiableWizardCollection)?.AddWizards(wizardsToAdd);
        }

        public static void ClearWizards(this IDevice device)
        {
            (device.Wizards as IModifiableWizardCollection)?.ClearWizards();
        }
    }
}
