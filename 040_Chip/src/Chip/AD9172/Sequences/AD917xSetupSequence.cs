/*
 * Brings a DAC chip object from reset to a running state by writing a fixed, revision-specific
 * register sequence through the chip's WriteAddress and ReadAddress calls. DoInvoke reads the
 * silicon revision from the low nibble of register 0x0006 and picks a path. Revision 0 gets its
 * own procedure. Revisions 2 and 3, and revisions 4 and up, share one ordered chain of helpers:
 * required writes, PLL or bypass, DLL, calibration, JESD datapath, gains, NCOs, JESD interface and
 * transport, optional DC test data, cleanup and readback. All helpers share the field c, whose
 * configuration values drive the writes; many registers are paged by a one-hot mask in 0x008, so
 * each paged write must follow its page select.
 */
using System;
using System.Linq;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using Chip.AD9172;

namespace Chip.AD9172.Sequences
{
    /// <summary>
    /// Device sequence that runs the whole setup in DoInvoke; the helpers must run in the order the
    /// configure methods call them, because later steps expect clocks, DLL and calibration to
    /// already be set.
    /// </summary>
    [ContextName("AD917xSetup")]
    public class AD917xSetupSequence : DeviceSequenceTransaction
    {
        public InitializationWizardController controller;
        
        /// <summary>
        /// Chip the sequence writes to; it is set by the Context setter and set again at the start
        /// of DoInvoke, and every helper dereferences it without a null check.
        /// </summary>
        private AD9172Chip c;
        private static readonly string[] SupportedChips = new[] { "AD9172", "AD9171", "AD9173", "AD9174" };
       
        /// <summary>
        /// Product of the channel and datapath interpolation factors, stored by DoInvoke; e.g.
        /// channel 2 and datapath 4 give 8.
        /// </summary>
        private int totalinterp;
        /// <summary>
        /// Lock bit from register 0x7b5, already shifted to bit 0, so it holds only 0 or 1 after
        /// EnablePLLSequence runs.
        /// </summary>
        private int pll_lock;

        public AD917xSetupSequence() : base()
        {
        }

        public override IObjectNode Context
        {
            get
            {
                return base.Context;
            }
            set
            {
                base.Context = value;
                // Keeps c in step with the base context: any value that is not an AD9172Chip,
                // including null, clears c rather than leaving an older chip in place.
                if (value != null && Context is AD9172Chip)
                {
                    c = Context as AD9172Chip;
                }
                else
                {
                    c = null;
                }
            }
        }

       
        /// <summary>
        /// Requires Context to be an AD9172Chip, because c is used on the next lines with no check;
        /// an unsupported revision throws before any configuration write is made, though
        /// readVersion has already written two registers.
        /// </summary>
        protected override void DoInvoke()
        {
            c = Context as AD9172Chip;
            totalinterp = c.setupchannelinterp*c.setupdatapathinterp;
            int siliconrev;

            // readVersion writes 0x01DE and the SPI config register before reading, so this step
            // also puts the interface into the streaming mode the later writes use.
            siliconrev = readVersion();

            // Both PreNcoStat entries on the chip are set to 1 before any revision path runs, so
            // every path starts with the same values there.
            c.PreNcoStat[0] = 1;
            c.PreNcoStat[1] = 1;

            // Revision is a 4-bit value from 0 to 15: 0 selects the R0 procedure, 2 and 3 select
            // R2, 1 throws, and 4 through 15 fall to the default branch and use R3.
            switch (siliconrev)
            { 
                case 0:
                    configureAD9172R0();
                    break;
                case 2:
                case 3:
                    configureAD9172R2();
                    break;
                default:
                    if (siliconrev < 4)
                        throw new InvalidOperationException("Silicon revision not supported.");
                    configureAD9172R3();
                    break;
            }
        }

     

        /// <summary>
        /// Setup chain for revision 4 and up; it differs from the R2 chain only in the DLL step,
        /// the transport step, the cleanup step and in how the final readback is done.
        /// </summary>
        private void configureAD9172R3()
        {
            // Initial write
            ad917x_req_writes();

            // With the PLL on, ad917x_set_dac_pll writes 0x0095 as 0; without it, 0x0095 is set to
            // 1 and the DAC clock is taken directly, with no PLL register writes.
            if (c.enablePll)
                ad917x_set_dac_pll();
            else
            {
                c.WriteAddress(0x0095, 1);
            }
            ad917x_set_dll_R3();
            ad917x_set_cal();
            ad917x_jesd_config_datapath();
            ad917x_set_chgain();
            ad917x_set_ch_nco();
            ad917x_set_main_nco();
            ad917x_set_jesd_interface();
            ad917x_set_jesd_transport_R3();
            if (c.dcTestModeOption != 0)
                ad917x_set_dcTestData();
            ad917x_cleanup_R3();
            // Readback runs only when disableReadAll is false; the R2 chain has no such switch and
            // always runs @ReadSettings.
            if (!c.disableReadAll)
            {
                // Runs the chip's own sequence named @ReadSettings, looked up by name among
                // c.Sequences.
                TransactionManager.ExecuteTransaction(c.Sequences.FirstOrDefault((DeviceSequenceTransaction seq) => seq.Name == "@ReadSettings"));
                // Pages 64 and 128 are the one-hot masks 1<<6 and 1<<7 that setNCO uses for the
                // two main NCOs, so registers 276 to 281 (0x114 to 0x119) are read back once per
                // main page.
                ushort[] mainPages = new ushort[2] { 64, 128 };
                foreach (ushort page in mainPages)
                {
                    c.WriteSWAddress(8, page);
                    c.ReadAddress(276);
                    c.ReadAddress(277);
                    c.ReadAddress(278);
                    c.ReadAddress(279);
                    c.ReadAddress(280);
                    c.ReadAddress(281);
                }
                // Masks 1 through 32 are the six channel pages 1<<0 to 1<<5 used by setNCO and
                // setDigGain; registers 306 to 311 (0x132 to 0x137) hold the channel tuning word
                // bytes.
                ushort[] channelPages = new ushort[6] { 1, 2, 4, 8, 16, 32 };
                foreach (ushort page in channelPages)
                {
                    c.WriteSWAddress(8, page);
                    c.ReadAddress(306);
                    c.ReadAddress(307);
                    c.ReadAddress(308);
                    c.ReadAddress(309);
                    c.ReadAddress(310);
                    c.ReadAddress(311);
                }
                // Mask 65 sets bits 0 and 6 together, and both the main and the channel register
                // ranges are read with that page selected.
                c.WriteSWAddress(8, 65);
                c.ReadAddress(276);
                c.ReadAddress(277);
                c.ReadAddress(278);
                c.ReadAddress(279);
                c.ReadAddress(280);
                c.ReadAddress(281);
                c.ReadAddress(306);
                c.ReadAddress(307);
                c.ReadAddress(308);
                c.ReadAddress(309);
                c.ReadAddress(310);
                c.ReadAddress(311);
            }
        }

        /// <summary>
        /// Writes 0x03 to 0x01DE and 0x3c to 0x0000 on each call, then keeps only the low four bits
        /// of 0x0006; a raw read of 0x23 returns 3. setNCO calls this once per frequency, so these
        /// two writes repeat during NCO setup.
        /// </summary>
        private int readVersion()
        {
            int siliconrev;

            c.WriteAddress(0x01DE, 0x03);
            c.WriteAddress(0x0000, 0x3c);
            siliconrev = c.ReadAddress(0x0006);
            siliconrev = siliconrev & 0x0f;
            return siliconrev;
        }

