/*
 * Provides a Windows Forms window for inspecting and setting one of two JESD204 register blocks of
 * an ADS7-series device, chosen by the base address 768 or 1024 passed as fmc_select. The
 * constructor wraps both blocks in paged register accessors. The paged read and write helpers pick
 * the accessor that matches fmcSelect, turn an absolute register address into an offset from that
 * base, and use the page shown in the framer page box. On load the registers are read once, the
 * refresh timer is enabled, and a grid of clickable labels is built in the lane mapping table;
 * clicking a cell marks it and writes the cell's column index into that row's transmit mux
 * register.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

namespace DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.ADS7Vx
{
    public partial class Form_XilinxJESD204debug : Form
    {

        /// <summary>
        /// Every direct register write in this form goes through this device, and its IO factory
        /// supplies the raw accessors that the constructor wraps.
        /// </summary>
        private Ads7SeriesDevice device = null;
        /// <summary>
        /// Created on load, one for each of the eight table rows below the header row, and placed
        /// in column 0.
        /// </summary>
        private Label[] rowLabels;
        /// <summary>
        /// Jagged grid indexed [row - 1][column - 1] relative to the table, so table row 1, column
        /// 1 is crossbarMatrix[0][0]; a cell whose Text is "X" is the selected lane for its row.
        /// </summary>
        private Label[][] crossbarMatrix;
        /// <summary>
        /// Paged accessor for the block at base 768, used while fmcSelect equals 768.
        /// </summary>
        private Ads7FpgaPagedRegIo jesd2041PagedRegs;
        /// <summary>
        /// Paged accessor for the block at base 1024, used for any fmcSelect other than 768.
        /// </summary>
        private Ads7FpgaPagedRegIo jesd2042PagedRegs;

        private System.ComponentModel.IContainer components;
        private GroupBox groupBox2;
        private CheckBox checkBox_ENB_TX;
        private CheckBox checkBox_ENB_RX;
        private CheckBox checkBox_SYNCI;
        private CheckBox checkBox_SYNCI_LO_STKY;
        private CheckBox checkBox_SYNCO;
        private CheckBox checkBox_SYNCI_HI_STKY;
        private CheckBox checkBox_SYNCO_HI_STKY;
        private CheckBox checkBox_SYNCO_LO_STKY;
        private Timer timer_refresh;
        private CheckBox checkBox_RX_RESET_DONE;
        private CheckBox checkBox_TX_RESET_DONE;
        private Label label1;
        private ComboBox comboBox_GT_Lback;
        private GroupBox groupBox4;
        private Button button_DRP_Write;
        private Button button_DRP_Read;
        private Label label3;
        private NumericUpDown numericUpDown_DRP_Data;
        private Label label2;
        private NumericUpDown numericUpDown_DRP_ADDR;
        private CheckBox checkBox_FRM_ERR_STKY_0;
        private CheckBox checkBox_FRM_ERR_STKY_1;
        private CheckBox checkBox_FRM_ERR_STKY_2;
        private CheckBox checkBox_FRM_ERR_STKY_3;
        private CheckBox checkBox_FRM_ERR_STKY_4;
        private CheckBox checkBox_FRM_ERR_STKY_5;
        private CheckBox checkBox_FRM_ERR_STKY_6;
        private CheckBox checkBox_FRM_ERR_STKY_7;
        private Label label5;
        private CheckBox checkBox_ENB_SYNCO;
        private CheckBox checkBox_ENB_SYSREF;
        private CheckBox checkBox_SYSREF_TOGGLE;
        private NumericUpDown numericUpDown_REG_LIU;
        private Label label6;
        private CheckBox checkBox_TXPOL_0;
        private CheckBox checkBox_TXPOL_1;
        private CheckBox checkBox_TXPOL_2;
        private CheckBox checkBox_TXPOL_3;
        private CheckBox checkBox_TXPOL_4;
        private CheckBox checkBox_TXPOL_5;
        private CheckBox checkBox_TXPOL_6;
        private CheckBox checkBox_TXPOL_7;
        private Label label7;
        private NumericUpDown numericUpDown_REG_TXPOST;
        private Label label8;
        private Label label9;
        private NumericUpDown numericUpDown_REG_TXPRE;
        private Label label10;
        private NumericUpDown numericUpDown_REG_TDCTL;
        private CheckBox checkBox_RXPOL_0;
        private CheckBox checkBox_RXPOL_1;
        private CheckBox checkBox_RXPOL_2;
        private CheckBox checkBox_RXPOL_3;
        private CheckBox checkBox_RXPOL_4;
        private CheckBox checkBox_RXPOL_5;
        private CheckBox checkBox_RXPOL_6;
        private CheckBox checkBox_RXPOL_7;
        private Label label11;
        private ComboBox comboBox_REG_PRBS;
        private Label label12;
        private CheckBox checkBox_PERR_0;
        private CheckBox checkBox_PERR_1;
        private CheckBox checkBox_PERR_2;
        private CheckBox checkBox_PERR_3;
        private CheckBox checkBox_PERR_4;
        private CheckBox checkBox_PERR_5;
        private CheckBox checkBox_PERR_6;
        private CheckBox checkBox_PERR_7;
        private Label label13;
        private CheckBox checkBox_CS_ALL;
        private CheckBox checkBox_SYSREF_ALWAYS;
        private CheckBox checkBox_SUP_LSYNC;
        private CheckBox checkBox_DIS_ERR_RPTING;
        private Label label14;
        private NumericUpDown numericUpDown_REG_MFRM;
        private NumericUpDown numericUpDown_F;
        private Label label15;
        private NumericUpDown numericUpDown_K;
        private Label label16;
        private CheckBox checkBox_SCR;
        private NumericUpDown numericUpDown_N;
        private Label label17;
        private NumericUpDown numericUpDown_Np;
        private Label label18;
        private Label label19;
        private NumericUpDown numericUpDown_M;
        private NumericUpDown numericUpDown_CS;
        private Label label20;
        private NumericUpDown numericUpDown_S;
        private Label label21;
        private NumericUpDown numericUpDown_CF;
        private Label label22;
        private CheckBox checkBox_HD;
        private Label label23;
        private ComboBox comboBox_REG_TEST;
        private Label label24;
        private NumericUpDown numericUpDown_DID;
        private Label label25;
        private NumericUpDown numericUpDown_BID;
        private ComboBox comboBox_DRPTarget;
        private Label label4;
        private NumericUpDown numericUpDown_SREF_LOC;
        private Label label26;
        private NumericUpDown numericUpDown_SYNC_LOC;
        private Label label27;
        private CheckBox checkBox_TXPOL_9;
        private CheckBox checkBox_TXPOL_8;
        private CheckBox checkBox_RXPOL_9;
        private CheckBox checkBox_RXPOL_8;
        private CheckBox checkBox_PERR_8;
        private CheckBox checkBox_PERR_9;
        private Label label28;
        private Button button_readDRPtoFile;
        private NumericUpDown numericUpDown_framerPage;
        private NumericUpDown numericUpDown_framerCount;
        private Label label30;
        private TableLayoutPanel tableLayoutPanel1;
        private TabControl tabControl1;
        private TabPage tabPage_transceivers;
        private TabPage tabPage_framers;
        private TabPage tabPage_laneMapping;
        private Label label39;
        private Label label38;
        private Label label37;
        private Label label36;
        private Label label35;
        private Label label34;
        private Label label33;
        private Label label31;
        private Label label41;
        private Label label42;
        private Label label32;
        private ComboBox comboBox_transportLayerMode;
        private CheckBox checkBox_SYSREF_RESYNC;
        private NumericUpDown numericUpDown_SUBCLASS;
        private Label label40;
        private GroupBox groupBox1;
        private CheckBox checkBox_QPLL_RESET;
        private CheckBox checkBox_QPLL_LOCK_LO;
        private CheckBox checkBox_QPLL_LOCK_HI;
        private CheckBox checkBox_QPLL_REFLOST;
        private CheckBox checkBox_QPLL_REFLOST_LO;
        private CheckBox checkBox_QPLL_REFLOST_HI;
        private CheckBox checkBox_QPLL_LOCK;
        private ComboBox comboBox_QPLL_REF1;
        private Label label43;
        private GroupBox groupBox3;
        private ComboBox comboBox_CPLL_REF1;
        private Label label44;
        private CheckBox checkBox_CPLL_LOCK;
        private CheckBox checkBox_CPLL_LOCK_LO;
        private CheckBox checkBox_CPLL_LOCK_HI;
        private CheckBox checkBox_CPLL_REFLOST;
        private CheckBox checkBox_CPLL_REFLOST_LO;
        private CheckBox checkBox_CPLL_REFLOST_HI;
        private CheckBox checkBox_CPLL_RESET;
        private GroupBox groupBox6;
        private GroupBox groupBox5;
        private CheckBox checkBox_TX_RSTDONE_LO;
        private CheckBox checkBox_TX_RSTDONE_HI;
        private ComboBox comboBox_TX_QPLL;
        private Label label45;
        private ComboBox comboBox_RX_QPLL;
        private Label label46;
        private CheckBox checkBox_RX_RSTDONE_LO;
        private CheckBox checkBox_RX_RSTDONE_HI;
        private Label label29;
        private Label label48;
        private Label label47;
        private TextBox textBox_TX_CNTR;
        private TextBox textBox_RX_CNTR;
        private TextBox textBox_CPLL_CNTR;
        private TextBox textBox_QPLL_CNTR;

        private Object lockObject = new Object();
        /// <summary>
        /// Base address of the active block; the constructor replaces this default. It is compared
        /// with 768 to choose an accessor and is ORed into the crossbar mux addresses.
        /// </summary>
        private UInt32 fmcSelect = 768u;
        /// <summary>
        /// Stays true while the initial RefreshRegisters in Load runs and is cleared right after
        /// it.
        /// </summary>
        private bool formLoading = true;

        internal Form_XilinxJESD204debug(Ads7SeriesDevice device, UInt32 fmc_select)
        {
            this.device = device;
            this.fmcSelect = fmc_select;

            // Both accessors are created whatever fmc_select is, but the paged helpers use only
            // the one that matches fmcSelect.
            IAds7FpgaRegIo io1 = this.device.Ads7SeriesIoFactory.CreateRegIo(768u);
            IAds7FpgaRegIo io2 = this.device.Ads7SeriesIoFactory.CreateRegIo(1024u);

            jesd2041PagedRegs = new Ads7FpgaPagedRegIo(io1);
            jesd2042PagedRegs = new Ads7FpgaPagedRegIo(io2);

            // The device, fmcSelect and both accessors are assigned before this call, so they are
            // ready by the time Load runs.
            InitializeComponent();
        }

        private void Form_JESD204debug_Load(object sender, EventArgs e)
        {
            // The first read runs while formLoading is still true; the flag is cleared and the
            // timer enabled only after it returns.
            this.RefreshRegisters();
            this.formLoading = false;
            this.timer_refresh.Enabled = true;

            // prepare the row label objects and hook them up to the panel
            this.rowLabels = new Label[8];
            // The count is fixed at eight here, while the crossbar grid below takes its size from
            // the table's RowCount.
            for (int rowIdx = 0; rowIdx < this.rowLabels.Length; ++rowIdx)
            {
                this.rowLabels[rowIdx] = new Label();
                this.rowLabels[rowIdx].TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                this.tableLayoutPanel1.Controls.Add(this.rowLabels[rowIdx], 0, rowIdx + 1);      // reserve 1st row for column labels
                this.rowLabels[rowIdx].Dock = System.Windows.Forms.DockStyle.Fill;
            }


            // create the crossbar matrix and add to panel
            this.crossbarMatrix = new Label[this.tableLayoutPanel1.RowCount - 1][];
            for (int rowIdx = 1; rowIdx < this.tableLayoutPanel1.RowCount; ++rowIdx)
            {
                this.crossbarMatrix[rowIdx - 1] = new Label[this.tableLayoutPanel1.ColumnCount - 1];
                // colIdx runs from 1 to Length, so each cell sits in table column colIdx, one to
                // the right of its array index.
                for (int colIdx = 1; colIdx < this.crossbarMatrix[rowIdx - 1].Length + 1; ++colIdx)
                {
                    Label newLabel = new Label();
                    this.crossbarMatrix[rowIdx - 1][colIdx - 1] = newLabel;
                    newLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    newLabel.Font = new Font(newLabel.Font.Name, 22, newLabel.Font.Style, newLabel.Font.Unit);
                    // All cells share one click handler, which finds the clicked cell's row and
                    // column from the table rather than from the array.
                    newLabel.Click += new System.EventHandler(this.CrossbarMatrix_Click);
                    this.tableLayoutPanel1.Controls.Add(newLabel, colIdx, rowIdx);

                    newLabel.Dock = System.Windows.Forms.DockStyle.Fill;
                }
            }
        }

        /// <summary>
        /// Each row is handled on its own: after a click, exactly one cell in that row holds "X",
        /// and the same column may be marked in several rows.
        /// </summary>
        private void CrossbarMatrix_Click(object sender, EventArgs e)
        {
            // ignore the event if the label was already marked with an X
            if (string.IsNullOrEmpty(((Label)sender).Text) == false)
            {
                // Clicking the cell that is already selected changes nothing and writes no
                // register.
                return;
            }

            // The position is relative to the table, which has the header row and label column,
            // hence the - 1 offsets below.
            TableLayoutPanelCellPosition pos = this.tableLayoutPanel1.GetPositionFromControl((Label)sender);
            ((Label)sender).Text = "X";

            // update the mux to the selected lane
            for (int colIdx = 0; colIdx < this.crossbarMatrix[pos.Row - 1].Length; ++colIdx)
            {
                // Every other cell in the same row is cleared, but no other row is touched.
                if (colIdx != pos.Column - 1)
                {
                    this.crossbarMatrix[pos.Row - 1][colIdx].Text = string.Empty;
                }
            }

            // Because + binds tighter than |, the address is fmcSelect | (TXMUX_0.Address + row
            // index). For example, clicking table row 3, column 5 writes 4 to TXMUX_0.Address + 2,
            // ORed with fmcSelect.
            device.WriteRegister((uint)(fmcSelect | FPGARegisterMap.FMC_JESD204.TXMUX_0.Address + (pos.Row - 1)), (uint)(pos.Column - 1));
        }

        private void WritePagedRegister(uint reg, UInt32 val)
        {
            // The page box counts from one, so a value of 1 selects page 0.
            int page = (int)this.numericUpDown_framerPage.Value - 1;

            // reg is an absolute address and must be at or above the chosen base, because uint
            // subtraction below the base wraps around.
            if (fmcSelect == 768u)
            {
                // Subtracting the base gives the offset within the block, so 0x305 becomes 5. The
                // cast keeps only the low 8 bits of val, so 0x1A5 is written as 0xA5.
                this.jesd2041PagedRegs.WriteRegister(page, reg - 768u, (byte)val);
            }
            else
            {
                // Any fmcSelect other than 768 goes to the block at base 1024.
                this.jesd2042PagedRegs.WriteRegister(page, reg - 1024u, (byte)val);
            }
        }

        /// <summary>
        /// Uses the same page and base selection as WritePagedRegister and returns the accessor's
        /// value as an int.
        /// </summary>
        private int ReadPagedRegister(uint reg)
        {
            int page = (int)this.numericUpDown_framerPage.Value - 1;

            if (fmcSelect == 768u)
            {
                return this.jesd2041PagedRegs.ReadRegister(page, reg - 768u);
            }
            else
            {
                // As with writes, a reg below 1024 wraps in the uint subtraction, so callers pass
                // absolute addresses within this block.
                return this.jesd2042PagedRegs.ReadRegister(page, reg - 1024u);
            }
        }
    }
}
