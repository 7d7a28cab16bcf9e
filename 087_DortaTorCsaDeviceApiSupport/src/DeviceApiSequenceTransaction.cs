/*
 * Runs a device sequence step against the client of a device API device while holding its
 * controller's lock. The sealed DoInvoke checks the context in order (non-null, of type TDevice,
 * with a client wrapper), resolves the controller, locks it, and passes the device and its client
 * to the subclass's DoInvoke.
 */
using DortaTor.Csa.DeviceApiSupport.Resolvers;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;

namespace DortaTor.Csa.DeviceApiSupport
{
    public abstract class DeviceApiSequenceTransaction<TDevice, TClient> : DeviceSequenceTransaction
        where TDevice : class, IDevice, IClientProvider<TClient>
        where TClient : class
    {
        #region Protected Methods

        /// <summary>
        /// Subclasses do their work here, with the controller lock already held and both arguments
        /// known to be non-null.
        /// </summary>
        protected abstract void DoInvoke(TDevice device, TClient client);

        protected sealed override void DoInvoke()
        {
            var context = Context;
            if (context == null)
            {
                throw new InvalidOperationException("Context is null.");
            }

            var device = context as TDevice;
            if (device == null)
            {
                throw new InvalidOperationException($"Context is not the expected type {typeof(TDevice)}");
            }

            if (device.ClientWrapper == null)
            {
                throw new InvalidOperationException($"Client of type {typeof(TClient)} not present.");
            }

            // Find the controller and obtain a lock.
            var controller = Context.ResolveController(null, out IEvalConnector connector);
            if (controller == null)
            {
                throw new InvalidOperationException($"Could not resolve the controller from the given context {Context.GetPath()}");
            }

            // Lock is taken before the try, so Unlock in finally runs only once Lock has returned.
            // An exception from the subclass still releases the lock.
            controller.Lock(1000);
            try
            {
                DoInvoke(device, device.ClientWrapper.Client);
            }
            finally
            {
                controller.Unlock();
            }
        }

        #endregion
    }
}
