#region Using Directives

using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Objects;

#endregion

/// <summary>
/// The namespace for support of evaluation systems
/// </summary>
namespace DortaTor.Csa.Evaluation.Boards
{
    using DortaTor.Csa.Evaluation.Device.Interfaces;
    using DortaTor.Csa.Hardware.Interfaces;

    /// <summary>
    /// Connector information
    /// </summary>
    [XmlRoot(ElementName = "ConnectorInfo", DataType = "ConnectorInfo", Namespace = "DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd")]
    public class ConnectorInfo : IConnectorInfo
    {
        string nameField;

        string descriptionField;

        string connectorTypeIdField;

        string compatibilityField;

        /// <summary>
        /// Get the Name
        /// </summary>
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <summary>
        /// Get the Description
        /// </summary>
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        /// <summary>
        /// Get the ConnectorTypeId
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string ConnectorTypeId
        {
            get
            {
                return this.connectorTypeIdField;
            }
            set
            {
                this.connectorTypeIdField = value;
            }
        }

        /// <summary>
        /// Get the Compatibility
        /// </summary>
        [XmlAttribute]
        public string Compatibility
        {
            get
            {
                return this.compatibilityField;
            }
            set
            {
                this.compatibilityField = value;
            }
        }

        internal static ConnectorInfo CreateUnknownInfo(string connectorTypeId)
        {
            // The placeholder keeps the requested type id, so matching by ConnectorTypeId still
            // works for connectors that have no description in the repository.
            return new ConnectorInfo() { ConnectorTypeId = connectorTypeId, nameField = "Unknown connector", descriptionField = "Unknown connector" };
        }
    }

