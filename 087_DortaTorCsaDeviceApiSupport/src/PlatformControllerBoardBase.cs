/*
 * Connects a board to the platform provider that its controller exposes and passes the provider's
 * client down to sibling components. A StateControl change subscribes the board to the
 * controller's attachment events. On attach, the board locks the controller and asks it for an
 * IPlatformProvider. The PlatformProvider setter moves event hooks and PlatformMonitor
 * registration to the new provider and copies its wrapper into PlatformWrapper. The
 * PlatformWrapper setter then resolves clients on siblings and their chips and calls
 * NotifyPlatformChanged. One lock object keeps the three event handlers from running in parallel.
 */
using DortaTor.Csa.DeviceApiSupport.Resolvers;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.EvalClient;
using System;
using System.Linq;

namespace DortaTor.Csa.DeviceApiSupport
{
    /// <summary>
    /// Base class for boards that are controlled by a <see cref="IPlatformProvider"/>.
    /// </summary>
    /// <remarks>
    /// When instantiated, the <see cref="PlatformProvider"/> is undefined.  When the <see cref="IController"/>
    /// for the board is attached and an <see cref="IPlatformProvider"/> interface is available then the
    /// <see cref="PlatformProvider"/> is assigned.  When the controller is detached then the
    /// <see cref="PlatformProvider"/> is unassigned.
    /// </remarks>
    public abstract class PlatformControllerBoardBase : ControllerBoardBase
    {
        #region Private Fields

        /// <summary>
        /// Held by every event handler, so provider and wrapper changes from different threads
        /// cannot interleave.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Shared registry to which the current provider is added, and from which it is removed
        /// again when it is replaced or cleared.
        /// </summary>
        private readonly PlatformMonitor platformMonitor;
        private IPlatformProvider platformProvider;
        private IClientWrapper<BasePlatform> platformWrapper;

        #endregion

        #region Constructors

        protected PlatformControllerBoardBase(IChipFactory chipFactory, PlatformMonitor platformMonitor)
            : base(chipFactory)
        {
            platformMonitor.AssertNotNull(nameof(platformMonitor));

            this.platformMonitor = platformMonitor;
            // Only StateControl is subscribed here; the controller's attachment event is hooked
            // later, on the first state change that finds a Controller.
            StateControl.StateChanged += StateControlStateChanged;
        }

        #endregion

        #region Internal Properties

