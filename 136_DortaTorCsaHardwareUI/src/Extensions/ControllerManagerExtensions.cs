/*
 * Answers lookups over a ControllerManager's ControllerList by hardware id, component name,
 * component id or attachment category. Category overloads run the unfiltered lookup and then drop
 * controllers of other categories. Name lookups order by HardwareId through NameSort, then
 * FilterNames keeps controllers that list the name. Sequence results are deferred LINQ queries, so
 * they read the list only when enumerated.
 */
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;

namespace DortaTor.Csa.Hardware.UI.Extensions
{
    public static class ControllerManagerExtensions
    {
        /// <summary>
        /// Matches HardwareId with string ==, so the match is ordinal and case-sensitive; returns
        /// null when no controller matches or the list is empty.
        /// </summary>
        public static IController FindByHardwareId(this ControllerManager controllerManager, string hardwareId)
        {
            return controllerManager.ControllerList.FirstOrDefault(ctl => ctl.HardwareId == hardwareId);
        }

        public static IController FindByHardwareId(this ControllerManager controllerManager, string hardwareId, ControllerAttachmentCategory category)
        {
            // Only the first controller with this id is checked. If its category differs, the
            // result is null even when a later controller with the same id has the requested
            // category.
            var result = controllerManager.FindByHardwareId(hardwareId);
            result = (result != null && (result.AttachmentCategory == category)) ? result : null;
            return result;
        }

        public static IEnumerable<IController> FindByName(this ControllerManager controllerManager, string name)
        {
            return NameSort(controllerManager.ControllerList).FilterNames(name);
        }

        public static IEnumerable<IController> FindByName(this ControllerManager controllerManager, string name, ControllerAttachmentCategory category)
        {
            return controllerManager.FindByName(name, ctl => ctl.AttachmentCategory == category);
        }

        public static IEnumerable<IController> FindByName(this ControllerManager controllerManager, string name, System.Func<IController,bool> filter)
        {
            return NameSort(controllerManager.ControllerList.Where(filter)).FilterNames(name);
        }

        public static IEnumerable<IController> FindByComponentId(this ControllerManager controllerManager, string componentId)
        {
            // Flattens each controller's SystemInfo.Components into controller/component pairs, so
            // a controller is yielded once for every one of its components whose ComponentId
            // matches. OrderBy is stable, so controllers of the same category keep list order.
            return controllerManager.ControllerList.SelectMany(ctl => ctl.SystemInfo.Components, (ctl, c) => new { Controller = ctl, ComponentId = (c.Info).ComponentId }).Where(o => o.ComponentId == componentId).Select(o => o.Controller).OrderBy(o=>o.AttachmentCategory);
        }

        public static IEnumerable<IController> FindByComponentId(this ControllerManager controllerManager, string componentId, ControllerAttachmentCategory category)
        {
            return controllerManager.FindByComponentId(componentId).Where(c => c.AttachmentCategory == category);
        }

        public static IEnumerable<IController> FindAll(this ControllerManager controllerManager)
        {
            return controllerManager.ControllerList.OrderBy(ctl => ctl.HardwareId);
        }

        public static IEnumerable<IController> FindAll(this ControllerManager controllerManager, ControllerAttachmentCategory category)
        {
            // NameSort re-sorts FindAll's output by HardwareId before the category filter, so the
            // result stays ordered by HardwareId.
            return controllerManager.FindAll().NameSort().Where(ctl => ctl.AttachmentCategory == category);  
        }

        private static IEnumerable<IController> FilterNames(this IEnumerable<IController> controllers, string name)
        {
            // Keeps a controller when HasComponent finds the requested name among the names
            // returned by GetComponentNames.
            return controllers.Where(ctl => { bool valid; return ctl.GetComponentNames(out valid).HasComponent(name); });
        }

        private static IEnumerable<IController> NameSort(this IEnumerable<IController> controllers)
        {
            return controllers.OrderBy(ctl => { bool validNames; ctl.GetComponentNames(out validNames); return (ctl.HardwareId); }).ThenBy(ctl => ctl.HardwareId);
        }
    }
}
