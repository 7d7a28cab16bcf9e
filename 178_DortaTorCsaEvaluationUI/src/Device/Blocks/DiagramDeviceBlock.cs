/*
 * Holds a device's diagram as a block: child blocks, the nets joining their ports, a shared
 * property manager, and the saved diagram XML with the device-view settings. SetDeviceProperties
 * pushes the device and mediator down to every child and then runs the initializer blocks. Blocks
 * added later receive the current device and mediator in AddBlock. Connect merges nets, and
 * RemoveBlock drops nets left without ports. Serialization writes one DeviceModel element holding
 * the settings, the sub-device sequence and a copy of the diagram, and reading restores them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Events;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// The block of a device (chip or board): it holds the device's diagram (its blocks and the nets
    /// that join them), binds the blocks' properties to the device's parameters, and can itself stand
    /// as a block on another diagram.
    /// </summary>
    public class DiagramDeviceBlock : Block, IDeviceBlock
    {
        /// <summary>
        /// Kept private and exposed only through read-only wrappers, so changes go through
        /// AddBlock, RemoveBlock, AddNet and RemoveNet.
        /// </summary>
        private readonly ObservableCollection<Block> blocks = new ObservableCollection<Block>();
        private readonly ObservableCollection<Net> nets = new ObservableCollection<Net>();
        /// <summary>
        /// Replaced as a whole by the SubDeviceSequence setter.
        /// </summary>
        private readonly List<SubDeviceSequenceItem> subDeviceSequence = new List<SubDeviceSequenceItem>();
        /// <summary>
        /// Given to each added child that has no manager of its own, so those children register
        /// their properties in one place.
        /// </summary>
        private readonly BlockPropertyManager blockPropertyManager = new BlockPropertyManager();
        private BlockDisplayMode mode;
        private XElement deviceDiagramXml;
        private string component;
        private bool isSubDeviceNavigationEnabled;
        private bool useLegacyRouting;

        public DiagramDeviceBlock()
        {
            this.DisplayName = "Device";
            // The wrappers see the live collections, so later adds and removes show through them
            // with change notifications.
            this.BlockCollection = new ReadOnlyObservableCollection<Block>(this.blocks);
            this.NetCollection = new ReadOnlyObservableCollection<Net>(this.nets);
            this.PortCollection = new ReadOnlyObservableCollection<BlockPort>(this.Ports);
            this.PropertyManager = this.blockPropertyManager;
        }

        /// <summary>
        /// Raised at the end of SetDeviceProperties, after the initializer blocks have run.
        /// </summary>
        public event EventHandler<EventArgs<IDevice>> DeviceParametersSet;

        /// <summary>
        /// Raised when DeviceDiagramXml is set to a different element instance.
        /// </summary>
        public event EventHandler<EventArgs<IDeviceBlock>> DeviceModelChanged;

        /// <summary>
        /// Raised with one net at a time, from OnNetPropagationTriesExceeded.
        /// </summary>
        public event EventHandler<EventArgs<IEnumerable<Net>>> NetsExceededPropagationTries;

        public override string BlockCategory => "Containers and Connectors";

        public override string Description => "A block that holds the diagram of a device";

        public string Component
        {
            get => this.component;
            set => this.SetPropertyValue(ref this.component, value);
        }

        public BlockDisplayMode Mode
        {
            get => this.mode;
            set => this.SetPropertyValue(ref this.mode, value);
        }

        ReadOnlyObservableCollection<BlockPort> IDeviceBlock.Ports => this.PortCollection;

        public ReadOnlyObservableCollection<BlockPort> PortCollection { get; }

        public ReadOnlyObservableCollection<Block> BlockCollection { get; }

        public ReadOnlyObservableCollection<Net> NetCollection { get; }

        /// <summary>
        /// Gets or sets the saved diagram (shapes and connections) of the device.
        /// </summary>
        public XElement DeviceDiagramXml
        {
            get => this.deviceDiagramXml;
            set
            {
                // The comparison is by reference: a new element with equal content counts as a
                // change, while editing the held element does not.
                if (!ReferenceEquals(this.deviceDiagramXml, value))
                {
                    this.deviceDiagramXml = value;
                    this.OnPropertyChanged(nameof(this.DeviceDiagramXml));
                    new EventArgs<IDeviceBlock>(this).Raise(this, ref this.DeviceModelChanged);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the device view offers to step through the sub-devices of <see cref="SubDeviceSequence"/>.
        /// </summary>
        public bool IsSubDeviceNavigationEnabled
        {
            get => this.isSubDeviceNavigationEnabled;
            set => this.SetPropertyValue(ref this.isSubDeviceNavigationEnabled, value);
        }

        /// <summary>
        /// Gets or sets the sub-devices the device view steps through, in order.
        /// </summary>
        public IEnumerable<SubDeviceSequenceItem> SubDeviceSequence
        {
            // AsReadOnly wraps the live list, so a held result reflects later setter calls.
            get => this.subDeviceSequence.AsReadOnly();
            set
            {
                this.subDeviceSequence.Clear();
                // Null counts as empty; the value is enumerated here, so a lazy sequence is read
                // only once.
                this.subDeviceSequence.AddRange(value ?? Enumerable.Empty<SubDeviceSequenceItem>());
                this.OnPropertyChanged(nameof(this.SubDeviceSequence));
            }
        }

        /// <summary>
        /// Gets or sets whether the wires of the diagram keep the routing of older diagrams.
        /// </summary>
        public bool UseLegacyRouting
        {
            get => this.useLegacyRouting;
            set => this.SetPropertyValue(ref this.useLegacyRouting, value);
        }

        public void SetDeviceProperties(IDevice device, EventMediator mediator)
        {
            this.Mediator = mediator;
            this.Device = device;
            // The device name is used only while no component is set; if the device is null,
            // Component stays null or empty.
            if (string.IsNullOrEmpty(this.component))
            {
                this.Component = device?.Name;
            }

            foreach (var block in this.blocks)
            {
                block.Mediator = mediator;
                block.Device = device;
            }

            // Initialize runs only after every child has the device and mediator. The filtered
            // blocks are copied first, so blocks added during Initialize cannot break the
            // enumeration.
            this.blocks.OfType<IInitializerBlock>().ToList().ForEach(b => b.Initialize());
            new EventArgs<IDevice>(device).Raise(this, ref this.DeviceParametersSet);
        }

        public void AddBlock(Block block)
        {
            block.AssertNotNull(nameof(block));
            // A block already held is ignored, so its properties are not registered twice.
            if (this.blocks.Contains(block))
            {
                return;
            }

            this.blocks.Add(block);
            block.ValidationPath = this.ValidationPath;
            // A block that brings its own manager keeps it; registration then goes to that
            // manager.
            if (block.PropertyManager == null)
            {
                block.PropertyManager = this.blockPropertyManager;
            }

            block.PropertyManager.RegisterProperties(block);
            block.Mediator = this.Mediator;
            block.Device = this.Device;
        }

        public void RemoveBlock(Block block)
        {
            if (block != null && this.blocks.Remove(block))
            {
                foreach (var port in block.Ports)
                {
                    // The block's ports leave their nets before its properties are deregistered.
                    port.Net?.RemovePort(port);
                }

                block.PropertyManager?.DeregisterProperties(block);
                // Only nets with no ports left are dropped: a net that joined this block to one
                // other keeps that other port. The list is copied because RemoveNet changes nets.
                this.nets.Where(n => n.Ports.Count == 0).ToList().ForEach(this.RemoveNet);
            }
        }

        public void AddNet(Net net)
        {
            net.AssertNotNull(nameof(net));
            if (!this.nets.Contains(net))
            {
                // Subscribing only on the first add keeps a net added twice from raising the event
                // twice.
                net.PropagationTriesExceeded += this.OnNetPropagationTriesExceeded;
                this.nets.Add(net);
            }
        }

        public void RemoveNet(Net net)
        {
            if (net != null && this.nets.Remove(net))
            {
                net.PropagationTriesExceeded -= this.OnNetPropagationTriesExceeded;
                // The ports are copied first because RemovePort changes the collection being
                // walked.
                net.Ports.ToList().ForEach(net.RemovePort);
            }
        }

        /// <summary>
        /// Joins two ports: into the net of either, or into a new net; two nets are merged.
        /// </summary>
        public Net Connect(BlockPort first, BlockPort second)
        {
            first.AssertNotNull(nameof(first));
            second.AssertNotNull(nameof(second));
            // The kept net is the first port's net, else the second's, else a new one; AddNet does
            // nothing if it is already held.
            var net = first.Net ?? second.Net ?? new Net();
            this.AddNet(net);
            // Example: first in N1 and second in N2 keeps N1 and merges N2 into it; two ports in
            // the same net merge nothing.
            var other = first.Net != null && second.Net != null && !ReferenceEquals(first.Net, second.Net) ? second.Net : null;
            if (other != null)
            {
                // The other net's ports are moved into the kept net before RemoveNet strips them
                // from the other net.
                other.Ports.ToList().ForEach(net.AddPort);
                this.RemoveNet(other);
            }

            net.AddPort(first);
            net.AddPort(second);
            return net;
        }

        /// <summary>
        /// Removes all blocks and nets.
        /// </summary>
        public void Clear()
        {
            // Nets go first and blocks after; both lists are copied because each removal changes
            // them.
            this.nets.ToList().ForEach(this.RemoveNet);
            this.blocks.ToList().ForEach(this.RemoveBlock);
        }

        public void SetValidationPath(string path)
        {
            // Null becomes empty, and every child takes the same path.
            this.ValidationPath = path ?? string.Empty;
            foreach (var block in this.blocks)
            {
                block.ValidationPath = this.ValidationPath;
            }
        }

        public void ClearValidationMessages()
        {
            // Clears the errors of this block and its direct children only.
            this.Validation.ClearErrors(this);
            foreach (var block in this.blocks)
            {
                block.Validation.ClearErrors(block);
            }
        }

        /// <summary>
        /// Writes the device model: the diagram and the settings of the device view.
        /// </summary>
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info == null)
            {
                return;
            }

            // Null strings are written as empty, since an XAttribute takes no null value.
            var model = new XElement(
                "DeviceModel",
                new XAttribute(nameof(this.Component), this.component ?? string.Empty),
                new XAttribute(nameof(this.IsSubDeviceNavigationEnabled), this.isSubDeviceNavigationEnabled),
                new XAttribute(nameof(this.UseLegacyRouting), this.useLegacyRouting),
                new XElement(
                    nameof(this.SubDeviceSequence),
                    this.subDeviceSequence.Select(s => new XElement(
                        "SubDevice",
                        new XAttribute("Id", s.SubDeviceId ?? string.Empty),
                        new XAttribute("Label", s.Label ?? string.Empty),
                        new XAttribute("VisibilityParameterId", s.VisibilityParameterId ?? string.Empty)))));
            if (this.deviceDiagramXml != null)
            {
                // A copy is added, so the held diagram element is not attached to the document
                // being written.
                model.Add(new XElement(this.deviceDiagramXml));
            }

            info.Add(model);
        }

        /// <summary>
        /// Reads the device model: its first element that is not a setting is the diagram.
        /// </summary>
        protected override void DeserializeBlockInformation(XElement info)
        {
            // Only the first DeviceModel child is read; without one, the current values stay.
            var model = info?.Elements().FirstOrDefault(e => e.Name.LocalName == "DeviceModel");
            if (model == null)
            {
                return;
            }

            // The current component serves as the default; both flags default to false when their
            // attribute is missing.
            this.Component = model.AttributeValue(nameof(this.Component), this.component);
            this.IsSubDeviceNavigationEnabled = model.AttributeValue(nameof(this.IsSubDeviceNavigationEnabled), false);
            this.UseLegacyRouting = model.AttributeValue(nameof(this.UseLegacyRouting), false);
            var sequence = model.Elements().FirstOrDefault(e => e.Name.LocalName == nameof(this.SubDeviceSequence));
            // A missing sequence element gives null, which the setter turns into an empty list.
            this.SubDeviceSequence = sequence?.Elements().Select(e => new SubDeviceSequenceItem(
                e.AttributeValue("Id", string.Empty),
                e.AttributeValue("VisibilityParameterId", string.Empty)) { Label = e.AttributeValue("Label", string.Empty) }).ToList();
            // The diagram is the first child not named SubDeviceSequence, which matches the order
            // SerializeBlockInformation writes. The copy keeps later edits to info from changing
            // the held diagram, and a missing diagram sets null and raises DeviceModelChanged if
            // one was held.
            var diagram = model.Elements().FirstOrDefault(e => e.Name.LocalName != nameof(this.SubDeviceSequence));
            this.DeviceDiagramXml = diagram == null ? null : new XElement(diagram);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clear unsubscribes from every net and detaches every block.
                this.Clear();
            }

            base.Dispose(disposing);
        }

        private void OnNetPropagationTriesExceeded(object sender, EventArgs<Net> e)
        {
            // The single net is wrapped in an array to fit the event's sequence argument.
            new EventArgs<IEnumerable<Net>>(new[] { e.Data }).Raise(this, ref this.NetsExceededPropagationTries);
        }
    }
}