        internal IPlatformProvider PlatformProvider
        {
            get
            {
                return platformProvider;
            }

            #region Not API - Managed by PlatformControllerBoard

            set
            {
                // Assigning the provider already held does nothing, so the PlatformChanged handler
                // and the monitor entry are never duplicated.
                if (value != platformProvider)
                {
                    // The outgoing provider is unhooked and removed from the monitor before the
                    // field changes, so its later PlatformChanged events no longer reach this
                    // board.
                    if (platformProvider != null)
                    {
                        platformProvider.PlatformChanged -= PlatformProviderPlatformChanged;
                        platformMonitor.RemovePlatformProvider(platformProvider);
                    }

                    platformProvider = value;
                    if (platformProvider != null)
                    {
                        platformProvider.PlatformChanged += PlatformProviderPlatformChanged;
                        platformMonitor.AddPlatformProvider(platformProvider);
                        // The new provider's current wrapper is applied at once rather than
                        // waiting for its next PlatformChanged event.
                        PlatformWrapper = platformProvider.PlatformWrapper;
                    }
                    else
                    {
                        // Clearing the provider also clears the wrapper, which resolves every
                        // consumer with null.
                        PlatformWrapper = null;
                    }
                }
            }

            #endregion
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// The setter is private, so the wrapper changes only through PlatformProvider assignment
        /// or the provider's PlatformChanged event.
        /// </summary>
        protected IClientWrapper<BasePlatform> PlatformWrapper
        {
            get
            {
                return platformWrapper;
            }

            #region Not API - Managed by PlatformControllerBoard

            private set
            {
                // If the reference is unchanged, neither client resolution nor
                // NotifyPlatformChanged runs.
                if (value != platformWrapper)
                {
                    platformWrapper = value;

                    // Push the client update to the children.
                    ResolveClients();

                    // Implementers can hook this for convenience.
                    NotifyPlatformChanged();
                }
            }

            #endregion
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called after sibling boards and chips have been resolved with the new wrapper, which may
        /// be null. The base implementation does nothing.
        /// </summary>
        protected virtual void NotifyPlatformChanged()
        {
        }

        #endregion

        #region Base Method Overrides

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Setting the provider to null unhooks it, removes it from the monitor and
                // resolves the consumers with null before the event handlers are removed.
                PlatformProvider = null;

                var controller = Controller;
                if (controller != null)
                {
                    controller.AttachmentStateChanged -= ControllerAttachmentStateChanged;
                }

                var stateControl = StateControl;
                if (stateControl != null)
                {
                    stateControl.StateChanged -= StateControlStateChanged;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Assign an <see cref="IClientWrapper{BasePlatform}"/> to all 
        /// <see cref="IBoardClientConsumer"/> and <see cref="IChipClientConsumer"/> 
        /// children and grand children of the controller.
        /// </summary>
        private void ResolveClients()
        {
            // A board without a parent resolves nothing. Otherwise, each sibling except this board
            // that is an IBoardClientConsumer is resolved with the platform wrapper. Each
            // IChipClientConsumer child of that board is then resolved with the board's own
            // resolved wrapper, not the platform's. Siblings that are not board consumers are
            // skipped together with their children.
            if (Parent != null)
            {
                foreach (var component in Parent.Components.Where(c => !ReferenceEquals(c, this)))
                {
                    if (component is IBoardClientConsumer boardConsumer)
                    {
                        boardConsumer.ClientResolver.Resolve(platformWrapper);

                        var boardWrapper = boardConsumer.ClientResolver.ClientWrapper;
                        foreach (IObjectNode chip in component.Children)
                        {
                            if (chip is IChipClientConsumer chipConsumer)
                            {
                                chipConsumer.ClientResolver.Resolve(boardWrapper);
                            }
                        }
                    }
                }
            }
        }

        private void StateControlStateChanged(object sender, EventArgs e)
        {
            // Removing the handler before adding it keeps a single subscription on the controller
            // when state changes repeatedly.
            lock (lockObject)
            {
                if (Controller != null)
                {
                    // Removing the handler before adding it keeps a single subscription across
                    // repeated state changes.
                    Controller.AttachmentStateChanged -= ControllerAttachmentStateChanged;
                    Controller.AttachmentStateChanged += ControllerAttachmentStateChanged;
                }
            }
        }

        private void ControllerAttachmentStateChanged(object sender, AttachmentEventArgs e)
        {
            lock (lockObject)
            {
                // See if the controller is attached and a platform provider is available.
                var controller = Controller;
                // When attached, the provider is replaced only if the controller exposes one;
                // otherwise the previous provider stays. Any other attachment state clears it.
                if (controller.AttachmentState == ControllerAttachmentState.Attached)
                {
                    // The controller stays locked while its interface is queried, and finally
                    // releases it even if the query or the provider assignment throws.
                    controller.Lock(1000);
                    try
                    {
                        if (controller.TryGetInterface(out IPlatformProvider newPlatformProvider))
                        {
                            PlatformProvider = newPlatformProvider;
                        }
                    }
                    finally
                    {
                        controller.Unlock();
                    }
                }
                else
                {
                    PlatformProvider = null;
                }
            }
        }

        private void PlatformProviderPlatformChanged(object sender, EventArgs e)
        {
            lock (lockObject)
            {
                // Re-reads the wrapper from the current provider; the PlatformWrapper setter
                // ignores an unchanged reference.
                PlatformWrapper = platformProvider.PlatformWrapper;
            }
        }

        #endregion
    }
}
