/*
 * Finds the EvalSubsystem nodes of an ObjectStore tree whose controller components match a
 * hardware id, a component name or an attachment category. Each query takes the root's first
 * EvalSystem child, walks its children and their IControllerComponent children, then maps matching
 * components back to their Parent, keeping only EvalSubsystem parents. Public methods first check
 * their arguments with AssertNotNull and AssertNotNullOrEmpty. The category overloads reuse the
 * plain lookups and filter afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;

namespace DortaTor.Csa.Hardware.UI.Extensions
{
    public static class ObjectStoreExtensions
    {
        public static EvalSubsystem FindByHardwareId(this ObjectStore objectStore, string hardwareId)
        {
            objectStore.AssertNotNull(nameof(ObjectStore));
            hardwareId.AssertNotNullOrEmpty("EvalBoard", "A valid plug-in name argument is required");

            // With no EvalSystem under the root, ?. ends the chain and the method returns null.
            // Otherwise it returns the parent of the first component whose controller has this
            // HardwareId, or null when that parent is not an EvalSubsystem.
            return objectStore.RootNode.Children.OfType<EvalSystem>().FirstOrDefault()?.
                Children.SelectMany(ss => ss.Children.OfType<IControllerComponent>()).
                Where(cmp => cmp.Controller.HardwareId == hardwareId).Select(cmp => cmp.Parent).FirstOrDefault() as EvalSubsystem;
        }

        public static EvalSubsystem FindByHardwareId(this ObjectStore objectStore, string hardwareId, ControllerAttachmentCategory category)
        {
            objectStore.AssertNotNull(nameof(ObjectStore));
            hardwareId.AssertNotNullOrEmpty("EvalBoard", "A valid plug-in name argument is required");

            var result = objectStore.FindByHardwareId(hardwareId);
            // CheckCategory keeps the subsystem only when at least one of its controller
            // components has the category. That component need not be the one matched by hardware
            // id.
            result = CheckCategory(category, result);
            return result;
        }

        public static IEnumerable<EvalSubsystem> FindByName(this ObjectStore objectStore, string name)
        {
            objectStore.AssertNotNull(nameof(ObjectStore));
            name.AssertNotNullOrEmpty("EvalBoard", "A valid plug-in name argument is required");

            // Yields a subsystem once for each of its components whose controller has the name,
            // ordered by that controller's HardwareId. The ?? operator turns a missing EvalSystem
            // into an empty sequence.
            return objectStore.RootNode.Children.OfType<EvalSystem>().FirstOrDefault()?.
                Children.SelectMany(ss => ss.Children.OfType<IControllerComponent>()).
                Where(cb => cb.Controller.HasComponentNamed(name)).OrderBy(cb => cb.Controller.HardwareId).ThenBy(cb=>cb.Controller.HardwareId).Select(cb => cb.Parent).OfType<EvalSubsystem>()
                ?? Enumerable.Empty<EvalSubsystem>();
        }

        public static IEnumerable<EvalSubsystem> FindByName(this ObjectStore objectStore, string name, ControllerAttachmentCategory category)
        {
            objectStore.AssertNotNull(nameof(ObjectStore));
            name.AssertNotNullOrEmpty("EvalBoard", "A valid plug-in name argument is required");

            // The category is tested on every controller component of each found subsystem, not
            // only the named one. A subsystem therefore repeats once per in-category component for
            // each time FindByName returned it.
            return objectStore.FindByName(name).
                SelectMany(ss => ss.Children.OfType<IControllerComponent>()).
                Where(cb => cb.Controller.AttachmentCategory == category).Select(cb => cb.Parent).OfType<EvalSubsystem>();
        }

        public static IEnumerable<EvalSubsystem> FindAll(this ObjectStore objectStore)
        {
            objectStore.AssertNotNull(nameof(ObjectStore));

            var result = objectStore.RootNode.Children.OfType<EvalSystem>().FirstOrDefault();
            // A store without an EvalSystem yields an empty sequence rather than null.
            if (result == null)
            {
                return Enumerable.Empty<EvalSubsystem>();
            }
            result.AssertNotNull(nameof(EvalSystem), "ObjectStore RootNode must contain an EvalSystem");

            // Produces one entry per controller component, ordered by its controller's HardwareId,
            // so a subsystem holding several components appears several times.
            return result.
                Children.SelectMany(ss => ss.Children.OfType<IControllerComponent>()).OrderBy(cbb => cbb.Controller.HardwareId).Select(cbb => cbb.Parent).OfType<EvalSubsystem>();
        }

        public static IEnumerable<EvalSubsystem> FindAll(this ObjectStore objectStore, ControllerAttachmentCategory category)
        {
            objectStore.AssertNotNull(nameof(ObjectStore));

            return objectStore.FindAll().
                SelectMany(ss => ss.Children.OfType<IControllerComponent>()).
                Where(cb => cb.Controller.AttachmentCategory == category).Select(cb => cb.Parent).OfType<EvalSubsystem>();
        }

        private static EvalSubsystem CheckCategory(ControllerAttachmentCategory category, EvalSubsystem result)
        {
            // Example: a subsystem whose components have two different categories passes for
            // either of them and becomes null for any other category.
            if (result != null && !result.Children.OfType<IControllerComponent>().
                                    Where(cbb => cbb.Controller.AttachmentCategory == category).Any())
            {
                result = null;
            }

            return result;
        }
    }
}
