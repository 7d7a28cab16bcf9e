using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;

namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// An input or output of a block; a net joins it to the ports of other blocks. The port holds one
    /// data object of each kind it carries (<see cref="ClockData"/>, <see cref="SignalData"/>...): an
    /// output hands its data on to its net, an input that receives data recalculates its block.
    /// </summary>
    public class BlockPort : ViewModelBase, INetConnector
    {
        private readonly Dictionary<Type, NetData> data = new Dictionary<Type, NetData>();
        private readonly HashSet<Type> requiredData = new HashSet<Type>();
        private Net net;
        private BlockPortLocation location;
        private bool isVisible = true;
        private bool isGloballyAccessible;
        private int copying;
        private NetData changedWhileCopying;

        public BlockPort(Block block, string name, BlockPortDirection direction)
            : this(block, name, direction, new BlockPortLocation(direction.IsInput() ? 0 : 1, 0.5))
        {
        }

        public BlockPort(Block block, string name, BlockPortDirection direction, BlockPortLocation location)
        {
            block.AssertNotNull(nameof(block));
            this.Block = block;
            this.Name = name;
            this.Direction = direction;
            this.location = location;
        }

        /// <summary>
        /// Raised when a value of the port's data changes; the args hold the data object that changed.
        /// </summary>
        public event EventHandler<EventArgs<NetData>> DataChanged;

        public Block Block { get; }

        public string Name { get; }

        public BlockPortDirection Direction { get; }

        public bool IsInput => this.Direction.IsInput();

        public BlockPortLocation Location
        {
            get => this.location;
            set => this.SetPropertyValue(ref this.location, value);
        }

        public bool IsVisible
        {
            get => this.isVisible;
            set => this.SetPropertyValue(ref this.isVisible, value);
        }

        /// <summary>
        /// Gets or sets whether the port can be reached from outside the diagram that holds its block
        /// (the pins of a device).
        /// </summary>
        public bool IsGloballyAccessible
        {
            get => this.isGloballyAccessible;
            set => this.SetPropertyValue(ref this.isGloballyAccessible, value);
        }

        public Net Net
        {
            get => this.net;
            set => this.SetPropertyValue(ref this.net, value);
        }

        /// <summary>
        /// Gets the clock data of the port.
        /// </summary>
        public ClockData ClockData => this.GetData<ClockData>();

        /// <summary>
        /// Gets the signal data of the port.
        /// </summary>
        public SignalData SignalData => this.GetData<SignalData>();

        /// <summary>
        /// Gets the data objects the port carries.
        /// </summary>
        public IEnumerable<NetData> Data => this.data.Values;

        /// <summary>
        /// Gets the kinds of data that the port must receive from the ports it is joined to.
        /// </summary>
        public IEnumerable<Type> RequiredData => this.requiredData;

        /// <summary>
        /// Gets the port's data of a kind; a kind the port does not carry yet is added.
        /// </summary>
        public T GetData<T>()
            where T : NetData, new()
        {
            return (T)this.AddData(typeof(T), () => new T());
        }

        private BlockPort AddData<T>()
            where T : NetData, new()
        {
            this.GetData<T>();
            return this;
        }

        public bool HasData<T>()
            where T : NetData
        {
            return this.data.ContainsKey(typeof(T));
        }

        /// <summary>
        /// Makes the port carry a digital signal, with its clock and signal data.
        /// </summary>
        /// <param name="requireData">Whether the joined ports must carry digital data too.</param>
        /// <param name="compareFrequency">Whether the frequency is compared with that of the joined ports.</param>
        public BlockPort AddDigitalData(bool requireData = true, bool compareFrequency = false)
        {
            this.GetData<DigitalData>().CompareFrequency |= compareFrequency;
            this.GetData<ClockData>();
            this.GetData<SignalData>();
            if (requireData)
            {
                this.requiredData.Add(typeof(DigitalData));
            }

            return this;
        }

        /// <summary>
        /// Makes the port carry a digital signal that the joined ports must carry as well, or not.
        /// </summary>
        public BlockPort AddDigitalData(bool isRequired)
        {
            return this.AddDigitalData(isRequired, false);
        }

        /// <summary>
        /// Makes the port carry an analog signal.
        /// </summary>
        /// <param name="requireData">Whether the joined ports must carry analog data too.</param>
        public BlockPort AddAnalogData(bool requireData = false)
        {
            return requireData ? this.RequireData<AnalogData>() : this.AddData<AnalogData>();
        }

        /// <summary>
        /// Makes the port carry a clock.
        /// </summary>
        /// <param name="requireData">Whether the joined ports must carry a clock too.</param>
        public BlockPort AddClockData(bool requireData = false)
        {
            return requireData ? this.RequireData<ClockData>() : this.AddData<ClockData>();
        }

        /// <summary>
        /// Makes the port carry a kind of data that the joined ports must carry as well.
        /// </summary>
        public BlockPort RequireData<T>()
            where T : NetData, new()
        {
            this.GetData<T>();
            this.requiredData.Add(typeof(T));
            return this;
        }

        /// <summary>
        /// Gets whether a net may join this port and another: an output and an input of different blocks
        /// (or two inputs or two outputs through a net connector), each carrying what the other requires.
        /// </summary>
        public bool CanConnect(BlockPort other)
        {
            return other != null && !ReferenceEquals(other, this)
                && this.requiredData.All(other.data.ContainsKey) && other.requiredData.All(this.data.ContainsKey);
        }

        /// <summary>
        /// Copies the values of every kind of data that both ports carry from another port.
        /// </summary>
        public void CopyData(BlockPort source)
        {
            if (source == null || ReferenceEquals(source, this))
            {
                return;
            }

            this.copying++;
            try
            {
                foreach (var pair in source.data.ToList())
                {
                    if (this.data.TryGetValue(pair.Key, out var target))
                    {
                        target.CopyFrom(pair.Value);
                    }
                }
            }
            finally
            {
                this.copying--;
            }

            // One change for the whole copy.
            if (this.copying == 0 && this.changedWhileCopying != null)
            {
                var changed = this.changedWhileCopying;
                this.changedWhileCopying = null;
                this.OnDataChanged(changed);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var netData in this.data.Values)
                {
                    netData.PropertyChanged -= this.OnNetDataPropertyChanged;
                }
            }

            base.Dispose(disposing);
        }

        private NetData AddData(Type type, Func<NetData> create)
        {
            if (!this.data.TryGetValue(type, out var netData))
            {
                netData = create();
                netData.PropertyChanged += this.OnNetDataPropertyChanged;
                this.data.Add(type, netData);
            }

            return netData;
        }

        private void OnNetDataPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (this.copying > 0)
            {
                this.changedWhileCopying = this.changedWhileCopying ?? (NetData)sender;
                return;
            }

            this.OnDataChanged((NetData)sender);
        }

        private void OnDataChanged(NetData changed)
        {
            new EventArgs<NetData>(changed).Raise(this, ref this.DataChanged);
            if (this.IsInput)
            {
                this.Block.CalculateOutputs();
            }
            else
            {
                this.net?.Propagate(this);
            }
        }
    }
}
