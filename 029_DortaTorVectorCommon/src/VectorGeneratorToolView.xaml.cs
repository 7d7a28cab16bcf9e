/*
 * Tool window for the vector generator. The constructor reuses the VectorGeneratorNode already
 * under the object store's root, or creates a new one, and hides its view. On the first Loaded
 * event the node is attached to the root if it is missing and is connected to the provider control
 * hosted in VectorGeneratorHost; the handler then unsubscribes. Gaining or losing focus refreshes
 * the node. Dispose detaches the node from the store and disposes it, so the tool view owns the
 * node's lifetime even when it found that node in the store.
 */
#region Using Directives

using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms.Integration;

using DortaTor.Csa;
using DortaTor.Csa.UI;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Navigation;
using DortaTor.Csa.Objects;

using DortaTor.Vector.Common;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace DortaTor.Vector.Common
{
    /// <summary>
    /// Interaction logic for <see cref="VectorGeneratorToolView"/>.xaml
    /// </summary>
    public partial class VectorGeneratorToolView : IToolView, IDisposable
    {
        public const string ViewName = @"Vector Generator";
        public const string ViewIdentifier = @"VectorGeneratorToolView";
        bool disposed;

        #region Tool/Tab Properties

        /// <summary>
        /// The name of the tool/tab view.
        /// </summary>
        public string Header
        {
            get { return ViewName; }
        }

        /// <summary>
        /// A unique identifier for the view.
        /// </summary>
        public string ViewId
        {
            get { return ViewIdentifier; }
        }

        #endregion

        #region Constructor
        ObjectStore objectStore;
        VectorGeneratorNode vectorNode;
        public VectorGeneratorToolView(ObjectStore objectStore, PluginRepository pluginRepository, IAnalyzerFactory factory)
        {
            objectStore.AssertNotNull(nameof(objectStore));
            pluginRepository.AssertNotNull(nameof(pluginRepository));
            factory.AssertNotNull(nameof(factory));
            this.objectStore = objectStore;
            // Reusing an existing node keeps a single generator node under the root.
            vectorNode =  objectStore.RootNode.Children.OfType<VectorGeneratorNode>().FirstOrDefault()?? new VectorGeneratorNode(pluginRepository, factory);
            vectorNode.NavigationControl.RunIfType<NavigationControl>(mnc => {
                mnc.HasView = false;
                mnc.IsViewAllowed = false;
            });
            InitializeComponent();
            Loaded += HandleLoaded;;
        }

        /// <summary>
        /// Leaves the store and node null, so the focus handlers do nothing and no Loaded handler
        /// is attached.
        /// </summary>
        internal VectorGeneratorToolView()
        {
            InitializeComponent();
        }
        #endregion

        #region IToolView and ITabView Interface
        public void Close()
        {
        }

        public void Open()
        {
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The check skips removal when the node was never attached, for example when
                    // Loaded never fired.
                    if (objectStore != null && objectStore.RootNode.Children.Contains(vectorNode))
                    {
                        objectStore.RemoveFromChildren(vectorNode);
                    }
                    vectorNode?.Dispose();
                }
            }
            finally
            {
                // Cleared in finally, so a second Dispose does nothing even if removal threw.
                vectorNode = null;
                objectStore = null;
                disposed = true;
            }
        }

        #endregion

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // Guards against the store being cleared by Dispose before Loaded fires.
            if (objectStore == null)
                return;
            // Prevents a second copy when the node was already found under the root.
            if (!objectStore.RootNode.Children.Contains(vectorNode))
            {
                objectStore.AddAsChild(vectorNode);
            }
            vectorNode.InitVectorProvider(VectorGeneratorHost.Child as IDataVectorProvider);
            // WPF can raise Loaded more than once. Unsubscribing keeps the attach-and-connect step
            // to the first load.
            Loaded -= HandleLoaded;
        }

        private void HandleGotFocus(object sender, RoutedEventArgs e)
        {
            // The null-conditional call makes focus changes after Dispose harmless.
            vectorNode?.Refresh();
        }

        private void HandleLostFocus(object sender, RoutedEventArgs e)
        {
            vectorNode?.Refresh();
        }
    }
}
