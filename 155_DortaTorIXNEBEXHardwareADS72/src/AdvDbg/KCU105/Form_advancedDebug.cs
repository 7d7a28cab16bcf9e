/*
 * A register-level debug panel for the device, driven by a polling timer and by control events. On
 * load it fills in the hardware revision, firmware version, serial number and attached module,
 * with fallback text when a read fails. Every 500 ms the designer's timer re-reads either the DDR
 * or the FMC register block, whichever tab is showing. Multi-byte registers are read one byte at a
 * time and packed into 32- or 64-bit values. The shared FormLoading flag, along with detaching
 * handlers, keeps these refreshes from echoing values back to the hardware through the write-back
 * handlers.
 */
using System;
using System.Windows.Forms;

using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105;
using DortaTor.IXNEBEX.Ads7SeriesCommon;

namespace DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.KCU105
{
    public partial class Form_advancedDebug : Form
    {
        /// <summary>
        /// Starts true so that no write-back handler writes to the device before Load finishes; the
        /// refresh methods also set it true while they push register values into controls, and
        /// every value-change handler returns early while it is set.
        /// </summary>
        private bool FormLoading = true;

        // Reference to: Ads7 series generic device
        private Ads7SeriesDevice device;

        // Reference to: KCU105 driver
        private Driver_KCU105 driverKcu105;

        /// <summary>
        /// The cast requires the device's driver to be a Driver_KCU105, or the constructor throws
        /// InvalidCastException. Both fields are assigned before InitializeComponent wires the
        /// event handlers that use them.
        /// </summary>
        public Form_advancedDebug(Ads7SeriesDevice device)
        {
            this.device = device;
            driverKcu105 = (Driver_KCU105)device.Ads7SeriesDriver;
            InitializeComponent();
        }

        /// <summary>
        /// Each identity read has its own try/catch, so one failing read only replaces its own box
        /// with fallback text and the others still load.
        /// </summary>
        private void Form_advancedDebug_Load(object sender, EventArgs e)
        {
            try
            {
                textBox_hwrev.Text = driverKcu105.HardwareVersion;
            }
            catch (Exception ex)
            {
                textBox_hwrev.Text = "Unknown";
            }

            try
            {
                // The build timestamp is shown as two-digit year, month, day, hour and minute
                // separated by dots.
                textBox_currentFirmwareVersion.Text = device.Firmware.BuildDateTime.ToString("yy.MM.dd.HH.mm");
            }
            catch (Exception ex)
            {
                textBox_currentFirmwareVersion.Text = "Could not read firmware rev";
            }

            try
            {
                textBox_serialNumber.Text = device.Firmware.SerialNumber;
            }
            catch (Exception ex)
            {
                textBox_serialNumber.Text = "Unavailable";
            }

            // Read module IDs
            try
            {
                textBox_P1module.Text = device.FMC1_AttachedModule();
            }
            catch
            {
                textBox_P1module.Text = "None / Unknown";				
            }
            // Only the P1 module is queried, so the P2 row is hidden and the refresh button is
            // shrunk from the designer's 46-pixel height to line up with the single remaining row.
            this.textBox_P2module.Visible = false;
            this.label8.Visible = false;
            button_refreshFMC.Height = 20;
            // From here on, the write-back handlers are allowed to send user edits to the device.
            FormLoading = false;
        }

        /// <summary>
        /// Re-queries only the P1 module, with the same fallback text as Load.
        /// </summary>
        private void button_refreshFMC_Click(object sender, EventArgs e)
        {
            try
            {
                textBox_P1module.Text = device.FMC1_AttachedModule();
            }
            catch
            {
                textBox_P1module.Text = "None / Unknown";
            }
        }

        private void Form_advancedDebug_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stopping the timer here means no further Tick polls the device while the form is
            // closing.
            timer_refresh.Enabled = false;	
        }
        
        private void numericUpDown_DDRselect_ValueChanged(object sender, EventArgs e)
        {
            // Re-reading right after the switch makes the DDR controls show the newly selected
            // module. The write handlers use this same selector to choose their base address.
            RefreshDDRRegisters();
        }


