/*
 * Stands in for the USBi adapter and the controller that owns it, so handler tests run without
 * hardware. RecordingUsbi turns each SPI or I2C call into one text line in Transfers and answers
 * each read call by dequeuing the next array from Answers, so a test must enqueue one answer per
 * expected read, in order. AdapterController builds a ProtocolHandlerManager over the given broker
 * and handler names and hands the adapter out through TryGetInterface, which is how handlers reach
 * the recording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Hardware.UsbiSupport.Tests
{
    /// <summary>
    /// A USBi adapter that records each transfer the handlers send and answers reads from a queue.
    /// </summary>
    internal sealed class RecordingUsbi : IADIUSBi
    {
        /// <summary>
        /// Bytes appear as hex joined by dashes, as BitConverter.ToString writes them; for example
        /// "spi write-read cs2 34-12 2" records bytes 0x34 and 0x12 sent on chip select 2 with a
        /// 2-byte read.
        /// </summary>
        public List<string> Transfers { get; } = new List<string>();

        public Queue<byte[]> Answers { get; } = new Queue<byte[]>();

        public int MaxTransferBytes => 4096;

        public bool IsDeviceConnected => true;

        public bool EnableLED(bool bEnable) => true;

        public bool PowerBoard(bool bEnablePower) => true;

        public bool Reset() => true;

        public bool ResetDevice() => true;

        public bool ResetDeviceToggle(bool bEnabled) => true;

        public void SpiWrite(byte[] writeData, int slaveSelect) => this.Transfers.Add($"spi write cs{slaveSelect} {Hex(writeData)}");

        public byte[] SpiRead(int slaveSelect, int readLength)
        {
            this.Transfers.Add($"spi read cs{slaveSelect} {readLength}");
            // Queue.Dequeue throws InvalidOperationException when no answer was enqueued, so a
            // read the test did not expect makes the transaction fail.
            return this.Answers.Dequeue();
        }

        public byte[] SpiWriteRead(byte[] writeData, int slaveSelect, int readLength)
        {
            this.Transfers.Add($"spi write-read cs{slaveSelect} {Hex(writeData)} {readLength}");
            return this.Answers.Dequeue();
        }

        /// <summary>
        /// The " restart" suffix is added only when restart is true.
        /// </summary>
        public void I2CWrite(byte[] writeData, int slaveAddress, bool restart) => this.Transfers.Add($"i2c write 0x{slaveAddress:X2} {Hex(writeData)}{(restart ? " restart" : string.Empty)}");

        public byte[] I2CRead(int slaveAddress, int readLength)
        {
            this.Transfers.Add($"i2c read 0x{slaveAddress:X2} {readLength}");
            return this.Answers.Dequeue();
        }

        private static string Hex(byte[] data) => BitConverter.ToString(data);
    }

    /// <summary>
    /// A controller that hands its protocol handlers the given USBi adapter, as UsbiController does.
    /// </summary>
    internal sealed class AdapterController : IController
    {
        private readonly IADIUSBi adapter;
        private int locks;

        public AdapterController(IADIUSBi adapter, ITransactionBroker broker, params string[] handlers)
        {
            this.adapter = adapter;
            this.ProtocolHandlerManager = new ProtocolHandlerManager(this, "Hardware.UsbiSupport", broker, handlers);
        }

        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

        public event EventHandler SystemInfoChanged;

        public ControllerAttachmentCategory AttachmentCategory => ControllerAttachmentCategory.Usb;

        public ControllerAttachmentState AttachmentState => ControllerAttachmentState.Attached;

        public IComponentInfo ControllerComponentInfo => null;

        public string HardwareId => "usbi-1";

        public IProtocolHandlerManager ProtocolHandlerManager { get; }

        public IOperationMonitor Status { get; } = new SimpleOperationMonitor();

        public IEvalSystemComparer SystemComparer { get; } = new SimpleEvalSystemComparer();

        public IEvalSystemInfo SystemInfo { get; } = new SimpleEvalSystemInfo();

        public bool IsHidden => false;

        public bool IsLocked => this.locks > 0;

        public int DefaultMilliTimeout { get; set; } = 1000;

        public void Identify()
        {
        }

        public bool TryGetInterface<T>(out T target) where T : class
        {
            // The as cast gives null for any interface the adapter does not implement, and the
            // method then returns false.
            target = this.adapter as T;
            return target != null;
        }

        public void RefreshSystemInfo()
        {
        }

        public void Lock() => this.Lock(this.DefaultMilliTimeout);

        /// <summary>
        /// Only counts: the timeout is ignored and nothing waits, so IsLocked is true while more
        /// Lock calls than Unlock calls have been made.
        /// </summary>
        public void Lock(int milliTimeout) => this.locks++;

        public void Unlock() => this.locks--;
    }
}
