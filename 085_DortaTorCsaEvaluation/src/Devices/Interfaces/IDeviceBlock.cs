using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    /// <summary>
    /// Represents enties and associations between entities on a driver CFG file LD
    /// </summary>
    public interface IDeviceBlock : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when the Device Parameters are set
        /// </summary>
        event EventHandler<EventArgs<IDevice>> DeviceParametersSet;

        /// <summary>
        /// Raised when the DeviceModel XML is set
        /// </summary>
        event EventHandler<EventArgs<IDeviceBlock>> DeviceModelChanged;

        /// <summary>
        /// Raised when one or more nets have exceeded the # of tries allowed to propagate.
        /// The entire net object (<see cref="Evaluation.Devices.Net"/>) is passed in the event args (EventArgs&lt;Net&gt;.Args)
        /// </summary>
        event EventHandler<EventArgs<IEnumerable<Net>>> NetsExceededPropagationTries;

        /// <summary>
        /// Identifies the component this block belongs to.
        /// </summary>
        string Component { get; }

        /// <summary>
        /// Determines how the device block displays in the VirtualDesign. In Design mode,
        /// the non-runtime blocks display, but in Run mode, all blocks display
        /// </summary>
        BlockDisplayMode Mode { get; set; }

        /// <summary>
        /// Gets whether the wires of the device's diagram keep the routing of older diagrams.
        /// </summary>
        bool UseLegacyRouting { get; }

        /// <summary>
        /// Gets a collection of ports
        /// </summary>
        ReadOnlyObservableCollection<BlockPort> Ports { get; }

        /// <summary>
        /// Gets a collection of Blocks
        /// </summary>
        ReadOnlyObservableCollection<Block> BlockCollection { get; }

        /// <summary>
        /// Gets a collection of Nets which tie the blocks together
        /// </summary>
        ReadOnlyObservableCollection<Net> NetCollection { get; }

        /// <summary>
        /// The diagram XML for this device block; setting it corresponds to the DeviceModelChanged
        /// event.
        /// </summary>
        XElement DeviceDiagramXml { get; set; }

        /// <summary>
        /// Attaches the device and event mediator; the DeviceParametersSet event corresponds to
        /// this step.
        /// </summary>
        void SetDeviceProperties(IDevice device, EventMediator mediator);

        /// <summary>
        /// Adds a new block entity
        /// </summary>
        void AddBlock(Block block);

        /// <summary>
        /// Removes the provided block
        /// </summary>
        void RemoveBlock(Block block);

        /// <summary>
        /// Adds a new Net from a block port to either another block port or
        /// a device port
        /// </summary>
        void AddNet(Net net);

        /// <summary>
        /// Removes a net
        /// </summary>
        /// <param name="net"></param>
        void RemoveNet(Net net);

        /// <summary>
        /// Serialize and Deserialize convert the blocks and nets to and from XML; the two must use
        /// the same layout.
        /// </summary>
        XElement Serialize();

        /// <summary>
        /// Rebuilds the block contents from XML produced by Serialize.
        /// </summary>
        void Deserialize(XElement info);

        /// <summary>
        /// Sets the validation messages in all blocks to the specified path
        /// </summary>
        void SetValidationPath(string path);

        /// <summary>
        /// Clears validation messages in all blocks
        /// </summary>
        void ClearValidationMessages();
    }
}
