using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    /// <summary>
    /// Creates components by the names the program's container registers them under.
    /// </summary>
    internal sealed class NamedFactory : IGenericFactory
    {
        private readonly Dictionary<string, Func<object>> types = new Dictionary<string, Func<object>>(StringComparer.OrdinalIgnoreCase);

        public NamedFactory Add(string name, Type type)
        {
            this.types[name] = () => Activator.CreateInstance(type);
            return this;
        }

        public NamedFactory Add(string name, Func<object> create)
        {
            this.types[name] = create;
            return this;
        }

        public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

        public TService GetById<TService>(string id) => (TService)this.types[id]();

        public void Release<TService>(TService instance)
        {
        }
    }

    internal sealed class NoUsbNotifier : IUsbAttachmentNotifier
    {
        public void Register(Guid deviceClass, UsbAttachmentEvent handler)
        {
        }

        public void Deregister(Guid deviceClass, UsbAttachmentEvent handler)
        {
        }
    }

    /// <summary>
    /// The board entry of a plug-in manifest: component id, name and the hardware ids it answers to.
    /// </summary>
    internal sealed class BoardEntry : IComponentInfo, IHardwareInfo, IHardwareReportedInfo
    {
        public BoardEntry(string componentId, string hardwareId, HardwareUsage usage)
        {
            this.ComponentId = componentId;
            this.Name = componentId;
            this.HardwareId = hardwareId;
            this.Usage = usage;
        }

        public string ComponentId { get; }

        public string Description { get; set; }

        public bool IsInstalled => true;

        public string Name { get; set; }

        public HardwareUsage Usage { get; }

        public string HardwareId { get; set; }

        public string Compatibility => string.Empty;

        public bool PreferReportedInfo { get; set; }
    }

    internal sealed class Connector : IEvalConnector, IConnectorInfo
    {
        public Connector(string typeId, ConnectorDirection direction)
        {
            this.ConnectorTypeId = typeId;
            this.Direction = direction;
        }

        public ConnectorDirection Direction { get; }

        public IConnectorInfo Info => this;

        public string InstanceName => this.ConnectorTypeId;

        public IEvalComponent ParentComponent { get; set; }

        public string ConnectorTypeId { get; }

        public string Description => this.ConnectorTypeId;

        public string Name => this.ConnectorTypeId;

        public IEvalConnector Clone() => new Connector(this.ConnectorTypeId, this.Direction);

        public bool IsConnectable(IEvalConnector other) => other.Direction != this.Direction && other.Info.ConnectorTypeId == this.ConnectorTypeId;
    }

    /// <summary>
    /// A board as the repository hands it out; an unknown id gets one with no connectors yet.
    /// </summary>
    internal sealed class Board : EvalComponentBase, IEvalUnknownComponent
    {
        private readonly List<IEvalConnector> connectors = new List<IEvalConnector>();

        public Board(BoardEntry info, params Connector[] connectors)
            : base(info)
        {
            this.SetName(info.Name);
            connectors.ToList().ForEach(c => this.MakeConnector(c, c.Direction));
        }

        public IEvalComponentLoader Clone() => this;

        public IEvalComponent Load() => this;

        public IEvalConnector MakeConnector(IEvalConnector connToCopy, ConnectorDirection direction)
        {
            var connector = new Connector(connToCopy.Info.ConnectorTypeId, direction) { ParentComponent = this };
            this.connectors.Add(connector);
            this.SetConnectors(this.connectors);
            return connector;
        }

        public void SetInfoName(string name) => ((BoardEntry)this.Info).Name = name;

        public void SetInfoDescription(string desc) => ((BoardEntry)this.Info).Description = desc;

        protected override void InitializeParameters()
        {
        }

        protected override void GenerateWizards()
        {
        }
    }

    /// <summary>
    /// Knows the Linduino controller board (FTDI VID_0403 PID_6001, a QuikEval and a shield connector);
    /// any other id gets an unknown board.
    /// </summary>
    internal sealed class LinduinoRepository : IEvalComponentRepository
    {
        public const string ControllerId = "Board.LinduinoBoard";

        private readonly BoardEntry controller = new BoardEntry(ControllerId, "VID_0403&PID_6001", HardwareUsage.Controller);

        public IEnumerable<IComponentInfo> ComponentInfoCollection => new[] { this.controller };

        public IEvalComponentLoader GetComponent(string componentId) => componentId == ControllerId
            ? new Board(this.controller, new Connector("connector.quikeval", ConnectorDirection.Source), new Connector("connector.shield", ConnectorDirection.Source))
            : new Board(new BoardEntry(componentId, componentId, HardwareUsage.ProductEvaluation));
    }
}

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// The finder, with the lookup of the real controller behind a listed one (what an acquirer gets).
    /// </summary>
    internal sealed class AcquiringFinder : LinduinoControllerFinder
    {
        public AcquiringFinder(IEvalComponentRepository repo, ITransactionBroker handlerBroker, IUsbAttachmentNotifier usbNotifier, ConfigurationSettingsManager settingsManager)
            : base(repo, handlerBroker, usbNotifier, settingsManager)
        {
        }

        public LinduinoController Acquire(string hardwareId) =>
            this.TryLookupController(hardwareId, out LinduinoController controller) ? controller : null;
    }
}

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// The transaction manager needs a polling service; nothing here polls.
    /// </summary>
    internal sealed class NoPolling : IPollingManager
    {
        public event EventHandler<PollingEventArgs> PollingStatusChanged;

        public int UIMilliInterval { get; set; }

        public int UILoadMillis => 0;

        public bool Enabled { get; set; }

        public int MaxLimitViolation { get; set; }

        public int StartUISafePolling(Transaction task, bool immediate) => throw new NotSupportedException();

        public int StartPolling(IPollingTask pollTask) => throw new NotSupportedException();

        public void StopPolling(Transaction task) => throw new NotSupportedException();

        public void StopPolling(int taskId) => throw new NotSupportedException();

        public bool IsPolling(Transaction task) => false;

        public bool IsPolling(int taskId) => false;
    }
}

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    using DortaTor.Csa.Dialogs;

    internal sealed class NoMessageBox : IMessageBoxService
    {
        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => throw new NotSupportedException();
    }
}
