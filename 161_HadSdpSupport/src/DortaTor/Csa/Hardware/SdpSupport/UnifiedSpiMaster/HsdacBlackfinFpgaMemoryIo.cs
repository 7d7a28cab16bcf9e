/*
 * Drives one FPGA memory segment through a register driver. Configure writes the start address
 * and, for DDR segments, the auto-increment mode; after that the base class moves data using the
 * segment's parallel command. The constructor maps the segment to that command once and keeps the
 * register driver for all later configuration writes. When the register driver also implements
 * IRegisterSequencer, the DDR mode and address writes are grouped into one sequence.
 */
using System;
using System.Linq;
using System.Numerics;

using DortaTor.Csa.Hardware.UnifiedSpiMaster;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.HsdacSpiMaster;
using DortaTor.Csa.Numerics;

using sdpApi1.Peripherals;


namespace DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster
{
    public class HsdacBlackfinFpgaMemoryIo: SdpFpgaMemoryIoBase
    {
        #region sub-types
        public enum MemorySegment
        {
            DDR1,
            DDR2,
            BRAM,
        }

        public enum MemoryPriority
        {
            HOST,
            FMC,
        }
        #endregion sub-types

        public HsdacBlackfinFpgaMemoryIo(IFpga sdpFpga, IFpgaRegisterIo registerIo, MemorySegment segment) : base(sdpFpga, GetParallelCommand(segment))
        {
            sdpFpga.AssertNotNull(nameof(sdpFpga));
            registerIo.AssertNotNull(nameof(registerIo));

            this.RegisterIo = registerIo;
            // Null when the driver is not a sequencer; the using block in Configure then disposes
            // nothing and the writes go out one by one.
            this.Sequencer = registerIo as IRegisterSequencer;
            this.Segment = segment;
        }


        protected IFpgaRegisterIo RegisterIo { get; }

        protected IRegisterSequencer Sequencer { get; }

        protected MemorySegment Segment { get; }

        protected MemoryPriority Priority { get; }


        public override void Configure(long address, bool autoIncrement)
        {
            // Checked against the uint range because the address is cast to uint and split into
            // four bytes below.
            address.AssertInRange(0, uint.MaxValue, nameof(address));

            if (this.Segment == MemorySegment.BRAM)
            {
                // BRAM gets only the address write; no mode register is written for it.
                if (!autoIncrement)
                    throw new ArgumentException("BRAM only supports auto incremented address!");

                // Example: address 0x12345678 gives bytes 78 56 34 12 on a little-endian host,
                // which Reverse turns into 12 34 56 78, so the most significant byte comes first
                // and each byte is written as its own uint value.
                this.RegisterIo.WriteRegisters(HsdacFpgaRegisterMap.BramAddress.Address, BitConverter.GetBytes((uint)address).Select(b => (uint)b).Reverse().ToArray(4));
                return;
            }


            // Inside the sequence the mode register is written before the address.
            using (this.Sequencer?.BeginSequence())
            {
                // set the mode register
                this.SetMemoryMode(autoIncrement);

                // set memory address
                this.RegisterIo.WriteRegisters(HsdacFpgaRegisterMap.DDR.PBUF_0_3.Address, BitConverter.GetBytes((uint) address).Select(b => (uint) b).Reverse().ToArray(4));
            }
        }

        #region private methods
        private static int GetParallelCommand(MemorySegment segment)
        {
            switch (segment)
            {
                case MemorySegment.DDR1: return 0;
                case MemorySegment.DDR2: return 4;
                case MemorySegment.BRAM: return 8;
            }

            // Reached only for values outside the three enum members, such as an integer cast to
            // MemorySegment.
            throw new NotSupportedException($"The selected memory segment {segment} is not recognised!");
        }

        private void SetMemoryMode(bool autoIncrement)
        {
            // With FMC priority the priority bit is set; otherwise the mode starts at zero.
            var priorityBits = (this.Priority == MemoryPriority.FMC)
                ? HsdacFpgaRegisterMap.DDR.CSR_1.FMC_MEM_PRIORITY
                : 0;

            // Auto-increment sets all four AINC_PB flags on top of the priority bits; without it
            // only the priority bits are written, which leaves those flags cleared.
            var mode = ((autoIncrement)
                ? (priorityBits 
                   | HsdacFpgaRegisterMap.DDR.CSR_1.AINC_PB0
                   | HsdacFpgaRegisterMap.DDR.CSR_1.AINC_PB1
                   | HsdacFpgaRegisterMap.DDR.CSR_1.AINC_PB2
                   | HsdacFpgaRegisterMap.DDR.CSR_1.AINC_PB3)
                : priorityBits);

            this.RegisterIo.WriteRegisters(HsdacFpgaRegisterMap.DDR.CSR_1.Address, (uint)mode);
        }
        #endregion private methods
    }
}
