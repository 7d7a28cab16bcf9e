/*
 * Names the SDP-H1 FPGA register addresses that Lvds uses. Each block has a base, DDR_1 or FMC_1,
 * which callers OR with an offset below 256. Multi-byte values are spread over four consecutive
 * byte registers, with the most significant byte at the lowest address.
 */
using System;

namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
  // FPGA register map for the SDP-H1
  internal class FPGARegisterMap
  {
    /// <summary>
    /// The bases are 0x100 and 0x300. Every offset here is below 256, so OR-ing acts as adding,
    /// e.g. FMC_1 | FCNTR3 = 768 + 20 = 788.
    /// </summary>
    internal const uint DDR_1 = 256U;
    internal const uint FMC_1 = 768U;

    internal class DDR
    {
      internal static class CSR_1
      {
        internal static uint Address { get { return 1U; } }

        /// <summary>
        /// Single-bit masks 8, 4, 2 and 1 that can be OR-ed into one CSR_1 value. Lvds writes 1,
        /// the AINC_PB0 bit, before streaming data.
        /// </summary>
        internal const Int32 AINC_PB3 = 8;
        internal const Int32 AINC_PB2 = 4;
        internal const Int32 AINC_PB1 = 2;
        internal const Int32 AINC_PB0 = 1;
      }

      /// <summary>
      /// PBUF_0_3 to PBUF_0_0 (128 to 131) hold one 32-bit value. Lvds writes and reads it as the
      /// play start address, and also compares it with the expected downloaded length.
      /// </summary>
      internal static class PBUF_0_3
      {
        internal static uint Address { get { return 128U; } }
      }

      internal static class PBUF_0_2
      {
        internal static uint Address { get { return 129U; } }
      }

      internal static class PBUF_0_1
      {
        internal static uint Address { get { return 130U; } }
      }
      internal static class PBUF_0_0
      {
        internal static uint Address { get { return 131U; } }
      }
    }

    // Generic FMC over LVDS - provides low bandwidth access to external ADC / DAC
    // (e.g. evaluation board such as AD9122 EVAL or AD9144 EVAL)
    internal class FMC_LVDS
    {
      internal static class MODULE_ID
      {
        internal static uint Address { get { return 0U; } }
      }

      /// <summary>
      /// FCNTR3 to FCNTR0 (20 to 23) form the 32-bit clock count that Lvds reads for
      /// DataClockFrequency.
      /// </summary>
      internal static class FCNTR3
      {
        internal static uint Address { get { return 20U; } }
      }

      internal static class FCNTR2
      {
        internal static uint Address { get { return 21U; } }
      }

      internal static class FCNTR1
      {
        internal static uint Address { get { return 22U; } }
      }

      internal static class FCNTR0
      {
        internal static uint Address { get { return 23U; } }
      }

      /// <summary>
      /// RDMA_BC3 to RDMA_BC0 (72 to 75) receive the shifted play length from Lvds.SetPlayLength,
      /// most significant part first.
      /// </summary>
      internal static class RDMA_BC3
      {
        internal static uint Address { get { return 72U; } }
      }

      internal static class RDMA_BC2
      {
        internal static uint Address { get { return 73U; } }
      }

      internal static class RDMA_BC1
      {
        internal static uint Address { get { return 74U; } }
      }

      internal static class RDMA_BC0
      {
        internal static uint Address { get { return 75U; } }
      }

      internal static class CSR_3
      {
        internal static uint Address { get { return 192U; } }

        /// <summary>
        /// Bit 0 of CSR_3. Lvds sets or clears only this bit to start or stop playback, and keeps
        /// the other bits.
        /// </summary>
        internal const Int32 ENB_TX = 0x01;
      }
    }
  }
}
