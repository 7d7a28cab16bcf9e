/*
 * WPF view for a VectorGeneratorNode. Whenever the view's node changes, it hands the control
 * hosted in VectorGeneratorHost to the node as its vector provider. The node is refreshed whenever
 * the view gains or loses focus.
 */
#region Using Directives

using System;

using System.Windows;
using System.Windows.Forms.Integration;

using System.Diagnostics.CodeAnalysis;

using DortaTor.Csa;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.UI.Views;

using DortaTor.Vector.Common;


#endregion

namespace DortaTor.Vector.Common
{
    /// <summary>
    /// Interaction logic for <see cref="VectorGeneratorNodeView"/>.xaml
    /// </summary>
    public partial class VectorGeneratorNodeView : ObjectNodeViewBase
    {
        bool disposed;

        public VectorGeneratorNodeView()
        {
            // Subscribed before InitializeComponent so that a node change raised during
            // initialization is not missed.
            ObjectNodeChanged += HandleNodeChanged;
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // Only flags the view. Nothing is released here.
            try
            {
            }
            finally
            {
                // Mark the object as disposed.  This is a thread-safe operation.
                disposed = true;
            }
        }

        void HandleNodeChanged(object sender, EventArgs e)
        {
            var node = Context as VectorGeneratorNode;
            if (node != null)
                node.InitVectorProvider(VectorGeneratorHost.Child as IDataVectorProvider);
        }

        private void HandleGotFocus(object sender, RoutedEventArgs e)
        {
            // Ignored when the context is not a VectorGeneratorNode.
            Context.RunIfType<VectorGeneratorNode>(n => n.Refresh());
        }

        private void HandleLostFocus(object sender, RoutedEventArgs e)
        {
            Context.RunIfType<VectorGeneratorNode>(n => n.Refresh());
        }
    }
}
