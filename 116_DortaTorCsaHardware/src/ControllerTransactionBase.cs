namespace DortaTor.Csa.Hardware
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Extensions;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// Provides management of a controller based transaction
    /// </summary>
    public abstract class ControllerTransactionBase : Transaction
    {
        #region Fields

        /// <summary> The system manager </summary>
        private readonly IEvalSystemManager systemManager;

        /// <summary> The controller manager </summary>
        private readonly ControllerManager controllerManager;

        /// <summary> The controller hardware ID </summary>
        private string controllerHardwareId;

        /// <summary> The controller ID field </summary>
        private string controllerId;

        #endregion // Fields

        #region Constructors and Destructors
        private readonly WeakReference ctrlRef = new WeakReference(null, false);

        private readonly object syncObject = new object();

        /// <summary>
        /// Initializes a new instance of the validator transaction base
        /// </summary>
        /// <param name="systemManager">
        /// The system manager to use
        /// </param>
        /// <param name="controllerManager">
        /// The controller manager to use
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if <paramref name="systemManager"/> is null,
        /// <paramref name="controllerManager"/> is null
        /// </exception>
        protected ControllerTransactionBase(IEvalSystemManager systemManager, ControllerManager controllerManager)
        {
            systemManager.AssertNotNull("systemManager");
            controllerManager.AssertNotNull("controllerManager");

            this.systemManager = systemManager;
            this.controllerManager = controllerManager;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets and sets the transaction controller
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// thrown if the controller has not been created
        /// </exception>
        public virtual IController Controller
        {
            get
            {
                lock (this.syncObject)
                {
                    // The weak reference lets a cached controller be collected; the transaction
                    // then resolves again from the stored ids.
                    var ctlr = this.ctrlRef.Target as IController;
                    if (ctlr != null)
                        return ctlr;
                    
                    return this.ResolveController();
                }
            }

            set
            {
                lock (this.syncObject)
                {
                    this.ctrlRef.Target = value;
                    // Throws NullReferenceException on a null value; the ids are stored so
                    // resolution can recover the controller after the weak reference is cleared.
                    this.ControllerHardwareId = value.HardwareId;
                    this.ControllerId = value.ControllerComponentInfo.ComponentId;
                }
            }
        }

        /// <summary>
        /// Gets and sets the HardwareId of the controller
        /// </summary>
        public virtual string ControllerHardwareId
        {
            get { return this.controllerHardwareId; }
            set { this.controllerHardwareId = value; }
        }

        /// <summary>
        /// Gets and sets the controller ID
        /// </summary>
        public virtual string ControllerId
        {
            get { return this.controllerId; }
            set { this.controllerId = value; }
        }
        #endregion

        #region Non-Public Properties

        /// <summary>
        /// Gets the sync object
        /// </summary>
        protected object SyncObject
        {
            get { return this.syncObject; }
        }

        /// <summary>
        /// Gets the system manager
        /// </summary>
        protected IEvalSystemManager SystemManager
        {
            get { return this.systemManager; }
        }

        /// <summary>
        /// Gets the controller manager
        /// </summary>
        protected ControllerManager ControllerManager
        {
            get { return this.controllerManager; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Attempts to select a controller from a list of controller
        /// </summary>
        /// <param name="toSelect">
        /// The controller list to select from (list is not empty)
        /// </param>
        /// <returns>
        /// The selected controller or null if nothing sopecified
        /// </returns>
        protected abstract IController SelectFromMultiple(IEnumerable<IController> toSelect);
        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Resolves the appropriate controller if necessary
        /// </summary>
        /// <returns>
        /// The resolved controller
        /// </returns>
        protected virtual IController ResolveController()
        {
            bool componentNamesValid = false;

            IController ctrlr = null;
            
            // Ordered by component names and then hardware id so that selection among equal
            // candidates is deterministic; componentNamesValid is overwritten for each controller
            // and is not read.
            var list = (from ctl in this.controllerManager.ControllerList
                             orderby ctl.GetComponentNames(out componentNamesValid), ctl.HardwareId
                             select ctl).ToList();

            // filter based on supplied criteria
            // controller hardware id first at level
            if (!string.IsNullOrWhiteSpace(this.controllerHardwareId))
            {
                // An exact hardware id match wins, and the result, even when null, is cached in
                // the weak reference.
                ctrlr = list.FirstOrDefault(c => c.HardwareId == this.ControllerHardwareId);
                this.ctrlRef.Target = ctrlr;
            }

            // if no match found then go looking for another match
            if (ctrlr == null && !string.IsNullOrWhiteSpace(this.controllerId))
            {
                // The fallback matches by component id; a single or empty result is taken
                // directly, and only two or more go to SelectFromMultiple.
                list = list.Where(c => c.ControllerComponentInfo.ComponentId == this.ControllerId)
                          .ToList();

                if (list.Count <= 1)
                {
                    ctrlr = list.FirstOrDefault();
                }
                else
                {
                    // A result chosen here is returned but not cached, so a later Controller read
                    // resolves again.
                    ctrlr = SelectFromMultiple(list);
                }
            }

            return ctrlr;
        }
        #endregion
    }
}
