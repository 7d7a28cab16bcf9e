using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Hardware.UnifiedSpiMaster;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Tests
{
    /// <summary>
    /// The FPGA's register file, as the board would hold it: every write is recorded and stored,
    /// reads return what is stored (0 when never written). The run register clears itself, as
    /// the FPGA clears it when a transfer ends, unless <see cref="RunAddress"/> is -1.
    /// </summary>
    internal sealed class RegisterFile : FpgaRegisterIoBase
    {
        public RegisterFile() : base(16, 8) { }

        public int RunAddress { get; set; } = -1;

        public Dictionary<int, uint> Registers { get; } = new Dictionary<int, uint>();

        public List<Tuple<int, uint>> Writes { get; } = new List<Tuple<int, uint>>();

        protected override void DoWriteRegisters(int[] addresses, uint[] data)
        {
            for (var i = 0; i < addresses.Length; i++)
            {
                this.Writes.Add(Tuple.Create(addresses[i], data[i]));
                this.Registers[addresses[i]] = addresses[i] == this.RunAddress ? 0u : data[i];
            }
        }

        protected override uint[] DoReadRegisters(int[] addresses)
        {
            return addresses.Select(a => this.Registers.TryGetValue(a, out var v) ? v : 0u).ToArray();
        }
    }
}
