/*
 * Test doubles that let the Hsdac protocol handlers run with no hardware attached. NamedFactory
 * builds handler instances from a table that maps names to types. RecordingBoard stands in for the
 * evaluation board: it logs every SPI write, SPI read and GPIO set as a line of text, and it
 * answers reads from a queue the test fills. BoardController hands that board to its handlers
 * through TryGetInterface and builds a ProtocolHandlerManager over the given broker and handler
 * names. It always reports itself as attached, and its lock is only a counter that never waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using DortaTor.IXNEBEX.EvaluationBoards;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Hardware.HsdacSupport.Tests
{
    /// <summary>
    /// Resolves handlers by the names the controller's handler manager asks for.
    /// </summary>
    internal sealed class NamedFactory : IGenericFactory
    {
        /// <summary>
        /// Names compare case-insensitively, so "hardware.hsdacsupport.spiwriteread" finds the same
        /// type, and Add with an existing name replaces the earlier type.
        /// </summary>
        private readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public NamedFactory Add(string name, Type type)
        {
            this.types[name] = type;
            // Returns the factory so that registrations can be chained, as the HsdacTests
            // constructor does.
            return this;
        }

        /// <summary>
        /// Create ignores the name table, so TService must be a concrete type with a public
        /// parameterless constructor.
        /// </summary>
        public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

        /// <summary>
        /// Every call builds a fresh instance of the mapped type, and an unregistered id throws
        /// KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public TService GetById<TService>(string id) => (TService)Activator.CreateInstance(this.types[id]);

        public void Release<TService>(TService instance)
        {
        }
    }

    /// <summary>
    /// An evaluation board that records each transfer with the settings it was sent with, and answers reads from a queue.
    /// </summary>
    internal sealed class RecordingBoard : IEvalBoard
    {
        public List<string> Transfers { get; } = new List<string>();

        public List<SPI_Settings> Settings { get; } = new List<SPI_Settings>();

        public Queue<byte[]> Answers { get; } = new Queue<byte[]>();

        public void SPI_Write(SPI_Settings settings, byte[] data)
        {
            // Adds one Settings entry for each SPI transfer, in the same order as Transfers;
            // GPIO_Set adds a line to Transfers but none here.
            this.Settings.Add(new SPI_Settings(settings));
            // BitConverter.ToString joins hex pairs with dashes, and " hold" is added only when
            // chip select stays low afterwards, so chip select 3 with bytes 0x34 0x12 held gives
            // "write cs3 34-12 hold".
            this.Transfers.Add($"write cs{settings.ChipSelect} {BitConverter.ToString(data)}{(settings.CSHighAtCompletion ? string.Empty : " hold")}");
        }

        public byte[] SPI_Read(SPI_Settings settings, int bytesToRead)
        {
            this.Settings.Add(new SPI_Settings(settings));
            this.Transfers.Add($"read cs{settings.ChipSelect} {bytesToRead}{(settings.CSHighAtCompletion ? string.Empty : " hold")}");
            // Dequeue throws InvalidOperationException on an empty queue, so a test must enqueue
            // one answer per expected read; the answer's length is not checked against
            // bytesToRead.
            return this.Answers.Dequeue();
        }

        /// <summary>
        /// The hex has no padding or fixed width, so 0x1234 is logged as "gpio 0x1234" and 5 as
        /// "gpio 0x5".
        /// </summary>
        public void GPIO_Set(int data) => this.Transfers.Add($"gpio 0x{data:X}");
    }

    /// <summary>
    /// A controller that hands its protocol handlers the given board, as HsdacEvbController does.
    /// </summary>
    internal sealed class BoardController : IController
    {
        private readonly IEvalBoard board;
        private int locks;

        public BoardController(IEvalBoard board, ITransactionBroker broker, params string[] handlers)
        {
            this.board = board;
            // The names passed in are short ("SpiWriteRead"), while the HsdacTests factory table
            // holds them behind this same "Hardware.HsdacSupport" prefix.
            this.ProtocolHandlerManager = new ProtocolHandlerManager(this, "Hardware.HsdacSupport", broker, handlers);
        }
        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

        public event EventHandler SystemInfoChanged;

        public ControllerAttachmentCategory AttachmentCategory => ControllerAttachmentCategory.Usb;

        public ControllerAttachmentState AttachmentState => ControllerAttachmentState.Attached;

        public IComponentInfo ControllerComponentInfo => null;

        public string HardwareId => "hsdac-1";

        public IProtocolHandlerManager ProtocolHandlerManager { get; }

        public IOperationMonitor Status { get; } = new SimpleOperationMonitor();

        public IEvalSystemComparer SystemComparer { get; } = new SimpleEvalSystemComparer();

        public IEvalSystemInfo SystemInfo { get; } = new SimpleEvalSystemInfo();

        public bool IsHidden => false;

        /// <summary>
        /// True while Lock calls outnumber Unlock calls.
        /// </summary>
        public bool IsLocked => this.locks > 0;

        public int DefaultMilliTimeout { get; set; } = 1000;

        public void Identify()
        {
        }

        public bool TryGetInterface<T>(out T target) where T : class
        {
            // Only types the board itself implements resolve (IEvalBoard among them); any other
            // type gives null and false.
            target = this.board as T;
            return target != null;
        }

        public void RefreshSystemInfo()
        {
        }

        public void Lock() => this.Lock(this.DefaultMilliTimeout);

        /// <summary>
        /// The timeout is ignored: locking never blocks or fails, it only raises the count that
        /// IsLocked reads.
        /// </summary>
        public void Lock(int milliTimeout) => this.locks++;

        public void Unlock() => this.locks--;
    }
}