        /* AD917X_Configure_AD9172_R2 Default Setup Process in Silicon Rev 2,3 */
        private void configureAD9172R2()
        {
            // Initial write
            ad917x_req_writes();

            if (c.enablePll)
                ad917x_set_dac_pll();
            else
            {
                c.WriteAddress(0x0095, 1);
            }
            // Revision 2 and 3 DLL setup, which always writes 0x68 then 0x69 to 0x00C1, whatever
            // the DAC clock.
            ad917x_set_dll();
            ad917x_set_cal();
            ad917x_jesd_config_datapath();
            ad917x_set_chgain();
            ad917x_set_ch_nco();
            ad917x_set_main_nco();
            ad917x_set_jesd_interface();
            ad917x_set_jesd_transport();
            if (c.dcTestModeOption != 0)
                ad917x_set_dcTestData();
            ad917x_cleanup();
            // Readback for R2 has no disableReadAll check and no paged register reads after
            // @ReadSettings.
            TransactionManager.ExecuteTransaction(c.Sequences.FirstOrDefault((DeviceSequenceTransaction seq) => seq.Name == "@ReadSettings"));
        }

        /* ad917X_Req_Writes - Refer to "The Required Writes for AD991x" */
        private void ad917x_req_writes()
        {
            // 129 is 0x81 and 60 is 0x3C, the same reset and stream values Startup writes for
            // revision 0.
            c.WriteAddress(0, 129); //SPI Reset, Soft Reset
            c.WriteAddress(0, 60); //SPI Stream: Address Ascension, Streaming on

            c.WriteAddress(0x91, 0x00); //INTERNAL CLOCK: dig_clk_ADIBACK_clk_en / dig_clk_ADIBACK_clk_mux_sel
            c.WriteAddress(0x83, 130); //CHANCONFIG: MAINDATAPATH_en / CHIP_4WIRE
            c.WriteAddress(0x85, 18); //CHANCONFIG: MAINDATAPATH_en / CHIP_4WIRE

            c.WriteAddress(0x0206, 0x01); //CONFIG5: use global interpolation

            // Writes four indirect register values using the 0x0210 select, 0x0216 data, 0x0212
            // strobe pattern.
            writeNVMregs(); //These regwrites set NVM readback (debug feature)
                            //DIE_TEMP_UPDATE

            c.WriteAddress(0x0705, 0x01); //Manually update the die temp
            // Waits 1 ms after the die temperature update write before the clock registers are
            // changed.
            System.Threading.Thread.Sleep(1);

            c.WriteAddress(0x0090, 0x00); //INTERNAL CLOCK: DACCLKs use local div
            c.WriteAddress(0x0099, 0x06); //INTERNAL CLOCK: RALDAREN_CLK_Source_Sel and  RALDAREN_CLK_Source_Sel
            c.WriteAddress(0x009D, 0x13); //CONFIG2: Allows raldaren_clk outside of 4.5-9GHz RF DAC CLK
            c.WriteAddress(0x009E, 0xB2); //CONFIG3 set to nominal value: alternate_system_ref_detector, and sysrefdetect_moveback_margin_wrap
            c.WriteAddress(0x00A0, 0xC0); //CONFIG5 set to nominal: Global Interpolation
        }

        /* Sets the tuned values for AD9172/4 rev 1 */
        private void writeNVMregs()
        {
            // Each group of four writes uses the same pattern: index into 0x0210, value into
            // 0x0216, then 0x0212 set to 0xFF and back to 0x00; the order within a group must stay
            // as written.
            c.WriteAddress(0x210, 0x1C); //psve_inv == 1'b1
            c.WriteAddress(0x216, 0x21); //tnbias_inv == 1'b1 and tbbias_inv == 1'b0
            c.WriteAddress(0x212, 0xFF);
            c.WriteAddress(0x212, 0x00);

            c.WriteAddress(0x210, 0x1D); //psvcas_inv == 1'b1
            c.WriteAddress(0x216, 0x21); 
            c.WriteAddress(0x212, 0xFF);
            c.WriteAddress(0x212, 0x00);

            c.WriteAddress(0x210, 0x1E); //psvrun_inv == 1'b1
            c.WriteAddress(0x216, 0x21); 
            c.WriteAddress(0x212, 0xFF);
            c.WriteAddress(0x212, 0x00);

            c.WriteAddress(0x210, 0x19); //puv2i_tst == 1'b1
            c.WriteAddress(0x216, 0x04);
            c.WriteAddress(0x212, 0xFF);
            c.WriteAddress(0x212, 0x00);
        }


        /// <summary>
        /// Shorter form of ad917x_req_writes that leaves out the channel configuration writes, the
        /// NVM writes and the clock CONFIG writes from 0x0099 to 0x00A0.
        /// </summary>
        private void ad917x_req_writes_ds()
        {
            c.WriteAddress(0, 129); //SPI Reset, Soft Reset
            c.WriteAddress(0, 60); //SPI Stream: Address Ascension, Streaming on

            c.WriteAddress(0x91, 0x00); //INTERNAL CLOCK: dig_clk_ADIBACK_clk_en / dig_clk_ADIBACK_clk_mux_sel

            c.WriteAddress(0x206, 0x01); //CONFIG5: use global interpolation
            c.WriteAddress(0x0705, 0x01);
            System.Threading.Thread.Sleep(1);
            c.WriteAddress(0x0090, 0x00); //INTERNAL CLOCK: DACCLKs use local div
        }

        /* ------------------------------------------------------------------------------
         ' Set DAC PLL configuration (using refVCO 2.5GHz-3.08GHz range)
         '    Inputs:  setuprealrefclk   ' DAC PLL input reference clock
         '             divisor_M
         '             divisor_N
         '             ADC Output div
         '             setupdacclk
         '    Output:  PLL settings     
         ' ------------------------------------------------------------------------------*/
        private void ad917x_set_dac_pll()
        {
            // Clearing 0x0095 here is the counterpart to the bypass write of 1 made when enablePll
            // is false.
            c.WriteAddress(0x0095, 0);
            c.WriteAddress(0x0794, 0x08); //RALDAREN PLL datapath
            c.WriteAddress(0x0795, 0x18); //PLL Self-Cal enable
            c.WriteAddress(0x0790, 0x00); //PLL cp ramp
            c.WriteAddress(0x0791, 0x00); //Normal PLL Cycle Duration - REVA field
            c.WriteAddress(0x0796, 0xE5); //PLL Frequency Cal - Default Settings

            c.WriteAddress(0x07A0, 0xBC); //Ref Control - Enable PFD 
            c.WriteAddress(0x0794, 0x08); //RALDAREN PLL datapath

            // Two writes to the same register; only the second value, 0x20, stays in 0x0797.
            c.WriteAddress(0x0797, 0x10); //PLL Div-by-2 Bypass without e_ref
            c.WriteAddress(0x0797, 0x20); //PLL Div-by-2 Bypass with e_ref
            c.WriteAddress(0x0798, 0x10); //PLL Reference Recomendation for non-gigahertz input
            c.WriteAddress(0x07A0, 0xBC); //Ref Control - Enable PFD 
            c.WriteAddress(0x07A2, 0x7F);
            System.Threading.Thread.Sleep(100);
            // The range check comes after the PLL enable writes and the 100 ms wait, so a
            // reference clock outside 25 MHz to 3.08 GHz throws with those registers already
            // written.
            if (c.setuprealrefclk < 25000000m || c.setuprealrefclk > 3080000000m)
            {
                throw new Exception("DAC PLL Reference Clock is outside the supported range (30MHz <= Reference Clock <= 2GHz).");
            }
            else
            {
                // An ADC output divider of 4 writes only divisor_n to 0x0799 and sets 0x008F to 1;
                // any other value clears 0x008F and packs the divider above bit 6.
                if (c.setupadcoutdiv == 4)
                {
                    c.WriteAddress(0x0799, (ushort)(c.divisor_n));
                    c.WriteAddress(0x008F, 0x01);
                }
                else
                {
                    c.WriteAddress(0x008F, 0x00);
                    // Divider in bits 7:6, N in the low bits; e.g. setupadcoutdiv 1 and divisor_n
                    // 6 give (1<<6)+6 = 70 (0x46).
                    c.WriteAddress(0x0799, (ushort)((c.setupadcoutdiv << 6) + c.divisor_n)); //N-divider
                }

                // M is stored as 24 plus M minus one, so divisor_m 1 writes 24 and divisor_m 2
                // writes 25.
                c.WriteAddress(0x0793, (ushort)(24 + (c.divisor_m - 1)));
                // Ratio of reference times N times 8 over M to the DAC clock; e.g. 500 MHz, N 6, M
                // 1 and a 12 GHz DAC clock give 24 GHz / 12 GHz = 2, so 0x0094 gets 1, while an 11
                // GHz DAC clock gives about 2.18 and throws.
                double feedbackDivider = ((double)(c.setuprealrefclk * c.divisor_n * 8 / c.divisor_m) / (double)c.setupdacclk);
                if (feedbackDivider != (int)feedbackDivider)
                {
                    throw new Exception("The DAC PLL reference clock frequency is not an integer multiple " +
                                         "of the DAC clock frequency. Select a different reference clock value.");
                }
                else
                    c.WriteAddress(0x0094, (ushort)((int)feedbackDivider-1));
                // Update strobe is a write of 0x02 followed by 0x00, after all divider registers
                // are written, and then a 200 ms wait.
                c.WriteAddress(0x0792, 0x02); //PLL Update System
                c.WriteAddress(0x0792, 0x00);


                System.Threading.Thread.Sleep(200);
            }
        }


