/*
 * Updates a controller's platform files synchronously after a series of precondition checks.
 * DoInvoke reads the Controller property, which must be set beforehand, and looks up the
 * controller's resource interfaces for a platform updater and a platform provider. It requires a
 * platform wrapper, and it requires that the controller manager does not report the controller as
 * acquired. It then runs the update, and if any file changed it forces the controller to detach.
 * Each failed check throws InvalidOperationException before anything is updated.
 */
using System;

using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.DeviceApiSupport.UI.Transactions
{
    public sealed class AsyncUpdatePlatformTransaction : Transaction
    {
        private readonly ControllerManager controllerManager;

        private IController controller;

        public AsyncUpdatePlatformTransaction(ControllerManager controllerManager)
        {
            // The manager is asserted here because DoInvoke calls it without a null check.
            controllerManager.AssertNotNull(nameof(controllerManager));
            this.controllerManager = controllerManager;
        }

        public IController Controller
        {
            get
            {
                return controller;
            }

            set
            {
                // Assigning the same instance does nothing, and no change notification is raised
                // in either case.
                if(controller != value)
                {
                    controller = value;
                }
            }
        }

        protected override void DoInvoke()
        {
            bool platformUpdated = false;

            // The type test also fails when Controller is null, so an unset controller stops here.
            if (!(Controller is IControllerResourceProvider resourceProvider))
            {
                throw new InvalidOperationException("Controller resource provider must not be null.");
            }

            if (!resourceProvider.TryGetResourceInterface(out IPlatformUpdater platformUpdater))
            {
                throw new InvalidOperationException("Controller does not expose a platform update function.");
            }

            if(!resourceProvider.TryGetResourceInterface(out IPlatformProvider platformProvider))
            {
                throw new InvalidOperationException("Controller does not expose a platform for updating.");
            }

            if(platformProvider.PlatformWrapper == null)
            {
                throw new InvalidOperationException("Controller platform does not exist.");
            }

            // This check comes after all interface lookups, so a controller in use is refused
            // before the updater touches any file.
            if (controllerManager.IsControllerAcquired(Controller))
            {
                throw new InvalidOperationException("Controller must not be in use while updating the platform files.");
            }

            // The updater reports through the out flag whether any file changed.
            platformUpdater.UpdatePlatform(platformProvider.PlatformWrapper, out platformUpdated);

            if (platformUpdated)
            {
                // The update has already run by this point, so a missing detach interface throws
                // with the files already changed.
                if (!resourceProvider.TryGetResourceInterface(out IControllerDetach controllerDetacher))
                {
                    throw new InvalidOperationException("Controller does not expose a way to restart.");
                }

                controllerDetacher.ForceDetach();
            }
        }
    }
}