    [XmlRoot(ElementName = "ControllerBoard", DataType = "ControllerBoardLoader", Namespace = "DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd")]
    public class ControllerBoardLoader : BoardLoader
        , Hardware.Interfaces.IControllerComponent
    {
        private IControllerAcquirer acquirer;

        public ControllerBoardLoader()
            : base()
        {
            this.Name = "Controller Board Loader";
        }

        /// <summary>
        /// Occurs when status system info changed.
        /// </summary>
        public event EventHandler SystemInfoChanged;

        /// <summary>
        /// Gets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public IController Controller
        {
            get
            {
                // This throws if no acquirer has been set. Callers should check Acquirer for null
                // first.
                return this.acquirer.Controller;
            }
        }

        /// <summary>
        /// Gets the acquirer.
        /// </summary>
        /// <value>The acquirer.</value>
        public IControllerAcquirer Acquirer
        {
            get
            {
                return this.acquirer;
            }
        }

        /// <summary>
        /// Gets the device status info.
        /// </summary>
        /// <value>The device status info.</value>
        public IEvalSystemInfo SystemInfo
        {
            get
            {
                // The system info is the parent subsystem itself, so it is null until the loader
                // is attached.
                return this.Parent;
            }
        }

        /// <summary>
        /// Raises the system info changed.
        /// </summary>
        public void RefreshSystemInfo()
        {
            this.OnSystemInfoChanged(new EventArgs());
        }

        /// <summary>
        /// Loads this instance.
        /// </summary>
        /// <returns>ControllerBoardBase.</returns>
        public override BoardBase Load()
        {
            return this.Load(null);
        }

        /// <summary>
        /// Loads the specified access.
        /// </summary>
        /// <param name="access">The access.</param>
        /// <returns>ControllerBoardBase.</returns>
        public override BoardBase Load(IAccessProvider access)
        {
            // This is null when the base loader builds something other than a ControllerBoardBase.
            // In that case no acquirer is attached.
            ControllerBoardBase ret = base.Load(access) as ControllerBoardBase;
            if (ret != null && this.acquirer != null)
            {
                // Each loaded board gets its own clone of the acquirer, so the board and this
                // loader never share one instance. The acquirer must implement ICloneable or the
                // cast throws.
                var acq = (IControllerAcquirer)acquirer.Clone();
                ret.SetControllerAcquirer(acq);
            }
            return ret;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>BoardLoader.</returns>
        public override BoardLoader Clone()
        {
            ControllerBoardLoader ret = (ControllerBoardLoader)base.Clone();
            if (this.acquirer != null)
            {
                ret.acquirer = (IControllerAcquirer)acquirer.Clone();
                // The cloned acquirer is re-parented to the clone, so it does not point back at
                // the original loader.
                ret.acquirer.Parent = ret;
            }
            return ret;
        }

        internal void SetControllerAcquirer(IControllerAcquirer acquirer)
        {
            this.acquirer = acquirer;
            // This assumes acquirer is not null. Passing null throws here after the field has
            // already been overwritten.
            this.acquirer.Parent = this;
        }

        /// <summary>
        /// Called when [parent changed].
        /// </summary>
        /// <param name="e">The <see cref="ValueChangedEventArgs{T}"/> instance containing the event data.</param>
        protected override void OnParentChanged(ValueChangedEventArgs<IObjectNode> e)
        {
            // The "as" cast means a previous parent that is not an EvalSubsystem is not
            // unsubscribed.
            EvalSubsystem old = e.OldValue as EvalSubsystem;
            if (old != e.NewValue)
            {
                if (old != null)
                {
                    old.ComponentAdded -= HandleSubsystemComponentAdded;
                    old.ComponentRemoved -= HandleSubsystemComponentRemoved;
                }
                if (e.NewValue != null)
                {
                    // Subscribes through this.Parent, so the new parent must already be set before
                    // this method runs.
                    this.Parent.ComponentAdded += HandleSubsystemComponentAdded;
                    this.Parent.ComponentRemoved += HandleSubsystemComponentRemoved;
                }
                // Any change of subsystem changes the system info that listeners see, so they are
                // told about it.
                this.OnSystemInfoChanged(new EventArgs());
            }
            base.OnParentChanged(e);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.acquirer != null)
                {
                    // Detaches the acquirer so it no longer points back at a disposed loader.
                    this.acquirer.Parent = null;
                    this.acquirer = null;
                }
                if (this.Parent != null)
                {
                    // Unsubscribes from the parent so a disposed loader gets no more component
                    // events and is not kept alive by the subsystem.
                    this.Parent.ComponentAdded -= HandleSubsystemComponentAdded;
                    this.Parent.ComponentRemoved -= HandleSubsystemComponentRemoved;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when [device status info changed].
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void OnSystemInfoChanged(EventArgs e)
        {
            e.Raise(this, ref this.SystemInfoChanged);
        }

        /// <summary>
        /// Handles the DeviceRemoved event of the deviceManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EvalComponentEventArgs"/> instance containing the event data.</param>
        void HandleSubsystemComponentRemoved(object sender, EvalComponentEventArgs e)
        {
            OnSystemInfoChanged(e);
        }

        /// <summary>
        /// Handles the DeviceAdded event of the eval object model control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EvalComponentEventArgs"/> instance containing the event data.</param>
        void HandleSubsystemComponentAdded(object sender, EvalComponentEventArgs e)
        {
            OnSystemInfoChanged(e);
        }
    }

    public class ControllerBoardBase : BoardBase
        , Hardware.Interfaces.IControllerComponent
    {
        IControllerAcquirer acquirer;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerBoardBase"/> class.
        /// </summary>
        /// <param name="chipFactory">The chip factory.</param>
        public ControllerBoardBase(Chips.IChipFactory chipFactory)
            : base(chipFactory)
        {
            this.acquirer = null;
        }

        /// <summary>
        /// Occurs when [device status info changed].
        /// </summary>
        public event EventHandler SystemInfoChanged;

        /// <summary>
        /// Gets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public IController Controller
        {
            get
            {
                // This throws until SetControllerAcquirer has been called, because acquirer starts
                // as null.
                return this.acquirer.Controller;
            }
        }

        /// <summary>
        /// Gets the acquirer.
        /// </summary>
        /// <value>The acquirer.</value>
        public IControllerAcquirer Acquirer
        {
            get
            {
                return this.acquirer;
            }
        }

        /// <summary>
        /// Gets the device status info.
        /// </summary>
        /// <value>The device status info.</value>
        public IEvalSystemInfo SystemInfo
        {
            get
            {
                return this.Parent;
            }
        }

        /// <summary>
        /// Raises the system info changed.
        /// </summary>
        public void RefreshSystemInfo()
        {
            this.OnSystemInfoChanged(new EventArgs());
        }

        internal void SetControllerAcquirer(IControllerAcquirer acquirer)
        {
            this.acquirer = acquirer;
            this.acquirer.Parent = this;
            // A new acquirer may change which controller applies, so the state control is told to
            // check it again.
            this.InternalStateControl.NotifyCheckController();
        }

        /// <summary>
        /// Called when [parent changed].
        /// </summary>
        /// <param name="e">The <see cref="ValueChangedEventArgs{T}"/> instance containing the event data.</param>
        protected override void OnParentChanged(ValueChangedEventArgs<IObjectNode> e)
        {
            // Unlike the loader, this is a hard cast. A previous parent that is not an
            // EvalSubsystem throws InvalidCastException.
            EvalSubsystem old = (EvalSubsystem)e.OldValue;
            if (old != e.NewValue)
            {
                if (old != null)
                {
                    old.ComponentAdded -= HandleSubsystemComponentAdded;
                    old.ComponentRemoved -= HandleSubsystemComponentRemoved;
                    old.ConnectionChanged -= HandleConnectionChanged;
                }
                if (e.NewValue != null)
                {
                    this.Parent.ComponentAdded += HandleSubsystemComponentAdded;
                    this.Parent.ComponentRemoved += HandleSubsystemComponentRemoved;
                    // Connection changes can affect which controller is reachable, so they also
                    // trigger a controller check.
                    this.Parent.ConnectionChanged += HandleConnectionChanged;
                }
                this.OnSystemInfoChanged(new EventArgs());
            }
            base.OnParentChanged(e);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribing runs even when disposing is false.
            if (this.Parent != null)
            {
                this.Parent.ComponentAdded -= HandleSubsystemComponentAdded;
                this.Parent.ComponentRemoved -= HandleSubsystemComponentRemoved;
                this.Parent.ConnectionChanged -= HandleConnectionChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when [device status info changed].
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void OnSystemInfoChanged(EventArgs e)
        {
            EventArgsExtensions.Raise(e, this, ref this.SystemInfoChanged);
        }

        /// <summary>
        /// Handles the DeviceRemoved event of the deviceManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EvalComponentEventArgs"/> instance containing the event data.</param>
        void HandleSubsystemComponentRemoved(object sender, EvalComponentEventArgs e)
        {
            OnSystemInfoChanged(e);
        }

        /// <summary>
        /// Handles the DeviceAdded event of the eval object model control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EvalComponentEventArgs"/> instance containing the event data.</param>
        void HandleSubsystemComponentAdded(object sender, EvalComponentEventArgs e)
        {
            OnSystemInfoChanged(e);
        }

        /// <summary>
        /// Handles the ConnectionChanged event of the _subsystem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EvalConnectionEventArgs" /> instance containing the event data.</param>
        void HandleConnectionChanged(object sender, EvalConnectionEventArgs e)
        {
            this.InternalStateControl.NotifyCheckController();
        }
    }

    public class VirtualInfo : Hardware.Interfaces.IVirtualSubsystemInfo
        , Hardware.Interfaces.IVirtualSubsystemInfoIsValidForDisplay
    {
        /// <summary>
        /// Gets or sets the virtual subsystem.
        /// </summary>
        /// <value>The virtual subsystem.</value>
        public string VirtualSubsystem { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is virtual subsystem debug only.
        /// </summary>
        /// <value><c>true</c> if this instance is virtual subsystem debug only; otherwise, <c>false</c>.</value>
        public bool IsVirtualSubsystemDebugOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has model.
        /// </summary>
        /// <value><c>true</c> if this instance has model; otherwise, <c>false</c>.</value>
        public bool HasModel { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is valid for display.
        /// </summary>
        /// <value><c>true</c> if this instance is valid for display; otherwise, <c>false</c>.</value>
        public bool IsValidForDisplay
        {
            get
            {
                // Only the subsystem name decides whether this is shown. HasModel and
                // IsVirtualSubsystemDebugOnly play no part.
                return !string.IsNullOrEmpty(this.VirtualSubsystem);
            }
        }
    }

    public class UnknownBoard : BoardLoader
        , IEvalUnknownComponent
    {
        string extensionId;

        public UnknownBoard(string componentId)
        {
            // An empty id is rejected because it is used as both ComponentId and HardwareId.
            if (string.IsNullOrEmpty(componentId))
            {
                throw new ArgumentException("Component ID must be specified", nameof(componentId));
            }
            base.Name = "Unknown Board";
            this.Info = new BoardInfo();
            this.Info.ComponentId = componentId;
            this.Info.HardwareId = componentId;
        }

        public UnknownBoard()
            : this("unknown")
        {
        }

        [XmlAttribute]
        public string ExtensionId
        {
            get { return extensionId; }
            set
            {
                extensionId = value;
                // Only the text after the last '.' becomes the component id, so "a.b.Board" gives
                // "Board" and a value with no dot is used whole. A null value throws here after
                // the field has already been set.
                Info.ComponentId = value.Split(new[] { '.' }).Last();
            }
        }

        [XmlAttribute]
        public string HardwareId
        {

            get { return Info.HardwareId; }

            set { Info.HardwareId = value; }
        }

        /// <summary>
        /// Creates a connector
        /// </summary>
        /// <returns></returns>
        public IEvalConnector MakeConnector(IEvalConnector connToCopy, ConnectorDirection direction)
        {
            // A connector that is not a DigitalConnector, or a null one, gives null, and the board
            // is left unchanged.
            DigitalConnector conn = (connToCopy != null ? connToCopy.Clone() : null) as DigitalConnector;
            DigitalConnector[] connList = this.Connectors;
            if (conn != null)
            {
                conn.Direction = direction;
                conn.SetParent(this);
                // The suffix is the count before the new connector is added, so the first copy is
                // "<Name> 0", the next "<Name> 1", and so on. This assumes Connectors is never
                // null.
                conn.InstanceName = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", conn.Info.Name, connList.Length);
                // The array is grown by one and assigned back, so the Connectors setter sees the
                // new list.
                Array.Resize(ref connList, connList.Length + 1);
                connList[connList.Length - 1] = conn;
                this.Connectors = connList;
            }
            return conn;
        }

        public void SetInfoName(string name)
        {
            this.Info.Name = name.CamelToTitleCase();
        }

        public void SetInfoDescription(string desc)
        {
            this.Info.Description = desc;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A connector with a hardware port that is capable of digital communication.
    /// </summary>
    public class DigitalConnector : IEvalConnector
        , IGpioPortProvider
    {
        string instanceNameField;

        IEvalComponent parentComponent;

        IConnectorInfo info;

        List<IGpioPort> ports = new List<IGpioPort>();

        ConnectorDirection directionField;

        /// <summary>
        /// Unique connector reference ID that links a physical connector to a set of electranically connected pins.
        /// For example, a board may have a sketch on the PCB that shows how to connect a ribbon cable, where the label is 'A', and all of the
        /// pins on the header on the board that would mate with a connector whose connection pattern can be described by 'A' will electrically 
        /// connect signals in the interface to things on the board.  Subsequently, if a connector was attached to this label, it would 
        /// also carry it's connector type ID within this element.  The connector type id is NOT the same as the connector reference ID.
        /// </summary>
        [XmlAttribute]
        public string ConnectorReferenceId
        {
            get
            {
                // This throws while info is null, which is the case until the setter or
                // SetConnectorInfo has run.
                return this.info.ConnectorTypeId;
            }
            set
            {
                // An info that is already set wins. A later value only creates a placeholder when
                // there is no info yet, and is otherwise ignored.
                if (info == null)
                {
                    info = ConnectorInfo.CreateUnknownInfo(value);
                }
            }
        }

        /// <summary>
        /// Gets the ports.
        /// </summary>
        /// <value>The ports.</value>
        [XmlIgnore]
        public IEnumerable<IGpioPort> Ports
        {
            get { return ports.AsReadOnly(); }
        }

        /// <summary>
        /// Gets or sets the direction.
        /// </summary>
        /// <value>The direction.</value>
        [XmlAttribute]
        public ConnectorDirection Direction
        {
            get
            {
                return this.directionField;
            }
            set
            {
                this.directionField = value;
            }
        }

        /// <summary>
        /// Get or sets the instance name.
        /// </summary>
        /// <value>The name of the instance.</value>
        [XmlAttribute("Name")]
        public string InstanceName
        {
            get
            {
                return this.instanceNameField;
            }
            set
            {
                this.instanceNameField = value;
            }
        }

        /// <summary>
        /// Gets the connector info.
        /// </summary>
        /// <value>The info.</value>
        public IConnectorInfo Info
        {
            get
            {
                return this.info;
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>DigitalConnector.</returns>
        public DigitalConnector Clone()
        {
            DigitalConnector ret = new DigitalConnector();
            ret.directionField = this.directionField;
            // The info is shared by reference, while ports are cloned so the copy has its own port
            // objects. The parent is not copied and must be set again.
            ret.info = this.info;
            ret.instanceNameField = this.instanceNameField;
            ret.ports = new List<IGpioPort>();
            foreach (var port in this.ports)
            {
                // Every port must implement ICloneable or this cast throws.
                ret.ports.Add((IGpioPort)port.Clone());
            }
            return ret;
        }

        /// <summary>
        /// Determines whether [is connectable] [the specified other].
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>bool.</returns>
        public bool IsConnectable(DigitalConnector other)
        {
            // Subclasses are rejected; only exact DigitalConnector instances can mate.
            if (other == null || other.GetType() != typeof(DigitalConnector))
            {
                return false;
            }
            //if the directions aren't opposite of each other, then it's not valid. You need to connect an input to an output, or vice versa. input-input, or output-output are not allowed.
            if (this.Direction == other.Direction)
            {
                return false;
            }
            // The type ids match exactly, or one side lists the other in its Compatibility.
            if (this.Info.ConnectorTypeId == other.Info.ConnectorTypeId || IsCompatible(other))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>IEvalConnector.</returns>
        IEvalConnector IEvalConnector.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Determines whether [is connectable] [the specified other].
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>bool.</returns>
        bool IEvalConnector.IsConnectable(IEvalConnector other)
        {
            return this.IsConnectable(other as DigitalConnector);
        }

        internal void AddPort(IGpioPort port)
        {
            this.ports.Add(port);
        }

        /// <summary>
        /// Gets the parent component.
        /// </summary>
        /// <value>The parent component.</value>
        public IEvalComponent ParentComponent
        {
            get { return this.parentComponent; }
        }

        internal void SetParent(IEvalComponent parentComponent)
        {
            this.parentComponent = parentComponent;
        }

        internal void SetConnectorInfo(IConnectorInfo info)
        {
            this.info = info;
        }

        bool IsCompatible(IEvalConnector other)
        {
            // Both infos are cast to ConnectorInfo, so any other IConnectorInfo throws.
            // Compatibility is a comma-separated list of type ids, compared after trimming and
            // ignoring case, for example "HdrA, hdrb" matches "HDRB".
            var compatibleInfoTypesList = ((ConnectorInfo)other.Info).Compatibility;
            var list = string.IsNullOrWhiteSpace(compatibleInfoTypesList) ? Enumerable.Empty<string>() : compatibleInfoTypesList.Split(',').Select(s => s.Trim());
            var isCompatible = list.Any(s => s.EqualsIgnoreCase(Info.ConnectorTypeId));
            if (isCompatible) return true;

            // The check runs both ways, so it is enough for either connector to declare the other
            // compatible.
            var otherInfo = (ConnectorInfo)Info;
            compatibleInfoTypesList = otherInfo.Compatibility;
            list = string.IsNullOrWhiteSpace(compatibleInfoTypesList) ? Enumerable.Empty<string>() : compatibleInfoTypesList.Split(',').Select(s => s.Trim());
            isCompatible = list.Any(s => s.EqualsIgnoreCase(other.Info.ConnectorTypeId));
            return isCompatible;
        }

    }
}