        /*------------------------------------------------------------------------------
        'AD917X_Set_dll_R3 - Provide the initialization settings for optimized DLL Power for 
        'all Rev0-2 products
        'Inputs:   JESD REGS              192,197-199,204-211,219
        '          Settings               ClkRate(DAC)
         ------------------------------------------------------------------------------*/
        private void ad917x_set_dll_R3()
        {
            // Same DLL writes as ad917x_set_dll, without the two 0x0092/0x0093 writes that open
            // it.
            c.WriteAddress(0x00C0, 0x00);
            c.WriteAddress(0x00C5, 0x0A);
            c.WriteAddress(0x00C6, 0x0A);
            c.WriteAddress(0x00CC, 0x00);  //RALDAREN_DLL  Register Changes
            c.WriteAddress(0x00CD, 0x00);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00CE, 0x10);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00D1, 0x10);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00D0, 0x1F);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00D3, 0x1F);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00CF, 0x07);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00D2, 0x07);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00DB, 0x00);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00DB, 0x01);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00DB, 0x00);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00C2, 0xF9);  //RALDAREN_DLL Register Changes
            // DAC clocks below 4.5 GHz pulse 0x00C1 from 0x48 to 0x49; 4.5 GHz and above use 0x68
            // to 0x69.
            if (c.setupdacclk < 4.5e9)
            {
                c.WriteAddress(0x00C1, 0x48);  //RALDAREN_DLL Register Changes
                c.WriteAddress(0x00C1, 0x49);  //RALDAREN_DLL Register Changes
            }
            else
            {
                c.WriteAddress(0x00C1, 0x68);  //RALDAREN_DLL Register Changes
                c.WriteAddress(0x00C1, 0x69);  //RALDAREN_DLL Register Changes
            }
            c.WriteAddress(0x00C7, 0x00);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00C7, 0x01);  //RALDAREN_DLL Register Changes

            //Instead of doing the read and read pass the loop, just do a counter
            for (int i = 0; ((c.ReadAddress(0x00C3) & 0x01) == 0 && i < 10); i++)
            {
                // Condition reads bit 0 of 0x00C3 before checking the counter, so there are up to
                // 11 reads and 10 waits of 50 ms; the method returns normally whether or not the
                // bit ever sets.
                System.Threading.Thread.Sleep(50);
            }
        }

        /*------------------------------------------------------------------------------
        'AD917X_Set_dll - Provide the initialization settings for optimized DLL Power for 
        'Silicon Rev 1 Products
        'Inputs:   JESD REGS              192,197-199,204-211,219
        '          Settings               ClkRate(DAC)
         ------------------------------------------------------------------------------*/
        private void ad917x_set_dll()
        {
            // Revisions 2 and 3 write 0xFF to 0x0092 and 0x0093 before the DLL writes; the DLL
            // writes that follow are the R3 ones with 0x00C1 fixed at 0x68 then 0x69.
            c.WriteAddress(0x0092, 0xFF);  //References the PLL_nvm_ctrl_flt_bits[15:0] from NVM
            c.WriteAddress(0x0093, 0xFF);  //References the PLL_nvm_ctrl_flt_bits[31:16] from NVM
            c.WriteAddress(0x00C0, 0x00);
            c.WriteAddress(0x00C5, 0x0A);
            c.WriteAddress(0x00C6, 0x0A);
            c.WriteAddress(0x00CC, 0x00);  //RALDAREN_DLL  Register Changes
            c.WriteAddress(0x00CD, 0x00);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00CE, 0x10);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00D1, 0x10);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00D0, 0x1F);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00D3, 0x1F);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00CF, 0x07);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00D2, 0x07);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00DB, 0x00);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00DB, 0x01);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00DB, 0x00);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00C2, 0xF9);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00C1, 0x68);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00C1, 0x69);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00C7, 0x00);  //RALDAREN_DLL Register Changes
            c.WriteAddress(0x00C7, 0x01);  //RALDAREN_DLL Register Changes

            //Instead of doing the read and read pass the loop, just do a counter
            for (int i = 0; ((c.ReadAddress(0x00C3) & 0x01) == 0 && i < 10); i++)
            {
                // Same bounded poll of bit 0 of 0x00C3 as the R3 DLL step: at most about 500 ms,
                // and no error when the bit stays clear.
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Fixed calibration write list; order matters because 0x0051 is pulsed between value
        /// writes.
        /// </summary>
        private void ad917x_set_cal()
        {
            c.WriteAddress(0x0086, 0x10);
            c.WriteAddress(0x0050, 0x2a);  
            c.WriteAddress(0x0086, 0x10);  
            c.WriteAddress(0x0062, 0x83);  
            c.WriteAddress(0x0061, 0x6b);  
            c.WriteAddress(0x005F, 0x22);  
            c.WriteAddress(0x0069, 0x69);  
            c.WriteAddress(0x0045, 0x30);  
            c.WriteAddress(0x0051, 0xb2);  
            c.WriteAddress(0x0051, 0xb3);  
            c.WriteAddress(0x0062, 0x8b);  
            c.WriteAddress(0x0061, 0x67);  
            // From here each step writes an index to 0x0053 (0x17 up to 0x1e), the value 0x5c to
            // 0x0054, then pulses 0x0051 with 0x8a and 0x82.
            c.WriteAddress(0x0053, 0x17);  
            c.WriteAddress(0x0054, 0x5c);  
            c.WriteAddress(0x0051, 0x8a);  
            c.WriteAddress(0x0051, 0x82);  
            c.WriteAddress(0x0053, 0x18);  
            c.WriteAddress(0x0054, 0x5c);  
            c.WriteAddress(0x0051, 0x8a);  
            c.WriteAddress(0x0051, 0x82);  
            c.WriteAddress(0x0053, 0x19);  
            c.WriteAddress(0x0054, 0x5c);  
            c.WriteAddress(0x0051, 0x8a);  
            c.WriteAddress(0x0051, 0x82);  
            c.WriteAddress(0x0053, 0x1a);  
            c.WriteAddress(0x0054, 0x5c);  
            c.WriteAddress(0x0051, 0x8a);  
            c.WriteAddress(0x0051, 0x82);  
            c.WriteAddress(0x0053, 0x1b);  
            c.WriteAddress(0x0054, 0x5c);  
            c.WriteAddress(0x0051, 0x8a);  
            c.WriteAddress(0x0051, 0x82);  
            c.WriteAddress(0x0053, 0x1c);  
            c.WriteAddress(0x0051, 0x8a);  
            c.WriteAddress(0x0054, 0x5c);  
            c.WriteAddress(0x0051, 0x82);  
            c.WriteAddress(0x0053, 0x1d);  
            c.WriteAddress(0x0054, 0x5c);  
            c.WriteAddress(0x0051, 0x8a);  
            c.WriteAddress(0x0051, 0x82);  
            c.WriteAddress(0x0053, 0x1e);  
            c.WriteAddress(0x0054, 0x5c);  
            c.WriteAddress(0x0051, 0x8a);  
            c.WriteAddress(0x0051, 0x82);  
            c.WriteAddress(0x0061, 0x6b);  
            c.WriteAddress(0x0083, 0x01);  
            c.WriteAddress(0x0086, 0x10);  
            // Waits 50 ms after the last 0x0086 write before writing 0x0081 and 0x0151.
            System.Threading.Thread.Sleep(50);
            c.WriteAddress(0x0081, 0x03);  
            c.WriteAddress(0x0151, 0x10);  
        }

        /// <summary>
        /// Short calibration form: 0x0050 and 0x0061, a single 0x0051 pulse, a 1 ms wait, then
        /// 0x0081.
        /// </summary>
        private void ad917x_set_cal_ds()
        {
            c.WriteAddress(0x0050, 0x2A);
            c.WriteAddress(0x0061, 0x68);
            c.WriteAddress(0x0051, 0x82);
            c.WriteAddress(0x0051, 0x83);
            System.Threading.Thread.Sleep(1);
            c.WriteAddress(0x0081, 0x03);
        }

        private void ad917x_jesd_config_datapath()
        {
            c.WriteAddress(0x0100, 0x00);
            // Link mode in bit 5 plus JESD mode in the low bits; e.g. link mode 1 and JESD mode 10
            // give 32 + 10 = 42.
            c.WriteAddress(0x0110, (uint)((c.setuplinkmode << 5) + c.setupjesdmode));
            // Datapath factor in the high nibble, channel factor in the low nibble; datapath 4 and
            // channel 2 give 0x42.
            c.WriteAddress(0x0111, (uint)((c.setupdatapathinterp << 4) + c.setupchannelinterp));
            // Subclass 0 writes 1 to 0x0084 and any other subclass writes 0.
            if (c.setupsubclass == 0)
                c.WriteAddress(0x0084, 0x01);        //CHIP_4WIRE
            else
                c.WriteAddress(0x0084, 0x00);
            c.WriteAddress(0x0312, 0x04);       //Set maxlink to 4

            // Link mode 0 configures link 0 only; any other link mode configures links 0 and 1.
            int[] links = new int[1] { 0 };
            if (c.setuplinkmode == 0)
                links = new int[1] { 0 };
            else
                links = new int[2] { 0, 1 };

            // i stays 1 in every pass, so bit 7 of 0x0453 is always set.
            int i = 1;
            foreach (int value in links)
            {
                // Selects the link through 0x0300 before the per-link writes; link 1 in link mode
                // 1 gives (1<<2)+(1<<3) = 12 (0x0C).
                c.WriteAddress(0x0300, (uint)((value << 2) + (c.setuplinkmode << 3))); //DACx0300[5:2] is the modified LINKX_START_SERIAL_LANE value
                c.WriteAddress(0x0475, 0x09);

                // Bit 7 set plus lanes minus one; l_name 8 gives 128 + 7 = 135.
                c.WriteAddress(0x0453, (uint)((i << 7) + (c.l_name - 1)));

                /* Setting the BID to combination of setsubclass and np */
                c.WriteAddress(0x0458, (uint)((c.setupsubclass << 5) + (c.np_name - 1))); // NP and CONFIG16 Subclass
                // Subclass in bit 5 plus np_name minus one was written just above; subclass 1 with
                // np_name 16 gives 32 + 15 = 47. 0x0475 goes back to 0x01 after being set to 0x09
                // at the start of the pass.
                c.WriteAddress(0x0475, 0x01); //Bring lane active
            }
        }


        /// <summary>
        /// Six channel frequencies go to pages 1&lt;&lt;0 to 1&lt;&lt;5 at 0x130, and each tuning
        /// word is scaled by setupdatapathinterp.
        /// </summary>
        private void ad917x_set_ch_nco()
        {
            double[] casCh = new double[6] { c.setupchannel0, c.setupchannel1, c.setupchannel2, c.setupchannel3, c.setupchannel4, c.setupchannel5 };
            int i = 0;    //Datapath index
            int j = 0x130; //Register offset
            setNCO(casCh, i, j, c.setupdatapathinterp);
        }

        private void ad917x_set_main_nco()
        {
            double[] mainData = new double[] { c.setupfinalnco0, c.setupfinalnco1 };
            // Starting at page index 6, the two main NCOs land on masks 0x40 and 0x80.
            int i = 2 * 3; //Datapath index: Main Datapath indexes directly follow Channel Datapaths (ie 6,7)
            int j = 0x112;  //NCO MainData Start Address        
            // Interpolation 1 makes the main tuning words relative to the full DAC clock.
            setNCO(mainData, i, j, 1);
        }

        /// <summary>
        /// Option 1 writes the six channel DC levels; option 2 writes the two main DC levels; any
        /// other option writes nothing here.
        /// </summary>
        private void ad917x_set_dcTestData()
        {
            int[] datapathVals = new int[6] { c.setupchannel0dc, c.setupchannel1dc, c.setupchannel2dc, c.setupchannel3dc, c.setupchannel4dc, c.setupchannel5dc };
            decimal[] mainVals = new decimal[2] { c.mainDCTestData0, c.mainDCTestData1 };
            int i; //datapath index
            if (c.dcTestModeOption == 1)
            {
                i = 0; //datapath indexing
                setDCvalues(datapathVals, i);
            }
            else if (c.dcTestModeOption == 2)
            {
                i = 0;
                // Main values start at page index 0, so they go to masks 0x01 and 0x02.
                setDCvalues(mainVals, i);
            }
        }

        private void ad917x_set_chgain()
        {
            double[] gainVals = { c.setupchannel0gain, c.setupchannel1gain, c.setupchannel2gain, c.setupchannel3gain, c.setupchannel4gain, c.setupchannel5gain };
            int i = 0; //datapath indexing
            // Six gains, one per channel page 0x01 to 0x20.
            setDigGain(gainVals, i);
        }

        /// <summary>
        /// SERDES lane setup; values are fixed except 0x0203, which depends on link mode.
        /// </summary>
        private void ad917x_set_jesd_interface()
        {
            c.WriteAddress(0x0240, 0xAA); //SERDESX_SPROCXX: Recommended settings
            c.WriteAddress(0x0241, 0xAA);
            c.WriteAddress(0x0242, 0x55);
            c.WriteAddress(0x0243, 0x55);

            // The same 0x1F is written to each of the eight registers 0x0244 to 0x024B.
            c.WriteAddress(0x0244, 0x1F);
            c.WriteAddress(0x0245, 0x1F);
            c.WriteAddress(0x0246, 0x1F);
            c.WriteAddress(0x0247, 0x1F);
            c.WriteAddress(0x0248, 0x1F);
            c.WriteAddress(0x0249, 0x1F);
            c.WriteAddress(0x024A, 0x1F);
            c.WriteAddress(0x024B, 0x1F);

            c.WriteAddress(0x201, 0x00);    //SERCONFIG0: SERDES Lane Reconfig Settings
            // Single link writes 0x01 to SERCONFIG2 and dual link (mode 1) writes 0x00.
            ushort serConfig2Value = 0x01;
            if (c.setuplinkmode == 1)
                serConfig2Value = 0x00;
            c.WriteAddress(0x0203, serConfig2Value);  //SERCONFIG2: SERDES Lane Reconfig Settings
            c.WriteAddress(0x0253, 0x01);
            c.WriteAddress(0x0254, 0x01);
            // Indirect write using the 0x0210 select, 0x0216 data, 0x0212 strobe pattern, followed
            // by 0x0200 cleared and a 50 ms wait.
            c.WriteAddress(0x0210, 0x16);
            c.WriteAddress(0x0216, 0x05);
            c.WriteAddress(0x0212, 0xFF);
            c.WriteAddress(0x0212, 0x00);
            c.WriteAddress(0x0200, 0x00);
            System.Threading.Thread.Sleep(50);

            // Two indirect writes to index 0x86 with values 0x40 then 0x00, each strobed through
            // 0x0213 rather than 0x0212.
            c.WriteAddress(0x0210, 0x86);
            c.WriteAddress(0x0216, 0x40);
            c.WriteAddress(0x0213, 0x01);
            c.WriteAddress(0x0213, 0x00);
            c.WriteAddress(0x0210, 0x86);
            c.WriteAddress(0x0216, 0x00);
            c.WriteAddress(0x0213, 0x01);
            c.WriteAddress(0x0213, 0x00);

            // 0x0280 goes through 0x03, 0x01, 0x05 and back to 0x01, in this fixed order.
            c.WriteAddress(0x0280, 0x03);
            c.WriteAddress(0x0280, 0x01);
            c.WriteAddress(0x0280, 0x05);
            c.WriteAddress(0x0280, 0x01);
        }
        //end of function

        private void ad917x_set_jesd_transport_R3()
        {
            // Same four values as the {55,37,2,25} loop in DataLinkLayer, written to 0x0308 to
            // 0x030B.
            c.WriteAddress(0x0308, 0x37); //Recommended settings
            c.WriteAddress(0x0309, 0x25); //Recommended settings
            c.WriteAddress(0x030A, 0x02); //Recommended settings
            c.WriteAddress(0x030B, 0x19); //Scramble-0 Framer-25 Lane

            // Only subclass 1 writes 0x0C to 0x0306/0x0307 and clears 0x0304/0x0305.
            if (c.setupsubclass == 1)
            {
                c.WriteAddress(0x0306, 0x0C);
                c.WriteAddress(0x0307, 0x0C);
                c.WriteAddress(0x0304, 0x00);
                c.WriteAddress(0x0305, 0x00);

            }

            // R3 clears 0x003A back to 0x00 after the 0x02 write; the R2 transport step leaves it
            // at 0x02.
            c.WriteAddress(0x003B, 0xF1); //Power Down of Analog lanes
            c.WriteAddress(0x003A, 0x02);  //Start of calibration using the NCO reference
            c.WriteAddress(0x003A, 0x00);  //Clear NCO reference

            // Single link gives (0<<3)+1 = 0x01; dual link gives (1<<3)+3 = 0x0B.
            ushort linkEnable = 0x01;
            if (c.setuplinkmode == 1)
                linkEnable = 3;
            c.WriteAddress(0x0300, (ushort)((c.setuplinkmode << 3) + linkEnable));
        } // Ends Function

        private void ad917x_set_jesd_transport()
        {
            c.WriteAddress(0x0308, 0x37); //Recommended settings
            c.WriteAddress(0x0309, 0x25); //Recommended settings
            c.WriteAddress(0x030A, 0x02); //Recommended settings
            c.WriteAddress(0x030B, 0x19); //Scramble-0 Framer-25 Lane

            if (c.setupsubclass == 1)
            {
                c.WriteAddress(0x0306, 0x0C);
                c.WriteAddress(0x0307, 0x0C);
                c.WriteAddress(0x0304, 0x00);
                c.WriteAddress(0x0305, 0x00);
            }

            c.WriteAddress(0x003B, 0xF1); //Power Down of Analog lanes
            c.WriteAddress(0x003A, 0x02);  //Start of calibration using the NCO reference
            ushort linkEnable = 0x01;
            if (c.setuplinkmode == 1)
                linkEnable = 3;
            c.WriteAddress(0x0300, (ushort)((c.setuplinkmode << 3) + linkEnable));
        }
        // end of function

        private void ad917x_cleanup_R3()
        {
            // R3 cleanup also writes 0x30 to 0x003F, which ad917x_cleanup does not write.
            c.WriteAddress(0x0083, 0x00);
            c.WriteAddress(0x0085, 0x01);
            c.WriteAddress(0x0008, 0xc0);
            c.WriteAddress(0x003f, 0x30);
            c.WriteAddress(0x0596, 0x0C);
        }

        private void ad917x_cleanup()
        {
            c.WriteAddress(0x0083, 0x00);
            c.WriteAddress(0x0085, 0x01);
            c.WriteAddress(0x0008, 0xc0);
            c.WriteAddress(0x0596, 0x0C);
        }

        // ---------------Procedure to configure AD9172R0-------------------------------//

        private void configureAD9172R0()
        {         
            // Revision 0 path: PLL only inside two DAC clock bands, then calibration and
            // transport, and the data link and cleanup steps only when no DC test mode is chosen.
            Startup();
            double[] mixerFreqRange = new double[4] { 5.5, 6.5, 9.0, 12.5 };
           
            // Bounds are exclusive: 5.5 to 6.5 GHz or 9 to 12.5 GHz turn on the PLL, and e.g. 6.5
            // GHz exactly or 8 GHz takes the bypass branch.
            if ((c.setupdacclk > mixerFreqRange[0] * 1e9 && c.setupdacclk < mixerFreqRange[1] * 1e9) || (c.setupdacclk > mixerFreqRange[2] * 1e9 && c.setupdacclk < mixerFreqRange[3] * 1e9))
            {
                EnablePLLSequence();
            }
            else
            {
                c.WriteAddress(0x0095, 0x01);
            }     

            // Single write to 0x00C0 stands in for the DLL sequence the other revisions run.
            c.WriteAddress(0x00C0, 0x01);
            Calibration();
            TransportPhysicalLayers();
            // With a DC test mode, TransportPhysicalLayers has already run NCOTestMode and
            // returned early, and this check also skips DataLinkLayer and Cleanup.
            if (c.dcTestModeOption==0)  
            {
                DataLinkLayer();
                Cleanup();  
            }
            // The 0x008 and 0x300 updates and the full register read happen on both branches.
            c.Update(0x008);
            c.Update(0x300);
            c.ReadAllRegisters();

            return;
        }

        /// <summary>
        /// Reset and stream writes, one indirect 0x0210/0x0216/0x0213 write, clock and channel
        /// config, then adjustDefaults.
        /// </summary>
        private void Startup()
        {
            c.WriteAddress(0x0000, 0x81);
            c.WriteAddress(0x0000, 0x3c);
            c.WriteAddress(0x0210, 0xb3);
            c.WriteAddress(0x0216, 0x17);
            c.WriteAddress(0x0213, 0x01);
            c.WriteAddress(0x0213, 0x00);
            c.WriteAddress(0x091, 0x00);
            c.WriteAddress(0x0083, 0x82);
            c.WriteAddress(0x0085, 0x12);
            c.WriteAddress(0x0705, 0x01);
            c.WriteAddress(0x0090, 0x00);

            adjustDefaults();
        }

        private void adjustDefaults()
        {
            c.WriteAddress(0x02d2, 0x20);
            // Register 0x0459 gets 0x20 plus s_name minus one; s_name 1 gives 0x20 and s_name 2
            // gives 0x21.
            c.WriteAddress(0x0459, (uint)(0x20 + (c.s_name - 1)));
            c.WriteAddress(0x009E, 0x29);
            c.WriteAddress(0x0099, 0x06);
            c.WriteAddress(0x0008, 0xc0);         
        }

        /// <summary>
        /// Called only from configureAD9172R0 inside its two DAC clock bands, so one of the two
        /// 0x094 branches below always applies there.
        /// </summary>
        private void EnablePLLSequence()
        {
            //need 1.2 uSec delay between writes
            System.Threading.Thread.Sleep(1);
            c.WriteAddress(0x798, 0x40);
            //need 1.2 uSec delay between writes
            System.Threading.Thread.Sleep(1);
            c.WriteAddress(0x798, 0x00);
            c.WriteAddress(0x799, (uint)c.divisor_n);
            // Revision 0 stores M as 0x10 plus M minus one, unlike the 24 base used in
            // ad917x_set_dac_pll.
            c.WriteAddress(0x793, (uint)(0x10 + (c.divisor_m - 1)));
            double[] mixerFreqRange=new double[4] { 5.5, 6.5, 9.0, 12.5 };
            // Lower band writes 0x01 to 0x094 and upper band writes 0x00; the bands match the
            // caller's check.
            if ((c.setupdacclk > mixerFreqRange[0]*1e9) && (c.setupdacclk < mixerFreqRange[1]*1e9))
            {
                c.WriteAddress(0x094, 0x01); //let 8 bit N-divider is used, because the maximum of VCO is over 7.2GHz 
            }
            else if ((c.setupdacclk > mixerFreqRange[2] * 1e9) && (c.setupdacclk < mixerFreqRange[3] * 1e9))
            {
                c.WriteAddress(0x094, 0x00);
            }
            c.WriteAddress(0x792, 0x02); //PLL Update System
            //need 1.2 uSec delay between writes
            System.Threading.Thread.Sleep(1);
            c.WriteAddress(0x792, 0x00); //PLL Update System
            System.Threading.Thread.Sleep(1);
            // The lock bit read here is stored and only used to decide on one more read.
            pll_lock = (c.ReadAddress(0x7b5) & 0x02) >> 1; //DACPLL Lock Detect
            // pll_lock is already shifted down to bit 0, so the second read happens only when it
            // is not 1.
            if(pll_lock != 0x1)
            {
                System.Threading.Thread.Sleep(1);
                pll_lock = (c.ReadAddress(0x7b5) & 0x02) >> 1; //DACPLL Lock Detect
            }
            // 0x79c is written after the lock reads whatever pll_lock holds; no error is raised on
            // a missing lock.
            c.WriteAddress(0x79c, 0x04);
        }

        /// <summary>
        /// Revision 0 calibration: a single 0x0051 write with 0x0008 set to 0x7f before it, one
        /// read of 0x0052, then 0x0081.
        /// </summary>
        private void Calibration()
        {
            c.WriteAddress(0x0086, 0x10);
            c.WriteAddress(0x0050, 0x28);
            c.WriteAddress(0x0061, 0x68);
            c.WriteAddress(0x005f, 0x22);
            c.WriteAddress(0x0008, 0x7f);
            c.WriteAddress(0x0051, 0x83);
            // Result of this read is not stored.
            c.ReadAddress(0x0052);
            c.WriteAddress(0x0081, 0x03);
        }

        /// <summary>
        /// Test mode path for revision 0: DC values first, then the main NCOs, then the channel
        /// NCOs.
        /// </summary>
        private void NCOTestMode()
        {
            c.WriteAddress(0x0008, 0xff);
            c.WriteAddress(0x0580, 0x00);

            double[] fins;

            int pageind=2;
            int regoffset=0x147;          
           
            // Option 1 writes six channel DC values and option 2 writes two main DC values, both
            // starting at page index 0.
            if (c.dcTestModeOption == 1)
            {
                pageind = 0;
                int[] valuesToSet = new int[] { 
                    c.setupchannel0dc,
                    c.setupchannel1dc,
                    c.setupchannel2dc,
                    c.setupchannel3dc,
                    c.setupchannel4dc,
                    c.setupchannel5dc
                };
                setDCvalues(valuesToSet, pageind);
            }
            else if (c.dcTestModeOption == 2)
            {
                pageind = 0;
                
                decimal[] valuesToSet = new decimal[] {
                    c.mainDCTestData0,
                    c.mainDCTestData1
                };
                setDCvalues(valuesToSet, pageind);
            }

             fins = new double[] {c.setupfinalnco0,c.setupfinalnco1 };
              pageind = 6; // MAIN datapath offset
              regoffset = 0x112;   // start address for MAIN datapath NCO time base 

            // Page index 6 with interpolation 1 gives masks 0x40 and 0x80, the same as
            // SetupDatapath.
            setNCO(fins, pageind, regoffset, 1); // FINAL and NCO SHIFTER(bypassed) has none interpolated clock frequency

            fins = new double[] {
                c.setupchannel0, c.setupchannel1, c.setupchannel2, 
                c.setupchannel3, c.setupchannel4, c.setupchannel5
            };  // channel test frequency

            pageind = 0;
            regoffset = 0x130;
            setNCO(fins, pageind, regoffset, c.setupdatapathinterp);
        }

        /// <summary>
        /// Page index must stay 7 or less for each value; the check runs before a value's writes,
        /// so values already written stay written when it throws.
        /// </summary>
        private void setDCvalues(decimal[] dcdBValues, int pageind)
        {
            int k = 0x01;
            foreach (decimal value in dcdBValues)
            {
                if (pageind > 7)
                {
                    throw new ArgumentException("Invalid page index!", "pageind");
                }

                double valueD = this.calculateDCAmplitude(value);
                // One-hot page mask; index 0 gives 0x01 and index 1 gives 0x02.
                c.WriteAddress(0x008, (ushort) (k << pageind));              // sets Tx data path channel/main page   
                // Amplitude split into low byte at 0x148 and high byte at 0x149; 0 dB gives 23040
                // = 0x5A00, so 0x00 then 0x5A.
                c.WriteAddress(0x148, (ushort)((int)valueD & 0xFF));            // realDC gain
                c.WriteAddress(0x149, (ushort)(((int)valueD & 0xFF00 )>> 8));

                // k is 1, so the index moves up one page per value.
                pageind = pageind + k;
            }
        }

        /// <summary>
        /// Integer form of the DC writer with no page index check; six values from index 0 use
        /// masks 0x01 to 0x20.
        /// </summary>
        private void setDCvalues(int[] dcdBValues, int pageind)
        {
            foreach (int value in dcdBValues)
            {
                double valueD = this.calculateDCAmplitude(value);
                c.WriteAddress(0x008, (ushort)(1 << pageind));              // sets Tx data path channel/main page   
                c.WriteAddress(0x148, (ushort)((int)valueD & 0xFF));            // realDC gain
                c.WriteAddress(0x149, (ushort)(((int)valueD & 0xFF00) >> 8));
                pageind = pageind + 1;
            } 
        }

        private double calculateDCAmplitude(decimal dcdBValue)
        {
            // Equals 23040 times 10^(dB/20), rounded away from zero; 0 dB gives 23040 and -6 dB
            // gives 11547.
            return Math.Round((Math.Pow(10, ((double)dcdBValue + 20 * Math.Log10(23040)) / 20)), MidpointRounding.AwayFromZero);
        }

        private double calculateDCAmplitude(int dcdBValue)
        {
            // Same formula for an int level; adding the Log10 term makes the sum a double, so no
            // integer division happens.
            return Math.Round((Math.Pow(10, (dcdBValue + 20 * Math.Log10(23040)) / 20)), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// JESD transport and lane setup for revision 0; with a DC test mode it hands off to
        /// NCOTestMode and returns before datapath setup.
        /// </summary>
        private void TransportPhysicalLayers()
        { //00F Transport Layer Regs
            int i = 1;
            int k = 0x00;

            int[] links = new int[1] { 0 };
            if (c.setuplinkmode == 0)
                links = new int[1] { 0 };
            else
                links = new int[2] { 0, 1 };

            foreach (int link in links){   
                // k is 0, so the term k<<6 adds nothing; link 1 in mode 1 gives 4 + 8 = 12.
                c.WriteAddress(0x300, (ushort)((link << 2) + (c.setuplinkmode << 3) + (k << 6)));
                c.WriteAddress(0x475, 0x09);
            }
          
            c.WriteAddress(0x110, (uint)((c.setuplinkmode << 5) + c.setupjesdmode));
            c.WriteAddress(0x111, (uint)((c.setupdatapathinterp << 4) + c.setupchannelinterp));
            // Result of this read is not stored.
            c.ReadAddress(0x110);

            c.WriteAddress(0x03A, 0x00);
            c.WriteAddress(0x03A, 0x02);

            // Eight divided by F; e.g. F 1 gives 8, F 2 gives 4, F 4 gives 2.
            uint temppretimer = (uint)(8 / c.f_name);
            // F of 3 is set to 2 explicitly.
            if (c.f_name == 3)
            {
                temppretimer = 2;
            }
            c.WriteAddress(0x0312, temppretimer);
            c.WriteAddress(0x03A, 0x02);
            c.WriteAddress(0x03B, 0x80);
            c.WriteAddress(0x03A, 0x00);

            foreach (int link in links)
            {
                c.WriteAddress(0x300, (ushort)((link << 2) + (c.setuplinkmode << 3) + (k << 6)));
                // Same packing as the datapath step: bit 7 set plus lanes minus one, then subclass
                // in bit 5 plus np_name minus one.
                c.WriteAddress(0x0453, (uint)((i << 7) + (c.l_name - 1)));
                c.WriteAddress(0x0458, (uint)((c.setupsubclass << 5) + (c.np_name - 1)));
                c.WriteAddress(0x0475, 0x01);
            }
          

            //proceed to main datapath
          
            c.WriteAddress(0x008, 0xff);
            c.WriteAddress(0x090F, 0x000);
            c.WriteAddress(0x0151, 0x11);
            // Any option above 0 runs NCOTestMode and skips SetupDatapath and unpagedStepsR0.
            if (c.dcTestModeOption > 0)
            {
                NCOTestMode();
                return;
            }
            c.WriteAddress(0x008, 0xff);
            c.WriteAddress(0x0130, 0x00);
            SetupDatapath();
            unpagedStepsR0();
        } // end function

        /// <summary>
        /// Main NCOs, then channel NCOs, then channel gains, then a one-shot sync; the sync comes
        /// last so it follows all datapath writes.
        /// </summary>
        private void SetupDatapath()
        {
            c.WriteAddress(0x008, 0xff);
            c.WriteAddress(0x580, 0x00);
            double[] fins = new double[] { c.setupfinalnco0,c.setupfinalnco1 };   //finalnco0 (ex: 100MHz), finalnco1 (ex: 200MHz)
            int pageind = 6*1; // MAIN datapath offset
            int regoffset = 0x112;   // start address for MAIN datapath NCO time base 
            setNCO(fins, pageind, regoffset, 1); // FINAL and NCO SHIFTER(bypassed) has none interpolated clock frequency

            fins = new double[] { c.setupchannel0, c.setupchannel1, c.setupchannel2, c.setupchannel3, c.setupchannel4, c.setupchannel5 };  // channel test frequency
            pageind = 0;
            regoffset = 0x130;
            setNCO(fins, pageind, regoffset, c.setupdatapathinterp);

            double[] dbgains = new double[] { c.setupchannel0gain, c.setupchannel1gain, c.setupchannel2gain, c.setupchannel3gain, c.setupchannel4gain, c.setupchannel5gain };
            pageind = 0;
            setDigGain(dbgains, pageind);

            oneShotSync();
        } // end function Setup Datapath

        /// <summary>
        /// Writes 0x80 to 0x003B, then pulses 0x003A with 0x02 and back to 0x00.
        /// </summary>
        private void oneShotSync()
        {
            c.WriteAddress(0x003B, 0x80);
            c.WriteAddress(0x003A, 0x02);
            c.WriteAddress(0x003A, 0x00);
        }


        /// <summary>
        /// For each frequency: select the page, set the mode register at regoffset, write the
        /// 48-bit tuning word into regoffset+2 to +7 with regoffset+1 at 0, then set regoffset+1 to
        /// 1. The page index moves up one per frequency.
        /// </summary>
        private void setNCO(double[] fins, int pageind, int regoffset, int interp)
        {
            foreach (double fin in fins)
            {
                int shiftsize = 0x6;
                // The revision is read again in each pass, and each read rewrites 0x01DE and
                // 0x0000.
                int siliconRevision = readVersion();
                c.WriteAddress(0x008, (ushort)(1 << pageind));

                int opmode = 0;
                // Offset 0x130 is the channel NCO: 0x40, plus 1 when DC test option 1 is chosen.
                if (regoffset == 0x130)
                {
                    if (c.dcTestModeOption == 1)
                    {
                        opmode = 0x01;
                    }

                    c.WriteAddress((ushort)regoffset, (ushort)(0x40 + opmode));
                }
                else
                {
                    // 1<<6 is 0x40; at 0x112 on any nonzero revision this is followed at once by
                    // 0x09.
                    c.WriteAddress((ushort)regoffset, (ushort)(1 << shiftsize));

                    if (siliconRevision != 0 && regoffset == 0x112)
                    {
                        c.WriteAddress((ushort)regoffset, 0x09);
                    }

                    int DC_test_mode_en = 0;
                    if (c.dcTestModeOption == 2)
                    {
                        DC_test_mode_en = 1;
                    }
                    // Read-modify-write of 0x1E6: bit 1 is cleared, then set only for DC test
                    // option 2, so the other bits keep their values.
                    ushort ncoControl = (ushort)(c.ReadAddress(0x1E6) & 0xFD | (DC_test_mode_en << 1));
                    c.WriteAddress(0x1E6, ncoControl);
                }

                // Tuning word fits in 48 bits only while the frequency stays below the DAC clock
                // divided by interp.
                long finalvalue = this.calculateFTW(fin, c.setupdacclk, interp); // frequency tuning word
                c.WriteAddress((ushort)(regoffset + 1), 0x00);
                c.WriteAddress((ushort)(regoffset + 2), (ushort)(finalvalue & 0xFF));
                c.WriteAddress((ushort)(regoffset + 3), (ushort)((finalvalue & 0xFF00) >> 8));
                c.WriteAddress((ushort)(regoffset + 4), (ushort)((finalvalue & 0xFF0000) >> 16));
                c.WriteAddress((ushort)(regoffset + 5), (ushort)((finalvalue & 0xFF000000) >> 24));
                c.WriteAddress((ushort)(regoffset + 6), (ushort)((finalvalue & 0xFF00000000) >> 32));
                c.WriteAddress((ushort)(regoffset + 7), (ushort)((finalvalue & 0xFF0000000000) >> 40));
                pageind++;
                // regoffset+1 is held at 0 while the six word bytes are written and set to 1 once
                // they are all in.
                c.WriteAddress((ushort)(regoffset + 1), 0x01);
            }
        }

        private long calculateFTW(double fin, double fdacvalue, int interp)
        {
            double twoToThe48 = (Math.Pow(2, 48));
            // Divides the DAC clock by the interpolation factor; interp 1 uses the full clock.
            double fdactrue = fdacvalue / interp;
            // Tuning word is fin / (fdac / interp) * 2^48, rounded; 100 MHz on a 12 GHz clock with
            // interp 1 gives 2^48 / 120 = 2345624805922.13, which becomes 2345624805922.
            return System.Convert.ToInt64(Math.Round((fin / (fdactrue) * twoToThe48), MidpointRounding.AwayFromZero));
        } // end of function

        private void setDigGain(double[] dBgains, int pageind)
        {
            foreach (double dBgain in dBgains)
            {
                c.WriteAddress(0x008, (ushort)(1 << pageind));    // sets Tx data path channel/main page   
                double linearGain = this.calculateGain(dBgain);
                // Low byte to 0x146 and high byte to 0x147; e.g. 6 dB gives 4086 = 0x0FF6, so 0xF6
                // then 0x0F.
                c.WriteAddress(0x146, (ulong)linearGain & 0xFF);
                c.WriteAddress(0x147, ((ulong)linearGain & 0xFF00) >> 8);
                pageind = pageind + 1;
            }
        }

        private double calculateGain(double dBgain)
        {
            // Scales 2048 by 10^(dB/20), rounded away from zero; 0 dB gives 2048 and 6 dB gives
            // 4086.
            return Math.Round((Math.Pow(2, 11) * Math.Pow(10, dBgain / 20)), MidpointRounding.AwayFromZero);
        } //end of function

        /// <summary>
        /// Four indirect writes strobed through 0x0213, two writes of 0xFF, then the SERDES lane
        /// registers.
        /// </summary>
        private void unpagedStepsR0()
        {
            c.WriteAddress(0x0206, 0x01);   //GLOBAL_CONFIGURE
            c.WriteAddress(0x0210, 0xB1);
            c.WriteAddress(0x0216, 0x80);
            c.WriteAddress(0x0213, 0x01);
            c.WriteAddress(0x0213, 0x00);
            c.WriteAddress(0x0210, 0xB2);
            c.WriteAddress(0x0216, 0x01);
            c.WriteAddress(0x0213, 0x01);
            c.WriteAddress(0x0213, 0x00);
            c.WriteAddress(0x0210, 0xB6);
            c.WriteAddress(0x0216, 0x00);
            c.WriteAddress(0x0213, 0x01);
            c.WriteAddress(0x0213, 0x00);
            c.WriteAddress(0x0233, 0xFF);
            c.WriteAddress(0x0232, 0xFF);
            c.WriteAddress(0x0210, 0x97);
            c.WriteAddress(0x0216, 0x2F);
            c.WriteAddress(0x0213, 0x01);
            c.WriteAddress(0x0213, 0x00);

            c.WriteAddress(0x0201, 0x00);   //SERCONFIG0
            uint temp1 = 0x01;
            c.WriteAddress(0x0253, temp1);
            // 0x0203 is written only for dual links; single-link mode leaves its earlier value.
            if (c.setuplinkmode == 1)    // dual links
            {
                c.WriteAddress(0x0203, 0x00);    //SERCONFIG2 
            }
            c.WriteAddress(0x0254, temp1);
            c.WriteAddress(0x0200, 0x00);
            // Result of this read is not stored.
            c.ReadAddress(0x0281);   //Checkpoint for debug
        }

        private void DataLinkLayer()
        {
            // Subclass 1 uses 0x0a for 0x0306/0x0307 here; the R2 and R3 transport steps use 0x0C.
            if (c.setupsubclass == 1)
            {
                //SYSREF Big UI Calibration
                c.WriteAddress(0x0306, 0x0a);
                c.WriteAddress(0x0307, 0x0a);
                c.WriteAddress(0x0304, 0x00);
                c.WriteAddress(0x0305, 0x00);
            }

            //Calibration Register Default Setting
            int [] vals = new int[] {55,37,2,25};
            // Writes 55, 37, 2 and 25 to 0x0308 through 0x030B in turn.
            int baseAddress = 0x0308;
            int i = 0;
            foreach (int val in vals)
            {
                c.WriteAddress((ushort)(baseAddress + i), (ushort)val);
                i++;
            }

            //Low Latency SYSREF Calibration (SYNCn Setup and Hold)
            if (c.setupsubclass == 1)
            {
                c.WriteAddress(0x03B, 0x00);
                c.WriteAddress(0x03A, 0x02);
                c.WriteAddress(0x03B, 0x83);

                ushort syncCount;
                byte syncOffset;
                // Dual link reads the count from 0x303 with offset 8; single link reads 0x302 with
                // offset 5.
                if (c.setuplinkmode == 1)
                {
                    syncCount = c.ReadAddress(0x303);
                    syncOffset = 8;
                }
                else
                {
                    syncCount = c.ReadAddress(0x302);
                    syncOffset = 5;
                }
                // Wraps the difference into 0 to 7 even when negative; a count of 3 minus offset 5
                // gives -2, then 6, then 6.
                byte temp = (byte)(((syncCount - syncOffset) % 8 + 8) % 8);

                // The same wrapped value goes to both 0x304 and 0x305.
                c.WriteAddress(0x304, temp);
                c.WriteAddress(0x305, temp);

                c.WriteAddress(0x03B, 0x00);
                c.WriteAddress(0x03A, 0x02);
                c.WriteAddress(0x03B, 0x83);

                // Dual link writes 0x0C then 0x0F to 0x300; single link writes 0x00 then 0x01.
                if (c.setuplinkmode == 1)
                {
                    c.WriteAddress(0x300, 0x0C);
                    c.WriteAddress(0x300, 0x0F);
                }
                else
                {
                    c.WriteAddress(0x300, 0x00);
                    c.WriteAddress(0x300, 0x01);
                }

                //Restore MODE
                c.WriteAddress(0x008, 0xff);
                // Writes 0x04 to 0x113 and 0x131 with all pages selected through 0x008 = 0xff.
                c.WriteAddress(0x113, 0x04);
                c.WriteAddress(0x131, 0x04);
            }

            //Global DAC/Link Restart Sequence
            if (c.setuplinkmode == 1)
            {
                // Link mode 1 gives 8 + 3 = 0x0B; the else branch gives 0x01.
                c.WriteAddress(0x300, (uint)((c.setuplinkmode << 3) + 3));  //For both links, the jesd link is enabled
            }
            else
            {
                c.WriteAddress(0x300, (uint)((c.setuplinkmode << 3) + 1));
            }
        } // end of function DataLinkLayer

        /// <summary>
        /// Revision 0 cleanup: clears 0x83, writes 0x0B to 0x81 and 0x01 to 0x85; it runs only when
        /// no DC test mode is chosen.
        /// </summary>
        private void Cleanup()
        {
            c.WriteAddress(0x83, 0x00);
            c.WriteAddress(0x81, 0x0B);
            c.WriteAddress(0x85, 0x01);
        }


    }
}
