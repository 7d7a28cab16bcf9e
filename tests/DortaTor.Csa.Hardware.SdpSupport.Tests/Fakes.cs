/*
 * Test doubles for the SDP hardware code. FakeFpga acts as an FPGA control port: it decodes the
 * words sent to it against an in-memory register file. FakeController is a controller that is
 * always attached over USB and offers one given peripheral through TryGetInterface. Tests build a
 * FakeController around a FakeFpga and let the code under test find the FPGA through the
 * controller. They then inspect Calls, Registers and the port properties that code set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using sdpApi1.Peripherals;

namespace DortaTor.Csa.Hardware.SdpSupport.Tests
{
    /// <summary>
    /// An FPGA control port that keeps a register file and records each control call's words.
    /// Blackfin words: address in the upper 16 bits, data in the lower, bit 31 for a read.
    /// FX3 words: 0x20000000, address, data for a write; 0x30000000, address for a read.
    /// </summary>
    internal sealed class FakeFpga : IFpga
    {
        /// <summary>
        /// Keyed by the decoded address. Blackfin writes keep only the low 16 bits of the word,
        /// while FX3 writes store the data word whole.
        /// </summary>
        public Dictionary<uint, uint> Registers { get; } = new Dictionary<uint, uint>();

        /// <summary>
        /// One entry per control call, in call order, holding the word array that call received, so
        /// tests can index Calls[0], Calls[1] and so on.
        /// </summary>
        public List<uint[]> Calls { get; } = new List<uint[]>();

        /// <summary>
        /// These port properties are plain settable values with no effect on decoding; tests read
        /// fpgaControlSClk and ControlWordSize afterwards to see how the code under test set up the
        /// port.
        /// </summary>
        public bool autoConfigVadj { get; set; }

        public int fpgaControlSClk { get; set; }

        public int ControlWordSize { get; set; }

        public int ebiuAMBCTL0 { get; set; }

        public int fpgaControl(uint[] writeData, int readLength, ref uint[] readData)
        {
            this.Calls.Add(writeData);
            var reads = new List<uint>();
            foreach (var word in writeData)
            {
                // Bits 16 to 30 give the address because bit 31 only marks a read; for 0x81300000
                // this yields address 0x0130 and a read.
                var address = (word >> 16) & 0x7FFF;
                if ((word & 0x80000000) != 0)
                    reads.Add(this.Read(address));
                else
                    this.Registers[address] = word & 0xFFFF;
            }

            // Reads are answered in the order they appear in the words and cut to readLength; an
            // address never written reads as 0.
            readData = reads.Take(readLength).ToArray();
            return 0;
        }

        public int Control<T>(T[] writeData, int readLength, out T[] readData) where T : struct
        {
            // Cast<uint> unboxes each element, so this works only when T is uint; any other
            // element type throws InvalidCastException.
            var words = writeData.Cast<uint>().ToArray();
            this.Calls.Add(words);
            var reads = new List<uint>();
            for (var i = 0; i < words.Length;)
            {
                // A write command consumes three words and a read command two, so a mixed array
                // such as 0x20000000, a, d, 0x30000000, a is walked in two steps.
                if (words[i] == 0x20000000)
                {
                    this.Registers[words[i + 1]] = words[i + 2];
                    i += 3;
                }
                else if (words[i] == 0x30000000)
                {
                    reads.Add(this.Read(words[i + 1]));
                    i += 2;
                }
                else
                {
                    // Any other word where a command is expected stops decoding, so a misaligned
                    // sequence fails the test instead of being stored.
                    throw new InvalidOperationException($"Unknown command 0x{words[i]:X8}");
                }
            }

            readData = reads.Take(readLength).Cast<T>().ToArray();
            return 0;
        }

        private uint Read(uint address) => this.Registers.TryGetValue(address, out var value) ? value : 0;

        /// <summary>
        /// The remaining port operations are outside the tested paths and throw
        /// NotSupportedException if reached.
        /// </summary>
        public void fpgaConfigStatus(ref bool configLoaded) => throw new NotSupportedException();

        public void doAutoConfVadj() => throw new NotSupportedException();

        public int programFpga(string programFilePath) => throw new NotSupportedException();

        public int fpgaReadU16(int readLength, out ushort[] readData, int address) => throw new NotSupportedException();

        public int fpgaReadTo<T>(int readLength, T[] readData, int address) where T : struct => throw new NotSupportedException();

        public void fpgaReadTo(long readLength, Stream target, int address) => throw new NotSupportedException();

        public int fpgaWriteFrom<T>(T[] writeData, int address) where T : struct => throw new NotSupportedException();

        public void fpgaWriteFrom(long length, Stream source, int address) => throw new NotSupportedException();
    }

    /// <summary>
    /// A controller of the given component id that hands out the given peripheral (or none).
    /// </summary>
    internal sealed class FakeController : IController
    {
        private readonly object peripheral;

        public FakeController(string componentId, object peripheral)
        {
            // The one id fills all three fields of the component info, so a test picks the board
            // type with a single string such as ADS7V2.
            this.ControllerComponentInfo = new CustomObjectInfo(componentId, componentId, componentId);
            this.peripheral = peripheral;
        }

        /// <summary>
        /// Subscriptions are discarded; this fake never raises attachment or system info events.
        /// </summary>
        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged { add { } remove { } }

        public event EventHandler SystemInfoChanged { add { } remove { } }

        public int Locks { get; private set; }

        public ControllerAttachmentCategory AttachmentCategory => ControllerAttachmentCategory.Usb;

        public ControllerAttachmentState AttachmentState => ControllerAttachmentState.Attached;

        public IComponentInfo ControllerComponentInfo { get; }

        public string HardwareId => "fake";

        public IProtocolHandlerManager ProtocolHandlerManager => null;

        public IOperationMonitor Status => null;

        public IEvalSystemComparer SystemComparer => null;

        public IEvalSystemInfo SystemInfo => null;

        public bool IsHidden => false;

        public bool IsLocked => this.Locks > 0;

        public int DefaultMilliTimeout { get; set; } = 1000;

        public void Identify()
        {
        }

        public bool TryGetInterface<T>(out T target) where T : class
        {
            // A null peripheral, or one that does not implement T, makes the lookup fail.
            target = this.peripheral as T;
            return target != null;
        }

        public void RefreshSystemInfo()
        {
        }

        public void Lock() => this.Lock(this.DefaultMilliTimeout);

        /// <summary>
        /// The timeout is ignored and nothing blocks; each Lock adds one and each Unlock removes
        /// one, so IsLocked is true only while locks outnumber unlocks.
        /// </summary>
        public void Lock(int milliTimeout) => this.Locks++;

        public void Unlock() => this.Locks--;
    }
}
