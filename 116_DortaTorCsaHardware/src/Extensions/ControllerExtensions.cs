using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.Hardware.Extensions
{
    /// <summary>
    /// Extensions for Hardware.Controller
    /// </summary>
    public static class ControllerExtensions
    {
        /// <summary>
        /// Determines whether [contains] [the specified comma separated components].
        /// </summary>
        /// <param name="commaSeparatedComponents">The comma separated components.</param>
        /// <param name="component">The component.</param>
        /// <returns>
        ///   <c>true</c> if [contains] [the specified comma separated components]; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasComponent(this string commaSeparatedComponents, string component)
        {
            // Exact, case-sensitive match after trimming. For example "A, B" has component "B" but
            // not "b". A null receiver or component throws.
            return commaSeparatedComponents.Split(',').Any(cmp => cmp.Trim().Equals(component.Trim()));
        }

        /// <summary>
        /// Determines whether the specified controller has component named.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="name">The component name.</param>
        /// <returns>
        ///   <c>true</c> if the specified controller has component named; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasComponentNamed(this IController controller, string name)
        {
            bool hasComponentNames;
            var componentNames = controller.GetComponentNames(out hasComponentNames);

            // Unlike HasComponent, this match ignores case. Without any detected boards it returns
            // false and does not parse the placeholder text.
            return hasComponentNames && componentNames.Split(',').Select(x => x.Trim()).Contains(name, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the component names.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="hasComponentNames">if set to <c>true</c> [has component names].</param>
        /// <returns>System.String.</returns>
        public static string GetComponentNames(this IController controller, out bool hasComponentNames)
        {
            var componentNames = new List<string>();
            try
            {
                // Components without IHardwareInfo are left out, along with the controller and
                // interposer boards themselves.
                foreach (var component in controller.SystemInfo.Components)
                {
                    var info = component.Info as IHardwareInfo;
                    if (info != null && info.Usage != HardwareUsage.Controller && info.Usage != HardwareUsage.Interposer)
                    {
                        componentNames.Add(component.Info.Name);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is swallowed, for example when the collection
                // changes during enumeration. The names gathered so far are kept.
                TraceLogger.WriteLine("Error while getting controller component names\n{0}", ex);
            }

            hasComponentNames = componentNames.Any();

            // The placeholder text is returned for display. Callers have to check
            // hasComponentNames and not this text.
            return hasComponentNames ? string.Join(", ", componentNames) : "No daughterboards detected";
        }

        /// <summary>
        /// Gets a list of plugins supporting this controller.
        /// </summary>
        /// <param name="controller">The controller.</param>
        public static IEnumerable<IPlugin> GetSupportingPlugins(this IController controller)
        {
            controller.AssertNotNull("controller");

            return
                controller.SystemInfo.Components.Where(c => (c.Info as IHardwareInfo)?.Usage != HardwareUsage.Controller)
                    .OfType<IPluginArtefact>()
                    .Select(a => a.SourcePlugin)
                    .Where(p => p != null)
                    .ToList();
        }
    }
}
