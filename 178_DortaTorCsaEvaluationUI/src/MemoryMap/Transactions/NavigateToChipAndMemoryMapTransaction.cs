using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Navigation;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.Transactions
{
    /// <summary>
    /// Provides a mechanism to navigate to a chip or memory map display.
    /// </summary>
    public class NavigateToChipAndMemoryMapTransaction : Transaction, IContextAware
    {
        #region Fields

        /// <summary>
        /// The navigation service.
        /// </summary>
        private readonly NavigationService navigationService;

        /// <summary>
        /// The view store.
        /// </summary>
        private readonly ViewStore viewStore;

        /// <summary>
        /// The object store.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private readonly ObjectStore store;

        /// <summary>
        /// The node to operate on.
        /// </summary>
        private System.WeakReference context = new System.WeakReference(null);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigateToChipAndMemoryMapTransaction"/> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="store">The store.</param>
        /// <param name="viewStore">The view store.</param>
        public NavigateToChipAndMemoryMapTransaction(NavigationService navigationService, ObjectStore store, ViewStore viewStore)
        {
            // Only this constructor sets the services; an instance made with the parameterless
            // constructor has a null navigation service, so invoking it fails once no Context is
            // set.
            this.navigationService = navigationService;
            this.store = store;
            this.viewStore = viewStore;
        }

        internal NavigateToChipAndMemoryMapTransaction()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the node to operate on.
        /// </summary>
        /// <value>The filter node.</value>
        public IObjectNode Context
        {
            get
            {
                // The lock makes reading the weak reference's target atomic with respect to a
                // concurrent set.
                lock (LockObject)
                {
                    // The node is held weakly, so this returns null once the node has been
                    // collected, and DoInvoke then falls back to the current node.
                    return this.context.Target as IObjectNode;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.context.Target = value;
                }
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// Performs the invocation logic. Redo will substitute cloned objects
        /// to replace objects if they were modified during the undo process.
        /// </summary>
        protected override void DoInvoke()
        {
            // An explicit Context wins; otherwise the node currently shown by the navigation
            // service is used, and nothing happens when neither exists.
            IObjectNode node = this.Context ?? this.navigationService.CurrentObjectNode;
            if (node != null)
            {
                this.NavigateToMemoryMap(node);
            }
        }

        /// <summary>
        /// Do any extra deep-copying of variables.
        /// </summary>
        /// <param name="clone">The clone.</param>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            NavigateToChipAndMemoryMapTransaction cloned = (NavigateToChipAndMemoryMapTransaction)clone;

            // The clone gets its own weak reference to the same node, so setting Context on one
            // instance never changes the other.
            cloned.context = new System.WeakReference(this.context.Target);
        }
        #endregion

        /// <summary>
        /// Navigates to memory map.
        /// </summary>
        /// <param name="node">The node.</param>
        private void NavigateToMemoryMap(IObjectNode node)
        {
            // A device with at least one register map opens as a document with its map docked
            // right; a device whose map is null or has no register maps falls through to the later
            // checks.
            if (node is IMemoryMapDevice mmDevice && mmDevice.MemoryMap != null && mmDevice.MemoryMap.RegisterMaps.Any())
            {
                navigationService.NavigateTo(node.GetPath(), TabDockPosition.Document);
                // FirstOrDefault returns null when no child is a memory map, so this relies on the
                // map being a child of the device.
                string mapPath = node.Children.FirstOrDefault(c => c is IMemoryMap).GetPath();
                navigationService.NavigateTo(mapPath, TabDockPosition.Right);
                return;
            }

            if (node is ISubDeviceNode)
            {
                // A sub-device must sit under a memory map device; a null result here throws on
                // the next line.
                IMemoryMapDevice parentDevice = node.FirstParentOfType<IMemoryMapDevice>();
                if (parentDevice.MemoryMap != null && parentDevice.MemoryMap.RegisterMaps.Any())
                {
                    string mapPath = ((IObjectNode)parentDevice.MemoryMap).GetPath();
                    navigationService.NavigateTo(node.GetPath(), TabDockPosition.Document);
                    navigationService.NavigateTo(mapPath, TabDockPosition.Right);
                    return;
                }
            }

            // For a map node the map opens first and its parent device second, the reverse of the
            // device cases.
            if (node is IMemoryMap)
            {
                string targetPath = node.GetPath();
                navigationService.NavigateTo(targetPath, TabDockPosition.Right);
                navigationService.NavigateTo(node.Parent.GetPath(), TabDockPosition.Document);
            }
        }
    }
}
