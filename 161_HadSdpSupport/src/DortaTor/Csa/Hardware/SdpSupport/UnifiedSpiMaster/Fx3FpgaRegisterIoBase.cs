using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Hardware.UnifiedSpiMaster;
using DortaTor.Csa.Numerics;

using sdpApi1.Peripherals;


namespace DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster
{
    /// <summary>
    /// Register access for FX3-based boards (ADS8, ADS9) over the FPGA control port. A write is the
    /// command word 0x20000000, the mapped address and the data; a read is 0x30000000 and the
    /// mapped address, answered by one word. The mapped address is the register address ORed onto
    /// the offset of its map.
    /// </summary>
    public abstract class Fx3FpgaRegisterIoBase : FpgaRegisterIoBase
    {
        private const uint WriteCommand = 0x20 << 24;
        private const uint ReadCommand = 0x30 << 24;

        protected Fx3FpgaRegisterIoBase(IFpga sdpFpga, int registerWidth, uint mapOffset) : base(16, registerWidth)
        {
            sdpFpga.AssertNotNull(nameof(sdpFpga));
            this.SdpFpga = sdpFpga;
            this.MapOffset = mapOffset;
        }

        protected IFpga SdpFpga { get; }

        protected uint MapOffset { get; }

        private uint DataMask => (uint)((1L << this.RegisterWidth) - 1);

        protected override void DoWriteRegisters(int[] addresses, uint[] data)
        {
            var words = new List<uint>(addresses.Length * 3);
            for (var i = 0; i < addresses.Length; i++)
            {
                words.AddRange(new[] { WriteCommand, this.MapOffset | (uint)addresses[i], data[i] & this.DataMask });
            }

            this.SdpFpga.Control(words.ToArray(), 0, out uint[] _);
        }

        protected override uint[] DoReadRegisters(int[] addresses)
        {
            var words = addresses.SelectMany(a => new[] { ReadCommand, this.MapOffset | (uint)a }).ToArray(addresses.Length * 2);
            this.SdpFpga.Control(words, addresses.Length, out uint[] readData);
            return readData.Select(d => d & this.DataMask).ToArray(addresses.Length);
        }
    }
}
