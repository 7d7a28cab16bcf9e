using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// A wire of a device diagram: carries the data of its output port to its input ports.
    /// </summary>
    public class Net : ViewModelBase
    {
        /// <summary>How often a value may pass through one net during one change, so that loops end.</summary>
        public const int MaxPropagationTries = 100;

        private readonly ObservableCollection<BlockPort> ports = new ObservableCollection<BlockPort>();
        private int propagationDepth;

        public Net()
        {
            this.Ports = new ReadOnlyObservableCollection<BlockPort>(this.ports);
        }

        public event EventHandler<EventArgs<Net>> PropagationTriesExceeded;

        public ReadOnlyObservableCollection<BlockPort> Ports { get; }

        /// <summary>
        /// Gets the output port that drives the net, if it has one.
        /// </summary>
        public BlockPort Source => this.ports.FirstOrDefault(p => !p.IsInput);

        public void AddPort(BlockPort port)
        {
            port.AssertNotNull(nameof(port));
            if (!this.ports.Contains(port))
            {
                port.Net?.RemovePort(port);
                this.ports.Add(port);
                port.Net = this;
                var source = this.Source;
                if (source != null)
                {
                    this.Propagate(source);
                }
            }
        }

        public void RemovePort(BlockPort port)
        {
            if (port != null && this.ports.Remove(port))
            {
                port.Net = null;
            }
        }

        internal void Propagate(BlockPort source)
        {
            if (this.propagationDepth >= MaxPropagationTries)
            {
                new EventArgs<Net>(this).Raise(this, ref this.PropagationTriesExceeded);
                return;
            }

            this.propagationDepth++;
            try
            {
                foreach (var input in this.ports.Where(p => p.IsInput).ToList())
                {
                    input.CopyData(source);
                }
            }
            finally
            {
                this.propagationDepth--;
            }
        }
    }
}