        /// <summary>
        /// Reads the whole DDR register block of the selected module and mirrors it into the DDR3
        /// tab. FormLoading stays true throughout, so the controls it sets do not write back.
        /// </summary>
        private void RefreshDDRRegisters()
        {
            FormLoading = true;

            // Module 1 maps to base 0x100 and module 2 to base 0x200; the selector is limited to
            // 1..2. Each register's offset is ORed into this base, so an offset such as 0x05 on
            // module 2 addresses 0x205.
            uint baseaddr = (uint)(this.numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);

            byte csr0 = (byte)this.device.ReadRegister(baseaddr | FPGARegisterMap.DDR.CSR_0.Address);
            byte csr1 = (byte)this.device.ReadRegister(baseaddr | FPGARegisterMap.DDR.CSR_1.Address);
            byte bstcsr = (byte)this.device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BIST_CSR.Address);
            byte msz = (byte)this.device.ReadRegister(baseaddr | FPGARegisterMap.DDR.B_MSize.Address);
            byte btype = (byte)this.device.ReadRegister(baseaddr | FPGARegisterMap.DDR.B_TYPE.Address);
            // Each wide register is four byte registers, read most significant first and combined
            // by shifts. For example, bytes 0x12, 0x34, 0x56 and 0x78 give 0x12345678.
            UInt32 bwcntr = (UInt32)(device.ReadRegister(baseaddr | FPGARegisterMap.DDR.B_WCNTR3.Address) << 24 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.B_WCNTR2.Address) << 16 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.B_WCNTR1.Address) << 8 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.B_WCNTR0.Address));
            UInt32 brcntr = (UInt32)(device.ReadRegister(baseaddr | FPGARegisterMap.DDR.B_RCNTR3.Address) << 24 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.B_RCNTR2.Address) << 16 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.B_RCNTR1.Address) << 8 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.B_RCNTR0.Address));
            UInt32 baddr = (UInt32)(device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_ADDR3.Address) << 24 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_ADDR2.Address) << 16 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_ADDR1.Address) << 8 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_ADDR0.Address));
            // Each byte is widened to UInt64 before shifting. A 32-bit shift count is masked to
            // its low five bits, so shifting by 32 or more without the cast would fold the upper
            // bytes onto the lower ones.
            UInt64 bsynd = (UInt64)((UInt64)device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_SYND7.Address) << 56 | (UInt64)device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_SYND6.Address) << 48 | (UInt64)device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_SYND5.Address) << 40 | (UInt64)device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_SYND4.Address) << 32 | (UInt64)device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_SYND3.Address) << 24 | (UInt64)device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_SYND2.Address) << 16 | (UInt64)device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_SYND1.Address) << 8 | (UInt64)device.ReadRegister(baseaddr | FPGARegisterMap.DDR.BE_SYND0.Address));

            UInt32 pbuf0 = (UInt32)(device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_0_3.Address) << 24 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_0_2.Address) << 16 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_0_1.Address) << 8 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_0_0.Address));
            UInt32 pbuf1 = (UInt32)(device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_1_3.Address) << 24 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_1_2.Address) << 16 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_1_1.Address) << 8 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_1_0.Address));
            UInt32 pbuf2 = (UInt32)(device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_2_3.Address) << 24 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_2_2.Address) << 16 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_2_1.Address) << 8 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_2_0.Address));
            UInt32 pbuf3 = (UInt32)(device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_3_3.Address) << 24 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_3_2.Address) << 16 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_3_1.Address) << 8 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.PBUF_3_0.Address));
            UInt32 dcntr = (UInt32)(device.ReadRegister(baseaddr | FPGARegisterMap.DDR.DCNTR3.Address) << 24 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.DCNTR2.Address) << 16 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.DCNTR1.Address) << 8 | device.ReadRegister(baseaddr | FPGARegisterMap.DDR.DCNTR0.Address));

            // CSR_0 status bits are bit 5 FIFO overflow, bit 4 underflow, bit 3 controller reset,
            // bit 2 calibration done, bit 1 command FIFO ready and bit 0 write FIFO ready. The
            // designer sets AutoCheck to false on these boxes, so users cannot toggle them.
            checkBox_F_OFLOW.Checked = ((csr0 & 0x20) == 0) ? false : true;
            checkBox_F_UFLOW.Checked = ((csr0 & 0x10) == 0) ? false : true;
            checkBox_MIG_RST_In.Checked = ((csr0 & 0x08) == 0) ? false : true;
            checkBox_MIG_CAL_Done.Checked = ((csr0 & 0x04) == 0) ? false : true;
            checkBox_MIG_Cmd_FIFO_Rdy.Checked = ((csr0 & 0x02) == 0) ? false : true;
            checkBox_MIG_Wr_FIFO_Rdy.Checked = ((csr0 & 0x01) == 0) ? false : true;
            // Each writable box has its handler detached while it is set from the register and
            // reattached afterwards. Together with FormLoading, this keeps the refresh from
            // writing CSR_1 back.
            this.checkBox_AINC_PB3.CheckedChanged -= new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            checkBox_AINC_PB3.Checked = ((csr1 & 0x08) == 0) ? false : true;
            this.checkBox_AINC_PB3.CheckedChanged += new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            this.checkBox_AINC_PB2.CheckedChanged -= new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            checkBox_AINC_PB2.Checked = ((csr1 & 0x04) == 0) ? false : true;
            this.checkBox_AINC_PB2.CheckedChanged += new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            this.checkBox_AINC_PB1.CheckedChanged -= new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            checkBox_AINC_PB1.Checked = ((csr1 & 0x02) == 0) ? false : true;
            this.checkBox_AINC_PB1.CheckedChanged += new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            this.checkBox_AINC_PB0.CheckedChanged -= new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            checkBox_AINC_PB0.Checked = ((csr1 & 0x01) == 0) ? false : true;
            this.checkBox_AINC_PB0.CheckedChanged += new System.EventHandler(this.checkBox_AINC_PBx_CheckedChanged);
            // Bit 7 of BIST_CSR is the error flag and is display-only. Bits 4, 1 and 0 feed the
            // three editable BIST boxes.
            checkBox_BIST_ERROR.Checked = ((bstcsr & 0x80) == 0) ? false : true;
            this.checkBox_BIST_RO.CheckedChanged -= new System.EventHandler(this.checkBox_BIST_CSR_CheckedChanged);
            checkBox_BIST_RO.Checked = ((bstcsr & 0x10) == 0) ? false : true;
            this.checkBox_BIST_RO.CheckedChanged += new System.EventHandler(this.checkBox_BIST_CSR_CheckedChanged);
            this.checkBox_BIST_CONT.CheckedChanged -= new System.EventHandler(this.checkBox_BIST_CSR_CheckedChanged);
            checkBox_BIST_CONT.Checked = ((bstcsr & 0x02) == 0) ? false : true;
            this.checkBox_BIST_CONT.CheckedChanged += new System.EventHandler(this.checkBox_BIST_CSR_CheckedChanged);
            this.checkBox_BIST_RUN.CheckedChanged -= new System.EventHandler(this.checkBox_BIST_CSR_CheckedChanged);
            checkBox_BIST_RUN.Checked = ((bstcsr & 0x01) == 0) ? false : true;
            this.checkBox_BIST_RUN.CheckedChanged += new System.EventHandler(this.checkBox_BIST_CSR_CheckedChanged);
            try
            {
                this.numericUpDown_MSize.ValueChanged -= new System.EventHandler(this.numericUpDown_MSize_ValueChanged);
                // B_MSize holds log2 of the memory size in bytes, and dividing by 1024 twice
                // converts it to MB. For example, 30 gives 2^30 / 2^20 = 1024 MB. A value of 33 or
                // more gives over the designer maximum of 4096 and throws, which lands in the
                // catch below.
                this.numericUpDown_MSize.Value = (decimal)(Math.Pow(2, msz) / 1024 / 1024);
                this.numericUpDown_MSize.ValueChanged += new System.EventHandler(this.numericUpDown_MSize_ValueChanged);
                // The BIST type list is left alone while it is dropped down, so a poll does not
                // change what the user is picking. A register value outside 0..3 throws and lands
                // in the catch.
                if (!this.comboBox_B_TYPE.DroppedDown) { this.comboBox_B_TYPE.SelectedIndex = btype; }
                this.numericUpDown_B_WCNTR.Value = bwcntr;
                this.numericUpDown_B_RCNTR.Value = brcntr;
                this.numericUpDown_BE_ADDR.Value = baddr;
                // The cast to long reinterprets the 64-bit syndrome as signed. That way any bit
                // pattern fits the control's designer range of long.MinValue to long.MaxValue.
                this.numericUpDown_BE_SYND.Value = (decimal)(long)bsynd;
                this.numericUpDown_PBUF_0.ValueChanged -= new System.EventHandler(this.numericUpDown_PBUF_0_ValueChanged);
                this.numericUpDown_PBUF_0.Value = pbuf0;
                this.numericUpDown_PBUF_0.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_0_ValueChanged);
                this.numericUpDown_PBUF_1.ValueChanged -= new System.EventHandler(this.numericUpDown_PBUF_1_ValueChanged);
                this.numericUpDown_PBUF_1.Value = pbuf1;
                this.numericUpDown_PBUF_1.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_1_ValueChanged);
                this.numericUpDown_PBUF_2.ValueChanged -= new System.EventHandler(this.numericUpDown_PBUF_2_ValueChanged);
                this.numericUpDown_PBUF_2.Value = pbuf2;
                this.numericUpDown_PBUF_2.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_2_ValueChanged);
                this.numericUpDown_PBUF_3.ValueChanged -= new System.EventHandler(this.numericUpDown_PBUF_3_ValueChanged);
                this.numericUpDown_PBUF_3.Value = pbuf3;
                this.numericUpDown_PBUF_3.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_3_ValueChanged);
            }
            catch (Exception e)
            {
                this.numericUpDown_MSize.ValueChanged -= new System.EventHandler(this.numericUpDown_MSize_ValueChanged);
                this.numericUpDown_MSize.ValueChanged += new System.EventHandler(this.numericUpDown_MSize_ValueChanged);
                this.numericUpDown_PBUF_0.ValueChanged -= new System.EventHandler(this.numericUpDown_PBUF_0_ValueChanged);
                this.numericUpDown_PBUF_0.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_0_ValueChanged);
                this.numericUpDown_PBUF_1.ValueChanged -= new System.EventHandler(this.numericUpDown_PBUF_1_ValueChanged);
                this.numericUpDown_PBUF_1.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_1_ValueChanged);
                this.numericUpDown_PBUF_2.ValueChanged -= new System.EventHandler(this.numericUpDown_PBUF_2_ValueChanged);
                this.numericUpDown_PBUF_2.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_2_ValueChanged);
                this.numericUpDown_PBUF_3.ValueChanged -= new System.EventHandler(this.numericUpDown_PBUF_3_ValueChanged);
                this.numericUpDown_PBUF_3.ValueChanged += new System.EventHandler(this.numericUpDown_PBUF_3_ValueChanged);
            }
            // The count is multiplied by 10, divided by 1,000,000 and rounded to three decimals.
            // For example, a count of 30,000,000 shows "300 MHz".
            this.textBox_ddr_dcntr.Text = Math.Round((double)dcntr * 10.0 / 1000000.0, 3).ToString() + " MHz";
            FormLoading = false;
        }

        /// <summary>
        /// Rebuilds the whole CSR_1 byte from the four boxes: bit 3 for PBUF_3 down to bit 0 for
        /// PBUF_0. For example, PB3 and PB0 checked write 0x09, and bits 4 to 7 are written as
        /// zero.
        /// </summary>
        private void checkBox_AINC_PBx_CheckedChanged(object sender, EventArgs e)
        {
            if (FormLoading) { return; }
            uint baseaddr = (uint)(this.numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
            byte csr1 = (byte)(((checkBox_AINC_PB3.Checked ? 1 : 0) << 3) + ((checkBox_AINC_PB2.Checked ? 1 : 0) << 2) + ((checkBox_AINC_PB1.Checked ? 1 : 0) << 1) + (checkBox_AINC_PB0.Checked ? 1 : 0));
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.CSR_1.Address, csr1);
        }

        /// <summary>
        /// Rebuilds BIST_CSR from its editable boxes: bit 4 read-only, bit 1 continuous, bit 0 run.
        /// For example, read-only plus run writes 0x11. Every other bit, including the bit-7 error
        /// flag, is written as zero.
        /// </summary>
        private void checkBox_BIST_CSR_CheckedChanged(object sender, EventArgs e)
        {
            if (FormLoading) { return; }
            uint baseaddr = (uint)(this.numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
            byte csr1 = (byte)(((checkBox_BIST_RO.Checked ? 1 : 0) << 4) + ((checkBox_BIST_CONT.Checked ? 1 : 0) << 1) + (checkBox_BIST_RUN.Checked ? 1 : 0));
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.BIST_CSR.Address, csr1);
        }

        private void numericUpDown_MSize_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading) { return; }
            uint baseaddr = (uint)(this.numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
            // This is the inverse of the refresh conversion: MB to bytes, then log2, then
            // truncation to a byte. For example, 1024 MB gives log2(2^30) = 30, and 3 MB gives
            // log2(3·2^20) ≈ 21.58, which is stored as 21.
            byte msz = (byte)(Math.Log((double)this.numericUpDown_MSize.Value * 1024.0 * 1024.0) / Math.Log(2.00));
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.B_MSize.Address, msz);
        }

        private void timer_refresh_Tick(object sender, EventArgs e)
        {
            // Nothing is polled while the tab control is hidden. Only the DDR3 and FMC tabs are
            // polled; the SPI and FPGA tabs read only on demand.
            if (!this.tabControl_debugControls.Visible) { return; }
            if (this.tabControl_debugControls.SelectedTab == this.tabPage_DDR3)
            {
                RefreshDDRRegisters();
            }
            else if (this.tabControl_debugControls.SelectedTab == this.tabPage_FMC)
            {
                RefreshFMCRegisters();
            }
        }

        /// <summary>
        /// Splits the 32-bit address into four writes, most significant first. The arguments are
        /// not masked to 8 bits: for 0x12345678 the four writes pass 0x12, 0x1234, 0x123456 and
        /// 0x12345678.
        /// </summary>
        private void numericUpDown_PBUF_0_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading) { return; }
            uint baseaddr = (uint)(this.numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_0_3.Address, (UInt32)(this.numericUpDown_PBUF_0.Value) >> 24);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_0_2.Address, (UInt32)(this.numericUpDown_PBUF_0.Value) >> 16);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_0_1.Address, (UInt32)(this.numericUpDown_PBUF_0.Value) >> 8);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_0_0.Address, (UInt32)(this.numericUpDown_PBUF_0.Value));
        }

        /// <summary>
        /// Same four-write split as PBUF_0, for the PBUF_1 registers.
        /// </summary>
        private void numericUpDown_PBUF_1_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading) { return; }
            uint baseaddr = (uint)(this.numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_1_3.Address, (UInt32)(this.numericUpDown_PBUF_1.Value) >> 24);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_1_2.Address, (UInt32)(this.numericUpDown_PBUF_1.Value) >> 16);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_1_1.Address, (UInt32)(this.numericUpDown_PBUF_1.Value) >> 8);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_1_0.Address, (UInt32)(this.numericUpDown_PBUF_1.Value));
        }

        /// <summary>
        /// Same four-write split as PBUF_0, for the PBUF_2 registers.
        /// </summary>
        private void numericUpDown_PBUF_2_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading) { return; }
            uint baseaddr = (uint)(this.numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_2_3.Address, (UInt32)(this.numericUpDown_PBUF_2.Value) >> 24);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_2_2.Address, (UInt32)(this.numericUpDown_PBUF_2.Value) >> 16);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_2_1.Address, (UInt32)(this.numericUpDown_PBUF_2.Value) >> 8);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_2_0.Address, (UInt32)(this.numericUpDown_PBUF_2.Value));
        }

        /// <summary>
        /// Same four-write split as PBUF_0, for the PBUF_3 registers.
        /// </summary>
        private void numericUpDown_PBUF_3_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading) { return; }
            uint baseaddr = (uint)(this.numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_3_3.Address, (UInt32)(this.numericUpDown_PBUF_3.Value) >> 24);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_3_2.Address, (UInt32)(this.numericUpDown_PBUF_3.Value) >> 16);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_3_1.Address, (UInt32)(this.numericUpDown_PBUF_3.Value) >> 8);
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.PBUF_3_0.Address, (UInt32)(this.numericUpDown_PBUF_3.Value));
        }

        /// <summary>
        /// Reads the selected FMC module's block into the FMC tab with FormLoading set. The DMA
        /// fields also have their handlers detached while they are set.
        /// </summary>
        private void RefreshFMCRegisters()
        {
            FormLoading = true;
            // FMC module 1 maps to base 0x300 and module 2 to base 0x400. The selector is limited
            // to 1..2 in the designer.
            UInt32 baseaddr = (uint)(this.numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);

            UInt32 dma_addr = (UInt32)(device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address) << 24 | device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_ADDR2.Address) << 16 | device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_ADDR1.Address) << 8 | device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_ADDR0.Address));
            UInt32 dma_bc = (UInt32)(device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address) << 24 | device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_BC2.Address) << 16 | device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_BC1.Address) << 8 | device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_BC0.Address));
            UInt32 fcntr = (UInt32)(device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.TX_CNTR3.Address) << 24 | device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.TX_CNTR2.Address) << 16 | device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.TX_CNTR1.Address) << 8 | device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.TX_CNTR0.Address));

            this.numericUpDown_DMA_ADDR.ValueChanged -= new System.EventHandler(this.numericUpDown_DMA_ADDR_ValueChanged);
            this.numericUpDown_DMA_ADDR.Value = dma_addr;
            this.numericUpDown_DMA_ADDR.ValueChanged += new System.EventHandler(this.numericUpDown_DMA_ADDR_ValueChanged);
            this.numericUpDown_DMA_BC.ValueChanged -= new System.EventHandler(this.numericUpDown_DMA_BC_ValueChanged);
            this.numericUpDown_DMA_BC.Value = dma_bc;
            this.numericUpDown_DMA_BC.ValueChanged += new System.EventHandler(this.numericUpDown_DMA_BC_ValueChanged);
            // The counter is multiplied by 10 in unsigned arithmetic and then converted to double.
            // The designer formats this indicator with a Hz engineering suffix, so a count of
            // 25,000,000 displays as 250,000,000 Hz in engineering form.
            this.numericEdit_FCNTR.Value = (double)(fcntr * 10u);

            // Bit layout from the top: 7 write FIFO overflow, 6 and 5 RX push high and low, 4 RX
            // push, 3 read FIFO underflow, 2 and 1 TX pop high and low, 0 TX pop. The designer
            // sets AutoCheck to false on all eight boxes.
            UInt32 csr0 = (byte)device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.CSR_0.Address);
            this.checkBox_OFLOW_STKY.Checked = ((csr0 & 0x80) == 0) ? false : true;
            this.checkBox_RXPUSH_HI_STKY.Checked = ((csr0 & 0x40) == 0) ? false : true;
            this.checkBox_RXPUSH_LO_STKY.Checked = ((csr0 & 0x20) == 0) ? false : true;
            this.checkBox_RX_PUSH.Checked = ((csr0 & 0x10) == 0) ? false : true;
            this.checkBox_UFLOW_STKY.Checked = ((csr0 & 0x08) == 0) ? false : true;
            this.checkBox_TXPOP_HI_STKY.Checked = ((csr0 & 0x04) == 0) ? false : true;
            this.checkBox_TXPOP_LO_STKY.Checked = ((csr0 & 0x02) == 0) ? false : true;
            this.checkBox_TX_POP.Checked = ((csr0 & 0x01) == 0) ? false : true;

            UInt32 moduleid = (UInt32)device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.MODULE_ID.Address);
            // Enum ToString gives the member name, or the plain decimal number when no member has
            // that value.
            this.textBox_moduleID.Text = ((FPGARegisterMap.FMC_ModuleID)moduleid).ToString();

            int mem_sel0 = (int)device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_MEM_SELECT.Address);
            // Only bit 0 is used, so the index is always 0 or 1, matching the two SODIMM items.
            // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so this
            // refresh causes no write.
            this.comboBox_ReadSODIMM.SelectedIndex = (mem_sel0 & 0x1);
            int mem_sel1 = (int)device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.WDMA_MEM_SELECT.Address);
            this.comboBox_WriteSODIMM.SelectedIndex = (mem_sel1 & 0x1);
            
            FormLoading = false;
        }

        private void button_resetSERDES_Click(object sender, EventArgs e)
        {
            uint baseaddr = (uint)(this.numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
            device.WriteRegister(baseaddr | FPGARegisterMap.FMC_JESD204.SERDES.Address, 0xAA);
        }

        private void numericUpDown_FMCselect_ValueChanged(object sender, EventArgs e)
        {
            // Switching module re-reads the new base at once; the DMA and SODIMM handlers also
            // take their base from this selector.
            RefreshFMCRegisters();
        }

        private void numericUpDown_DMA_ADDR_ValueChanged(object sender, EventArgs e)
        {
            // Skipped during refreshes. Otherwise it writes the four bytes of the start address
            // most significant first, with the same unmasked arguments as the PBUF handlers.
            if (FormLoading) { return; }
            uint baseaddr = (uint)(this.numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
            device.WriteRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address, (UInt32)(this.numericUpDown_DMA_ADDR.Value) >> 24);
            device.WriteRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_ADDR2.Address, (UInt32)(this.numericUpDown_DMA_ADDR.Value) >> 16);
            device.WriteRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_ADDR1.Address, (UInt32)(this.numericUpDown_DMA_ADDR.Value) >> 8);
            device.WriteRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_ADDR0.Address, (UInt32)(this.numericUpDown_DMA_ADDR.Value));
        }

        private void numericUpDown_DMA_BC_ValueChanged(object sender, EventArgs e)
        {
            // Same guard and four-write split as the DMA address, for the byte-count registers.
            if (FormLoading) { return; }
            uint baseaddr = (uint)(this.numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
            device.WriteRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address, (UInt32)(this.numericUpDown_DMA_BC.Value) >> 24);
            device.WriteRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_BC2.Address, (UInt32)(this.numericUpDown_DMA_BC.Value) >> 16);
            device.WriteRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_BC1.Address, (UInt32)(this.numericUpDown_DMA_BC.Value) >> 8);
            device.WriteRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_BC0.Address, (UInt32)(this.numericUpDown_DMA_BC.Value));
        }

        private void button_moduleSettings_Click(object sender, EventArgs e)
        {
            uint baseaddr = (uint)(this.numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
            // The module ID is read live from the register rather than taken from the text box, so
            // the choice follows the hardware even if the box is stale.
            FPGARegisterMap.FMC_ModuleID moduleid = (FPGARegisterMap.FMC_ModuleID)device.ReadRegister(baseaddr | FPGARegisterMap.FMC_JESD204.MODULE_ID.Address);
            if (moduleid == FPGARegisterMap.FMC_ModuleID.ADAQ23872)
            {
                // Opens a separate debug form without blocking, passing the device and the same
                // FMC base address. IDs that match neither branch do nothing.
                Form form = new Form_XilinxJESD204debug(device, (uint)(this.numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400));
                form.Show();
            }
            else if (moduleid == FPGARegisterMap.FMC_ModuleID.ADAQ7766_8_4_1)
            {
                MessageBox.Show("BUNK - need to implement for lvds");
            }
        }

        private void button_SPIwrite_Click(object sender, EventArgs e)
        {
            // The SPI tab uses raw addresses with no module base ORed in. The designer limits the
            // address to 0..0x7FFF and the data to 0..0xFF.
            device.WriteRegister((uint)this.numericUpDown_SPIaddress.Value, (uint)this.numericUpDown_SPIwrite.Value);
        }

        private void button_SPIread_Click(object sender, EventArgs e)
        {
            // Reads the register at the raw address into the read-only display.
            this.numericUpDown_SPIread.Value = device.ReadRegister((uint)this.numericUpDown_SPIaddress.Value);
        }

        private void comboBox_B_TYPE_SelectionChangeCommitted(object sender, EventArgs e)
        {
            uint baseaddr = (uint)(this.numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
            // The item order is the register encoding: 0 Data = Address, 1 PRBS7, 2 PRBS23, 3
            // PRBS31. This event fires only on a user choice, so it needs no FormLoading check.
            device.WriteRegister(baseaddr | FPGARegisterMap.DDR.B_TYPE.Address, (uint)(this.comboBox_B_TYPE.SelectedIndex));
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Writes 0xAA to the global SOFT_RESET register, which is not offset by any module
            // base.
            device.WriteRegister(FPGARegisterMap.SOFT_RESET.Address, 0xAA);
        }

        private void comboBox_ReadSODIMM_SelectionChangeCommitted(object sender, EventArgs e)
        {
            uint baseaddr = (uint)(this.numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
            // Writes index 0 or 1 to the read-DMA memory select of the currently selected FMC
            // module.
            device.WriteRegister(baseaddr | FPGARegisterMap.FMC_JESD204.RDMA_MEM_SELECT.Address, (uint)this.comboBox_ReadSODIMM.SelectedIndex);
        }

        private void comboBox_WriteSODIMM_SelectionChangeCommitted(object sender, EventArgs e)
        {
            uint baseaddr = (uint)(this.numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
            // Writes index 0 or 1 to the write-DMA memory select of the currently selected FMC
            // module.
            device.WriteRegister(baseaddr | FPGARegisterMap.FMC_JESD204.WDMA_MEM_SELECT.Address, (uint)this.comboBox_WriteSODIMM.SelectedIndex);
        }

    }
}
