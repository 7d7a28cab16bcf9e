/*
 * Tracks the hardware controller a transaction acts on through a weak reference plus two
 * scriptable identifiers. The Controller setter stores the object and copies its hardware id and
 * component id. The getter returns the stored object while it is still alive, and otherwise finds
 * it again in the controller manager's current list. A hardware id match is preferred, with
 * component id as the fallback and ties left to the subclass. Reads and writes of the reference
 * take the shared lock, which subclasses reach through SyncObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware
{
    /// <summary>
    /// Abstract class for a transaction which can operate on a hardware controller.
    /// </summary>
    public abstract class ControllerTransaction : Transaction
    {
        private readonly IEvalSystemManager systemManager;
        private readonly ControllerManager controllerManager;
        /// <summary>
        /// Held weakly so the transaction does not keep a controller alive; once it is collected,
        /// the stored ids are used to find it again.
        /// </summary>
        private readonly WeakReference ctrlRef = new WeakReference(null);
        private readonly object syncObject = new object();
        
        private string controllerHardwareId;
        private string controllerId;

        protected ControllerTransaction(IEvalSystemManager systemManager, ControllerManager controllerManager)
        {
            this.systemManager = systemManager;
            this.controllerManager = controllerManager;
        }

        /// <summary>
        ///     Give clients access to the controller to be operated on.
        /// </summary>
        public virtual IController Controller
        {
            get
            {
                lock (syncObject)
                {
                    var c = ctrlRef.Target as IController;
                    if (c != null) return c;
                    return ResolveController();
                }
            }

            set
            {
                lock (syncObject)
                {
                    ctrlRef.Target = value;

                    // Copying the ids lets a later get, or a script that sets only these
                    // properties, resolve the same controller.
                    ControllerHardwareId = value.HardwareId;
                    ControllerId = value.ControllerComponentInfo.ComponentId;
                }
            }
        }

        [TransactionProperties(IsScriptable = true)]
        public virtual string ControllerHardwareId
        {
            get { return controllerHardwareId; }
            set { controllerHardwareId = value; }
        }

        [TransactionProperties(IsScriptable = true)]
        public virtual string ControllerId
        {
            get { return controllerId; }
            set { controllerId = value; }
        }

        protected object SyncObject { get { return syncObject;} }
        protected IEvalSystemManager SystemManager { get { return systemManager; } }
        protected ControllerManager ControllerManager { get { return controllerManager; } }

        /// <summary>
        /// Runs under syncObject when the getter finds no live target. A blank id skips its step,
        /// so with both ids blank the result is null.
        /// </summary>
        protected virtual IController ResolveController()
        {
            IController ctrl = null;
            var controllers = controllerManager.ControllerList.ToList();
            if (!string.IsNullOrWhiteSpace(controllerHardwareId))
            {
                ctrl = controllers.FirstOrDefault(c => c.HardwareId == ControllerHardwareId);
                // Only the hardware id result is stored back, even when it is null; a component id
                // match is looked up again on each later get.
                ctrlRef.Target = ctrl;
            }
            if ((ctrl == null) && !string.IsNullOrWhiteSpace(controllerId))
            {
                controllers = controllers.Where(c => c.ControllerComponentInfo.ComponentId == ControllerId).ToList();
                // No match gives null and one match is returned directly; two controllers sharing
                // the component id go to SelectFromMultiple.
                if (controllers.Count <= 1)
                    ctrl = controllers.FirstOrDefault();
                else
                    ctrl = SelectFromMultiple(controllers);
            }

            return ctrl;
        }

        /// <summary>
        /// Receives only the two or more controllers that share the wanted component id.
        /// </summary>
        protected abstract IController SelectFromMultiple(IEnumerable<IController> toSelect);
    }
}
