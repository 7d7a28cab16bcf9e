/*
 * Test doubles for the hardware tests. They include a factory that creates components by
 * registered name and records releases, a repository with no boards, and a USB notifier that
 * records device class registrations. Controllers, board nodes, connectors and a finder with fixed
 * behaviour complete the set. TestController gets real protocol handlers from
 * ProtocolHandlerManager. ControllerNode and TestBoard set themselves as parent of their
 * connectors, and ListFinder attaches a fixed list of controllers through ControllerFinderBase on
 * each refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.Tests
{
    /// <summary>
    /// Resolves components by the names the program's container registers them under, and records releases.
    /// </summary>
    internal sealed class NamedFactory : IGenericFactory
    {
        /// <summary>
        /// Names compare case-insensitively, and Add replaces an earlier type of the same name.
        /// </summary>
        private readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public List<object> Released { get; } = new List<object>();

        /// <summary>
        /// Returns the factory itself so registrations can be chained.
        /// </summary>
        public NamedFactory Add(string name, Type type)
        {
            this.types[name] = type;
            return this;
        }

        /// <summary>
        /// Create needs TService to be a concrete type with a public parameterless constructor.
        /// </summary>
        public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

        /// <summary>
        /// An id never added makes the dictionary lookup throw KeyNotFoundException.
        /// </summary>
        public TService GetById<TService>(string id) => (TService)Activator.CreateInstance(this.types[id]);

        /// <summary>
        /// Release only records the instance; nothing is disposed.
        /// </summary>
        public void Release<TService>(TService instance) => this.Released.Add(instance);
    }

    /// <summary>
    /// A board repository that knows no boards.
    /// </summary>
    internal sealed class EmptyRepository : IEvalComponentRepository
    {
        public IEnumerable<IComponentInfo> ComponentInfoCollection => Enumerable.Empty<IComponentInfo>();

        /// <summary>
        /// Every lookup fails, with the requested id as the exception message.
        /// </summary>
        public IEvalComponentLoader GetComponent(string componentId) => throw new KeyNotFoundException(componentId);
    }

    /// <summary>
    /// Records the device classes that finders register for.
    /// </summary>
    internal sealed class RecordingUsbNotifier : IUsbAttachmentNotifier
    {
        public List<Guid> Registered { get; } = new List<Guid>();

        /// <summary>
        /// The handler is ignored and the list allows duplicates; Deregister removes only the first
        /// matching class.
        /// </summary>
        public void Register(Guid deviceClass, UsbAttachmentEvent handler) => this.Registered.Add(deviceClass);

        public void Deregister(Guid deviceClass, UsbAttachmentEvent handler) => this.Registered.Remove(deviceClass);
    }

    /// <summary>
    /// A controller whose protocol handlers come from the program's <see cref="ProtocolHandlerManager"/>.
    /// </summary>
    internal sealed class TestController : IController
    {
        private int locks;

        public TestController(string hardwareId, ITransactionBroker broker, string handlerPrefix, params string[] handlers)
        {
            this.HardwareId = hardwareId;
            // The manager receives this controller, the prefix, the broker and the handler names.
            this.ProtocolHandlerManager = new ProtocolHandlerManager(this, handlerPrefix, broker, handlers);
        }

        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

        public event EventHandler SystemInfoChanged;

        public ControllerAttachmentCategory AttachmentCategory => ControllerAttachmentCategory.Virtual;

        public ControllerAttachmentState AttachmentState { get; private set; } = ControllerAttachmentState.Attached;

        public IComponentInfo ControllerComponentInfo => null;

        public string HardwareId { get; }

        public IProtocolHandlerManager ProtocolHandlerManager { get; }

        public IOperationMonitor Status { get; } = new SimpleOperationMonitor();

        public IEvalSystemComparer SystemComparer { get; } = new SimpleEvalSystemComparer();

        public IEvalSystemInfo SystemInfo { get; } = new SimpleEvalSystemInfo();

        public bool IsHidden => false;

        public bool IsLocked => this.locks > 0;

        public int DefaultMilliTimeout { get; set; } = 1000;

        public void Detach()
        {
            // The state changes before the event fires, so handlers that read AttachmentState
            // already see Detached.
            this.AttachmentState = ControllerAttachmentState.Detached;
            this.AttachmentStateChanged?.Invoke(this, new AttachmentEventArgs(ControllerAttachmentState.Detached, this));
        }

        public void Identify()
        {
        }

        public bool TryGetInterface<T>(out T target) where T : class
        {
            // This controller offers no peripherals, so every interface lookup fails.
            target = null;
            return false;
        }

        public void RefreshSystemInfo() => this.SystemInfoChanged?.Invoke(this, EventArgs.Empty);

        public void Lock() => this.Lock(this.DefaultMilliTimeout);

        /// <summary>
        /// The timeout is ignored; locks is a plain counter, and IsLocked holds only while Lock
        /// calls outnumber Unlock calls.
        /// </summary>
        public void Lock(int milliTimeout) => this.locks++;

        public void Unlock() => this.locks--;
    }

    /// <summary>
    /// The node of a controller board in an evaluation system.
    /// </summary>
    internal sealed class ControllerNode : ObjectNode<IObjectNode, IObjectNode>, IControllerComponent
    {
        private readonly IEvalConnector[] connectors;

        public ControllerNode(IController controller, params TestConnector[] connectors)
        {
            this.Controller = controller;
            this.SetName("Controller");
            this.AllowsRename = true;
            this.connectors = connectors;
            // Each connector's ParentComponent is set to this node, so a connector leads back to
            // the controller node.
            connectors.ToList().ForEach(c => c.ParentComponent = this);
        }

        public event EventHandler SystemInfoChanged;

        public IController Controller { get; }

        public IControllerAcquirer Acquirer => null;

        public IEnumerable<IEvalConnector> Connectors => this.connectors;

        public IComponentInfo Info => null;

        /// <summary>
        /// System info comes from the controller, not from the node itself.
        /// </summary>
        public IEvalSystemInfo SystemInfo => this.Controller.SystemInfo;

        public void RefreshSystemInfo() => this.SystemInfoChanged?.Invoke(this, EventArgs.Empty);

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A connector that joins any connector of the other direction.
    /// </summary>
    internal sealed class TestConnector : IEvalConnector
    {
        public TestConnector(ConnectorDirection direction)
        {
            this.Direction = direction;
        }

        public ConnectorDirection Direction { get; }

        public IConnectorInfo Info => null;

        public string InstanceName => this.Direction.ToString();

        public IEvalComponent ParentComponent { get; set; }

        /// <summary>
        /// The clone keeps only the direction; its ParentComponent starts unset.
        /// </summary>
        public IEvalConnector Clone() => new TestConnector(this.Direction);

        /// <summary>
        /// Direction alone decides: two connectors of the same direction never connect, and any
        /// pair of differing directions does.
        /// </summary>
        public bool IsConnectable(IEvalConnector other) => other.Direction != this.Direction;
    }

    /// <summary>
    /// A board of an evaluation subsystem with the given connectors.
    /// </summary>
    internal sealed class TestBoard : EvalComponentBase
    {
        public TestBoard(params TestConnector[] connectors)
            : base(null)
        {
            this.SetName("Board");
            this.AllowsRename = true;
            this.SetConnectors(connectors);
            // As with ControllerNode, each connector's parent becomes this board.
            connectors.ToList().ForEach(c => c.ParentComponent = this);
        }

        /// <summary>
        /// Both overrides are empty, so the board has no parameters and no wizards.
        /// </summary>
        protected override void InitializeParameters()
        {
        }

        protected override void GenerateWizards()
        {
        }
    }

    /// <summary>
    /// A finder over a fixed set of controllers; a refresh attaches them, or throws when told to fail.
    /// </summary>
    internal sealed class ListFinder : ControllerFinderBase
    {
        private readonly IController[] found;

        public ListFinder(params IController[] found)
            : base(new EmptyRepository(), TransactionBroker.Empty())
        {
            // The array is kept as given, and its controllers are attached in that order on each
            // refresh.
            this.found = found;
        }

        public bool Fail { get; set; }

        protected override void DoRefresh()
        {
            // The check comes before the loop, so a failing refresh attaches nothing.
            if (this.Fail)
            {
                throw new InvalidOperationException("board vanished");
            }

            foreach (var controller in this.found)
            {
                this.Attach(controller);
            }
        }
    }
}
