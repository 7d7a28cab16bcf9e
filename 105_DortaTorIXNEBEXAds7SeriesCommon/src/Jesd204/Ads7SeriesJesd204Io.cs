namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    /// <summary>
    /// A plain holder for the register, paged-register and memory interfaces; nothing here checks
    /// that they are set.
    /// </summary>
    public class Ads7SeriesJesd204Io
    {
        /// <summary>
        /// Provides access to memory mapped registers.
        /// </summary>
        public IAds7FpgaRegIo BaseRegs { get; set; }
        /// <summary>
        /// Provides access to memory mapped registers.
        /// </summary>
        public IAds7FpgaRegIo Ddr1Regs { get; set; }
        /// <summary>
        /// Provides access to memory mapped registers.
        /// </summary>
        public IAds7FpgaRegIo Ddr2Regs { get; set; }
        /// <summary>
        /// Provides access to memory mapped registers.
        /// </summary>
        public IAds7FpgaRegIo Jesd2041Regs { get; set; }
        /// <summary>
        /// Provides access to memory mapped registers.
        /// </summary>
        public IAds7FpgaRegIo Jesd2042Regs { get; set; }
        /// <summary>
        /// Provides access to paged registers.
        /// </summary>
        public Ads7FpgaPagedRegIo Jesd2041PagedRegs { get; set; }
        /// <summary>
        /// Provides access to paged registers.
        /// </summary>
        public Ads7FpgaPagedRegIo Jesd2042PagedRegs { get; set; }
        /// <summary>
        /// Provides memory mapped access to DDR1 memory.
        /// </summary>
        public IAds7FpgaMemIo Memory1Io { get; set; }
        /// <summary>
        /// Provides memory mapped access to DDR2 memory.
        /// </summary>
        public IAds7FpgaMemIo Memory2Io { get; set; }
    }
}
