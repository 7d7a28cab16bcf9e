/*
 * Provides two FPGA chip nodes for an AD9694 capture setup, plus a register controller that
 * reaches FPGA registers through an IFpga control port. Each chip node names an FPGA image file
 * under the plugin directory and exposes its internal parameters and bindings through
 * IDeviceExChip. Register reads and writes first resolve and cache the IFpga interface from the
 * chip's parent controller. They then send one Control call per register, pairing a command word
 * with an address formed by OR-ing a map offset into the register address. Every Control call
 * holds the controller lock and releases it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Objects;
using Microsoft.Win32;
using sdpApi1;
using sdpApi1.Peripherals;
using Support.PluginExtensions;


namespace Chip.AD9694
{
    /// <summary>
    /// Chip node whose registers go through a RaldarenSpiRegisterController built with (16, 16);
    /// beyond the base chip it supplies only the image path and access to its parameter
    /// collections.
    /// </summary>
    public class AD9694Fpga_ADS7 :
        DortaTor.Csa.Evaluation.Chips.Standard.StandardMemoryChip,
        DortaTor.Csa.Evaluation.Chips.Interfaces.IFpgaImageProvider, Support.PluginExtensions.IDeviceExChip

    {
        public AD9694Fpga_ADS7() : base(new RaldarenSpiRegisterController(16, 16))
        {
        }

        public void RefreshBindings()
        {
            InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// Both ids are ignored, and imagePath is set to the combined path even when the method
        /// returns false; the result is true only when that file exists on disk.
        /// </summary>
        public bool TryGetImagePath(string controllerId, string componentId, out string imagePath)
        {
            imagePath = Path.Combine(PluginDirectory, "FPGAImages", "ad9694_ads7v2_ce.bin");
            return File.Exists(imagePath);
        }

        /// <summary>
        /// Builds the same path as TryGetImagePath but never checks that the file exists.
        /// </summary>
        public string GetImagePath(string controllerId, string componentId)
        {
            return Path.Combine(PluginDirectory, "FPGAImages", "ad9694_ads7v2_ce.bin");
        }

        /// <summary>
        /// Exposes the base class's InternalParameters so that code holding only an IDeviceExChip,
        /// such as FpgaControl.Initialize, can add parameters to this chip.
        /// </summary>
        public DeviceParameterCollection PrivateParameters
        {
            get { return InternalParameters; }
        }

        /// <summary>
        /// FpgaControl.BindParameters uses this collection to attach the capture-size binding to
        /// the chip.
        /// </summary>
        public DeviceParameterBindingCollection PrivateParameterBindings
        {
            get { return InternalParameterBindings; }
        }

        public void AddChildNode(IObjectNode device)
        {
            AddChild(device);
        }

        public void WriteToChip()
        {
        }

        public void ReadFromChip()
        {
        }
    }

    public class AD9694Fpga_ADS8 :
        DortaTor.Csa.Evaluation.Chips.Standard.StandardMemoryChip,
        DortaTor.Csa.Evaluation.Chips.Interfaces.IFpgaImageProvider, Support.PluginExtensions.IDeviceExChip
    {
        /// <summary>
        /// On the ADS8-V1 the FPGA registers are reached through the carrier's IFpga control port.
        /// </summary>
        public AD9694Fpga_ADS8() : base(new ADS7FpgaRegisterController())
        {
        }

        /// <summary>
        /// Same contract as the ADS7 node, but it points at the compressed ads8v1 image.
        /// </summary>
        public bool TryGetImagePath(string controllerId, string componentId, out string imagePath)
        {
            imagePath = Path.Combine(PluginDirectory, "FPGAImages", "ad9694_ads8v1_ce.gz");
            return !string.IsNullOrEmpty(imagePath) && File.Exists(imagePath);
        }

        public string GetImagePath(string controllerId, string componentId)
        {
            return Path.Combine(PluginDirectory, "FPGAImages", "ad9694_ads8v1_ce.gz");
        }

        public DeviceParameterCollection PrivateParameters
        {
            get { return InternalParameters; }
        }

        public DeviceParameterBindingCollection PrivateParameterBindings
        {
            get { return InternalParameterBindings; }
        }

        public void AddChildNode(IObjectNode device)
        {
            AddChild(device);
        }

        public void WriteToChip()
        {
        }

        public void ReadFromChip()
        {
        }
    }

    /// <summary>
    /// Register controller that bypasses the SPI path of its base class and sends every register
    /// access as an IFpga Control command. Parent must be a chip whose own Parent can resolve a
    /// controller.
    /// </summary>
    internal class ADS7FpgaRegisterController : RaldarenSpiRegisterController
    {
        /// <summary>
        /// Command words occupy the top byte, so reads send 0x30000000 and writes send 0x20000000.
        /// </summary>
        private static readonly uint ReadCommand = 0x30 << 24;
        private static readonly uint WriteCommand = 0x20 << 24;
        /// <summary>
        /// Offsets are OR-ed into register addresses, so FPGA-map register 0x10 becomes 0x08000010
        /// and SPI-map register 0x203 becomes 0x11280203. An address that sets bits inside the
        /// offset would corrupt it.
        /// </summary>
        private static readonly uint FpgaMapOffset = 0x08 << 24;
        private static readonly uint SpiMapOffset = 0x1128 << 16;
        private static readonly int TransferTimeout = 1000; // milliseconds
        private IFpga fpga;
        private IController ctrl;

        public ADS7FpgaRegisterController() : base(16, 16)
        {
        }

        /// <summary>
        /// Values come back in the same order as the registers, one Control call per register. An
        /// empty array yields an empty result, but the controller is still resolved first.
        /// </summary>
        public override BigInteger[] ReadRegisters(params IRegister[] registers)
        {
            registers.AssertNotNull(nameof(registers));

            ResolveUsbController(Parent);

            List<BigInteger> values = new List<BigInteger>();

            foreach (IRegister reg in registers)
            {
                values.Add(ReadFromFpgaMap(reg.Address));
            }

            return values.ToArray();
        }

        public override void WriteRegisters(params IRegister[] registers)
        {
            registers.AssertNotNull(nameof(registers));

            // Resolution has to come first because WriteToMemory uses the fpga and ctrl fields
            // without checking them.
            ResolveUsbController(Parent);
            foreach (IRegister reg in registers)
            {
                WriteToFpgaMap(reg.Address, reg.Data);
            }
        }

        /// <summary>
        /// The (uint)data cast throws OverflowException for any value outside 0..uint.MaxValue, so
        /// oversized data fails before the lock is taken.
        /// </summary>
        public void WriteToFpgaMap(int address, BigInteger data)
        {
            WriteToMemory(WriteCommand, FpgaMapOffset | (uint)address, (uint)data);
        }

        public void WriteToSpiMap(int address, BigInteger data)
        {
            WriteToMemory(WriteCommand, SpiMapOffset | (uint)address, (uint)data);
        }

        public BigInteger ReadFromFpgaMap(int address)
        {
            return ReadFromMemory(ReadCommand, FpgaMapOffset | (uint)address);
        }

        public BigInteger ReadFromSpiMap(int address)
        {
            return ReadFromMemory(ReadCommand, SpiMapOffset | (uint)address);
        }

        /// <summary>
        /// Resolves the controller only while no IFpga is cached. If the interface is missing it
        /// throws, leaves fpga null so the next call retries, and still releases the lock.
        /// </summary>
        public void ResolveUsbController(IObjectNode chip)
        {
            if (fpga == null)
            {
                IEvalConnector usbEval = null;
                ctrl = chip.Parent.ResolveController(null, out usbEval);
                ctrl.Lock(1000);
                try
                {
                    // The out variable shadows the field, which is why the field is assigned
                    // explicitly through this.
                    if (!ctrl.TryGetInterface(out IFpga fpga))
                    {
                        throw new InvalidOperationException("Could not retrieve an IFpga interface!");
                    }

                    this.fpga = fpga;
                }
                finally
                {
                    ctrl.Unlock();
                }
            }
        }

        /// <summary>
        /// Polls SPI-map register 0x203 until its low byte reads zero and then returns true. It
        /// throws TimeoutException once the stopwatch passes TransferTimeout, which is 1000 ms.
        /// </summary>
        public bool CheckTransferStatus()
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

            do
            {
                sw.Start();
                var resp = BitConverter.GetBytes((int)ReadFromSpiMap(0x203));
                if (resp.Length != 0 && resp[0] == 0)
                {
                    bool retVal = true;
                    sw.Reset();
                    return retVal;
                }
            } while (sw.ElapsedMilliseconds <= TransferTimeout);

            throw new TimeoutException("Timed out waiting for previous transaction to finish!");
        }

        /// <summary>
        /// Asks Control for one result word, and that word becomes the register value.
        /// </summary>
        private BigInteger ReadFromMemory(uint command, uint address)
        {
            ctrl.Lock(1000);
            uint[] resp;
            try
            {
                fpga.Control(new uint[] { command, address }, 1, out resp);
            }
            finally
            {
                ctrl.Unlock();
            }
            return resp[0];
        }

        /// <summary>
        /// Requests a zero-length result, so any response is discarded and a write has no readback.
        /// </summary>
        private void WriteToMemory(uint command, uint address, uint data)
        {
            ctrl.Lock(1000);
            try
            {
                uint[] resp;
                fpga.Control(new uint[] { command, address, data }, 0/* len result */, out resp);
            }
            finally
            {
                ctrl.Unlock();
            }
        }
    }
}
