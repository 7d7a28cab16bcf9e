namespace DortaTor.Csa.UI.Views
{
    using System;
    using System.Windows.Controls;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI.Management;

    /// <summary>
    /// Base of the user controls that display one object node.
    /// </summary>
    public class ObjectNodeViewBase : UserControl, IObjectNodeView, IDisposable
    {
        private IObjectNode objectNode;

        /// <summary>
        /// Raised after <see cref="ObjectNode"/> changes.
        /// </summary>
        public event EventHandler<EventArgs> ObjectNodeChanged;

        public IObjectNode ObjectNode
        {
            get => this.objectNode;
            set
            {
                if (this.objectNode != value)
                {
                    this.objectNode = value;
                    EventArgs.Empty.Raise(this, ref this.ObjectNodeChanged);
                }
            }
        }

        /// <summary>
        /// Gets the displayed node.
        /// </summary>
        public IObjectNode Context => this.objectNode;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
