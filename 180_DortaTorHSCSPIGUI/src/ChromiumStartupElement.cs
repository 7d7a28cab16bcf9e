/*
 * A Windows Forms control that collects a DAC setup (link count, JESD mode, subclass 1,
 * interpolation, DAC PLL, reference and input clock, DAC rate) and turns it into register writes
 * on the board's DAC chip and, for one of its two buttons, on the AD9516 clock chip. The
 * constructor loads a tab-separated PLL lookup table into refFreqList, which configureDACpll later
 * searches through getPLLData. A button press derives JESD rates, rejects a PLL input clock that
 * is too slow, then runs setUpAd9516 before configureAD9144. configureAD9144 finishes with a sync
 * and LMFC routine chosen by a readback of DAC register 0x06.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.UI;
using System.Drawing;
using System.Collections.Generic;
using DortaTor.HSC.SPI.Backend;

namespace DortaTor.HSC.SPI.GUI
{
    /// <summary>
    /// Holds the quick-configure controls and two chip handles; refFreqList is filled only by
    /// CreateLookup in the constructor and is only read afterwards.
    /// </summary>
    public class ChromiumStartupElement : UIElement
    {
        /// <summary>
        /// One row of the PLL lookup table, filled by CreateLookup in column order (column 0, then
        /// 2, 3, 5 to 17; columns 1 and 4 become dictionary keys instead). configureDACpll reads
        /// the loop, charge pump, VCO and varactor fields; band, loopBW, index and vcoKv are stored
        /// but not read in this class.
        /// </summary>
        private struct PLLValues
        {
            public Int16 band { get; set; }
            public int loopBW { get; set; }
            public byte index { get; set; }
            public int vcoKv { get; set; }
            public byte vcoOut { get; set; }
            public byte vcoVaractor { get; set; }
            public byte vcoBiasRef { get; set; }
            public byte vcoBiasTcf { get; set; }
            public byte vcoCalOffset { get; set; }
            public byte varactorReference { get; set; }
            public byte cpCurrent { get; set; }
            public byte loopC2 { get; set; }
            public byte loopC1 { get; set; }
            public byte loopR1 { get; set; }
            public byte loopC3 { get; set; }
            public byte loopR3 { get; set; }
            /// <summary>
            /// Arguments arrive in the same order as the table columns listed in CreateLookup, so
            /// reordering parameters here means reordering the parse call too.
            /// </summary>
            internal PLLValues(Int16 band, int loopBW, byte index, int vcoKv, byte vcoOut, byte vcoVaractor,
                byte vcoBiasRef, byte vcoBiasTcf, byte vcoCalOffset, byte varactorReference,
                byte cpCurrent, byte loopC2, byte loopC1, byte loopR1, byte loopC3, byte loopR3)
            {
                this.band = band;
                this.loopBW = loopBW;
                this.index = index;
                this.vcoKv = vcoKv;
                this.vcoOut = vcoOut;
                this.vcoVaractor = vcoVaractor;
                this.vcoBiasRef = vcoBiasRef;
                this.vcoBiasTcf = vcoBiasTcf;
                this.vcoCalOffset = vcoCalOffset;
                this.varactorReference = varactorReference;
                this.cpCurrent = cpCurrent;
                this.loopC2 = loopC2;
                this.loopC1 = loopC1;
                this.loopR1 = loopR1;
                this.loopC3 = loopC3;
                this.loopR3 = loopR3;
            }
        }

        /// <summary>
        /// Two-level PLL table: outer key is the reference frequency from column 1, inner sorted
        /// key is the VCO frequency from column 4. SortedList.Add throws on a repeated VCO
        /// frequency under the same reference, which CreateLookup's catch turns into a message and
        /// stops loading later rows.
        /// </summary>
        SortedDictionary<int, SortedList<long, PLLValues>> refFreqList = new SortedDictionary<int, SortedList<long, PLLValues>>();
    
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox comboBoxDualLink;
        private System.Windows.Forms.Label labelDualLink;
        private System.Windows.Forms.ComboBox comboBoxJESD;
        private System.Windows.Forms.Label labelJESDMode;
        private System.Windows.Forms.CheckBox checkBoxSubclass;
        private System.Windows.Forms.ComboBox comboBoxInterp;
        private System.Windows.Forms.Label labelInterpolation;
        private System.Windows.Forms.CheckBox checkBoxPLL;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEditrefClk;
        private System.Windows.Forms.Label labelRefClk;
        private NationalInstruments.UI.WindowsForms.NumericEdit Fin;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEditFDAC;
        private System.Windows.Forms.Label labelFDAC;
        private System.Windows.Forms.Button DacAndClock;
        /// <summary>
        /// DAC chip taken from the constructor's parameter; every DAC register write and readback
        /// in this class goes through it.
        /// </summary>
        readonly Chip c;
        private Label label1;
        /// <summary>
        /// Clock chip looked up by name on the same board; only setUpAd9516 writes to it.
        /// </summary>
        readonly Chip ad9516;
        private System.Windows.Forms.Button DacOnly;

        /// <summary>
        /// Per JESD mode (keys 0 to 10 only), five bytes that configureJESDmode reads as I, M, L,
        /// K, F in that order; configureAD9144 also uses the first byte for its lane mask. The last
        /// byte is 32 for modes 0, 4, 8 and 9 and 16 otherwise, the same split configureAD9144 uses
        /// for k. A mode outside 0 to 10 makes the indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<Int16, byte[]> ModeDict = new Dictionary<Int16, byte[]> { 
            { 0,new byte[]{8,4,1,1,32} }, { 1, new byte[]{ 8, 4, 2, 2, 16 } },{ 2, new byte[]{ 4, 4, 2, 1, 16 } },{ 3, new byte[]{ 2, 4, 4, 1, 16 } },{ 4, new byte[]{ 4, 2, 1, 1, 32 } },
            { 5, new byte[]{ 4, 2, 2, 2, 16 } },{ 6, new byte[]{ 2, 2, 2, 1, 16 } },{ 7, new byte[]{ 1, 2, 4, 1, 16 } },{ 8, new byte[]{ 4, 1, 1, 2, 32 } },
            { 9, new byte[]{ 2, 1, 1, 1, 32 } },{ 10, new byte[]{ 1, 1, 2, 1, 16 } } };

        // constructor
        public ChromiumStartupElement(Parameter parameter, System.Drawing.Point p, System.Drawing.Size s, Color cl)
        {
            // The DAC chip and its board come from the parameter; the board name chosen here
            // drives most register variants below.
            c = parameter.Chip;

            ad9516 = c.Board.GetChip("AD9516");

            this.Size = s;
            this.Location = p;
            // set background colour to whatever the HSC background colour is
            DefBackColor = cl;
            // This is a static Control property, so it turns on cross-thread call checks for every
            // control in the process, not just this one.
            CheckForIllegalCrossThreadCalls = true;
            // Must run before any control field is touched, since the fields below are created
            // there and the link combo box's change handler is wired there.
            InitializeComponent();
            // we can now set format options for the GUI controls
            groupBox1.ForeColor = Color.White;
            // The file name is relative, so it is resolved against the current working directory;
            // a missing or malformed file only shows a message and leaves the table empty or
            // partly filled.
            CreateLookup("AD9144PLL_LookupTable.txt");

            // On AD9152 boards only single link is offered, and setting SelectedItem fires
            // comboBoxDualLink_SelectedIndexChanged, which fills the JESD list at once. On other
            // boards nothing is preselected, so the JESD list stays empty until a link count is
            // picked.
            if (c.Board.Name.Contains("AD9152"))
            {
                comboBoxDualLink.Items.Add("single link");
                comboBoxDualLink.SelectedItem = "single link";
            }
            else
                comboBoxDualLink.Items.AddRange(new object[] {
                "single link",
                "dual link"});

            // AD80314 boards are fixed at interpolation 2 and the control is locked so the user
            // cannot change it.
            if (c.Board.Name.Contains("AD80314"))
            {
                comboBoxInterp.SelectedItem = "2";
                comboBoxInterp.Enabled = false;
            }

        }

        // Here we want to handle the event triggered by the start-up button being pressed
        void button_Click(object sender, System.EventArgs e)
        {
            // Nothing is configured until a JESD mode and an interpolation are selected.
            if (comboBoxJESD.SelectedItem == null || comboBoxInterp.SelectedItem == null)
                return;
            // The mode number is the item's stored value, which is what the register code and
            // ModeDict lookups use, rather than the displayed text.
            Int16 JESDMode = ((ComboBoxItem)comboBoxJESD.SelectedItem).getValue();

            double FDac = numericEditFDAC.Value;
            double refClk = numericEditrefClk.Value;
            double fin = Fin.Value;
            // The interpolation items are the strings "1", "2", "4" and "8", which Convert.ToByte
            // parses.
            byte interp = Convert.ToByte(comboBoxInterp.SelectedItem);
            bool pll = checkBoxPLL.Checked;
            bool subclass1 = checkBoxSubclass.Checked;
            // Link count is read from the visible text, so it depends on the exact wording of the
            // combo box items.
            bool dualLink = comboBoxDualLink.Text == "dual link" ? true : false;

            // F, S, Pclk and Bitrate are computed once here and passed on to the clock and DAC
            // set-up.
            JesdParams j = getJesdParams(JESDMode, FDac, interp);

            // With no input clock entered, the reference clock is taken as the input clock; the
            // Fin control is only enabled while the PLL box is checked.
            if (fin == 0)
                fin = refClk;

            // With the PLL on, the input clock must be at least twice Pclk. For example mode 0
            // (F=1, S=1) at FDac 1.5 GHz and interpolation 1 gives Pclk 375 MHz, so Fin below 750
            // MHz is highlighted yellow, a message is shown and nothing is written to either chip.
            if (pll & (2 * j.Pclk > fin))
            {
                Fin.BackColor = Color.Yellow;

                string text1 = "The ixnebex needs a clock of at least " + Convert.ToString((2 * j.Pclk) / 1e6) + "MHz.";
                string text2 = "\nYou must feed a clock of " + Convert.ToString((2 * j.Pclk) / 1e6) + "MHz to J1  and";
                string text3 = "\nrecord this value in the 'Fin' field";

                string caption = "IXNEBEX clock error";
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                DialogResult result;

                // Displays the MessageBox.
                result = MessageBox.Show(text1 + text2 + text3, caption, buttons);

                return;
            }
            else
                Fin.BackColor = Color.White;

            // The clock chip is set up only when the sending button's Name contains "Clock"
            // (DacAndClock); DacOnly skips it, so renaming the buttons changes which one programs
            // the AD9516.
            if (((System.Windows.Forms.Button)sender).Name.Contains("Clock"))
                setUpAd9516(j.F, j.S, interp, FDac, refClk, fin, pll);

            // The DAC is configured on both buttons and after the clock chip, so it starts from
            // the new clocks when both are set up.
            configureAD9144(JESDMode, FDac, refClk, interp, pll, subclass1, dualLink, j.F, j.Bitrate);
        }

        /// <summary>
        /// Uses its own mode table of F and S, not the field ModeDict. Pclk is FDac times F over
        /// interp times S times 4, and Bitrate is 40 times Pclk. For mode 4 (F=1, S=1) at 1 GHz
        /// with interpolation 2, Pclk is 1e9/8 = 125 MHz and Bitrate 5 Gbps. An unknown mode throws
        /// KeyNotFoundException.
        /// </summary>
        private static JesdParams getJesdParams(Int16 JESDMode, double FDac, byte interp)
        {
            Dictionary<Int16, byte[]> ModeDict = new Dictionary<Int16, byte[]> { 
             { 0,new byte[]{1,1}}, { 1, new byte[]{ 2, 2 } },{ 2, new byte[]{ 2, 1 } },{ 3, new byte[]{ 4, 1 } },{ 4, new byte[]{ 1, 1 } },
            { 5, new byte[]{ 2, 2 } },{ 6, new byte[]{ 2, 1 } },{ 7, new byte[]{ 4, 1 } },{ 8, new byte[]{ 1, 2 } },
            { 9, new byte[]{ 1, 1} },{ 10, new byte[]{  2, 1 } } };

            JesdParams j = new JesdParams();

            j.F = ModeDict[JESDMode][0];
            j.S = ModeDict[JESDMode][1];
            j.Pclk = (FDac * j.F) / (interp * j.S * 4);
            j.Bitrate = j.Pclk * 40;

            return j;
        }

        /// <summary>
        /// Resets the DAC, writes a board-specific block of settings, then interpolation, PLL,
        /// lanes, JESD link parameters, lane equalization and finally sync and LMFC alignment. The
        /// order of these steps follows the calls below, and ReadAllRegisters runs last.
        /// </summary>
        private void configureAD9144(Int16 JESDMode, double FDac, double refClk, byte interp, bool pll, bool subclass1, bool dualLink, byte f, double bitrate)
        {
            // Soft reset and then normal operation
            c.WriteAddress(0x00, 129);
            // The second write follows the reset write at the same address, so the chip is out of
            // reset before any other setting.
            c.WriteAddress(0x00, 60);
            // This readback is kept for the whole method: zero selects the third settings block
            // below and the syncOld/lmfcOld path at the end, nonzero selects lmfcNew.
            ushort AD9154 = c.ReadAddress(0x06);
            // Write initial settings
            c.WriteAddress(0x11, 0x00);

            // Board-name checks run before the readback checks, so AD9152 and AD9154 boards get
            // their own blocks whatever 0x06 returns.
            if (c.Board.Name.Contains("AD9154"))
                c.WriteAddress(0x80, 0x04);
            else
                c.WriteAddress(0x80, 0x00);
            // The same subclass flag also drives configureJESDmode and the LMFC routines, so 0x81
            // and those must agree.
            if (subclass1)
                c.WriteAddress(0x81, 0x00);
            else
                c.WriteAddress(0x81, 0x10);
            // Exactly one of these four blocks runs: AD9152 by name, AD9154 by name, otherwise the
            // 0x06 readback decides between the zero and nonzero blocks.
            if (c.Board.Name.Contains("AD9152"))
            {
                c.WriteAddress(0x1A0, 0x01);
                c.WriteAddress(0x1DB, 0x0F);
                c.WriteAddress(0x1DC, 0x10);
                c.WriteAddress(0x1D3, 0x06);
                c.WriteAddress(0x1D4, 0x0D);
                c.WriteAddress(0x1D8, 0xB0);
                c.WriteAddress(0x1DA, 0x40);
                c.WriteAddress(0x2A6, 0x08);
                c.WriteAddress(0x248, 0xAA);
                c.WriteAddress(0x291, 0x49);
                c.WriteAddress(0x232, 0x0F);
                c.WriteAddress(0x2AA, 0xB7);
                c.WriteAddress(0x2AB, 0x87);
                
            }
            else if (c.Board.Name.Contains("AD9154"))
            {
                c.WriteAddress(0x4F, 0);
                c.WriteAddress(0x1C1, 36);
                c.WriteAddress(0x1C3, 31);
                c.WriteAddress(0x1C4, 0x73);
                c.WriteAddress(0x1CD, 8);
                c.WriteAddress(0x1D1, 0x01);
                c.WriteAddress(0x1E1, 0x01);
                c.WriteAddress(0x294, 0xA0);
                c.WriteAddress(0x29C, 36);
                c.WriteAddress(0x29F, 0x73);
                c.WriteAddress(0x12D, 139);
                c.WriteAddress(0x146, 0x01);
                c.WriteAddress(0x333, 0x01);

                c.WriteAddress(0x284, 98);
                c.WriteAddress(0x285, 201);
                c.WriteAddress(0x286, 14);
                c.WriteAddress(0x287, 18);
                c.WriteAddress(0x28A, 123);
                c.WriteAddress(0x28B, 0);

                c.WriteAddress(0x290, 137);
                c.WriteAddress(0x291, 76);
                c.WriteAddress(0x294, 36);
                c.WriteAddress(0x296, 27);
                c.WriteAddress(0x297, 13);
                c.WriteAddress(0x299, 2);
                c.WriteAddress(0x29A, 142);
                c.WriteAddress(0x29C, 42);
                c.WriteAddress(0x29F, 126);
                c.WriteAddress(0x2A0, 6);
            }
            else if (AD9154 == 0)
            {
                c.WriteAddress(0x1C6, 0x02);
                c.WriteAddress(0x1DD, 0xDA);
                c.WriteAddress(0x1D9, 27);
                c.WriteAddress(0x1DA, 27);
                c.WriteAddress(0x1DB, 27);
                c.WriteAddress(0x1DC, 27);
                c.WriteAddress(0x268, 0x62);
                c.WriteAddress(0x218, 0x1);
                c.WriteAddress(0x28F, 0x3C);
                c.WriteAddress(0x290, 0x83);
                c.WriteAddress(0x291, 0x46);
                c.WriteAddress(0x29A, 0xFE);
                c.WriteAddress(0x29B, 0x0E);
                c.WriteAddress(0x20B, 0x1C);
                c.WriteAddress(0x2A4, 0x4B);
                c.WriteAddress(0x23A, 0x01);
                c.WriteAddress(0x23C, 0x09);
                c.WriteAddress(0x111, 32);
            }
            else
            {
                c.WriteAddress(0x12D, 139);
                c.WriteAddress(0x146, 0x01);
                c.WriteAddress(0x2A4, 255);
                c.WriteAddress(0x232, 255);
                c.WriteAddress(0x289, 4);
                c.WriteAddress(0x291, 0x49);
                c.WriteAddress(0x2AA, 183);
                c.WriteAddress(0x2AB, 135);
                c.WriteAddress(0x2B1, 183);
                c.WriteAddress(0x2B2, 135);
                c.WriteAddress(0x294, 160);
                c.WriteAddress(0x1C4, 0x73);
                c.WriteAddress(0x29C, 36);
                c.WriteAddress(0x29F, 0x73);
                c.WriteAddress(0x333, 0x01);
            }

            // Configure interpolation mode
            if (interp == 1)
                c.WriteAddress(0x112, 0x00);
            else if (interp == 2)
                c.WriteAddress(0x112, 0x01);
            else if (interp == 4)
            {
                // For interpolation 4 and 8 the AD9152 uses a code one lower than the other parts;
                // any other interpolation value leaves 0x112 unwritten.
                if (c.Board.Name.Contains("AD9152"))
                    c.WriteAddress(0x112, 0x02);
                else
                    c.WriteAddress(0x112, 0x03);
            }
            else if (interp == 8)
            {
                if (c.Board.Name.Contains("AD9152"))
                    c.WriteAddress(0x112, 0x03);
                else
                    c.WriteAddress(0x112, 0x04);
            }

            // The DAC PLL is set before the lanes are powered and the JESD link is configured;
            // refClk is only used when the PLL is on.
            if (pll)
                configureDACpll(refClk, FDac);

            // power up lanes
            c.WriteAddress(0x200, 0);

            // Link parameters are written per link; see configureJESDmode for the register values.
            configureJESDmode(dualLink, JESDMode, subclass1);
            // power up io
            c.WriteAddress(0x2A7, 0x01);
            // for the AD9152 this is an unused setting
            if (!c.Board.Name.Contains("AD9152"))
                c.WriteAddress(0x2AE, 0x01);

            // lane equalization
            UInt16 e = 8;
            // Equalization depends on the lane rate: above 1.5 and below 2.95 Gbps writes 10 to
            // 0x230 and 6 to 0x289; up to 6.25 Gbps (including 1.5 Gbps and below) writes 8 and 5;
            // below 12.5 Gbps writes 40 and 4; 12.5 Gbps or more keeps 8 and 4. For the 5 Gbps
            // example above, 0x230 gets 8 and 0x289 gets 5.
            byte i = 0;
            byte j = 0;
            if ((bitrate > 1.5e9) & (bitrate < 2.95e9))
            {
                i = 2;
                j = 2;
            }
            else if (bitrate < 6.25e9)
            {
                i = 0;
                j = 1;
            }
            else if (bitrate < 12.5e9)
            {
                e = (UInt16)(e + 32);
                i = 0;
                j = 0;
            }
            c.WriteAddress(0x230, (byte)(e + i));
            // 0x206 is written 0 and then 1 in that order after equalization.
            c.WriteAddress(0x206, 0);
            c.WriteAddress(0x206, 1);
            c.WriteAddress(0x289, (byte)(j + 4));

            // The write sequence to 0x280 alternates and ends on 0x01 before 0x314 is set.
            c.WriteAddress(0x280, 0x01);
            c.WriteAddress(0x280, 0x05);
            c.WriteAddress(0x280, 0x01);
            c.WriteAddress(0x280, 0x05);
            c.WriteAddress(0x280, 0x01);
            c.WriteAddress(0x314, 0x01);

            // r is a mask with the low n bits set, where n is the mode's first ModeDict byte: n=8
            // gives 255, 4 gives 15, 2 gives 3 and 1 gives 1.
            Byte n = ModeDict[JESDMode][0];
            int r = Convert.ToInt16(Math.Pow(2,n)-1);

            // FMC boards get their own 0x308 to 0x30B values; on other non-AD9152 boards these are
            // written only for single link in modes other than 0 and 1.
            if (c.Board.Name.Contains("FMC"))
            {
                if (c.Board.Name.Contains("AD9152"))
                {
                    c.WriteAddress(0x308, 0x02);
                    c.WriteAddress(0x309, 25);
                }
                else
                {
                    c.WriteAddress(0x308, 0x37);
                    c.WriteAddress(0x309, 0x25);
                    c.WriteAddress(0x30A, 0x02);
                    c.WriteAddress(0x30B, 25);
                }
            }
            else if (!c.Board.Name.Contains("AD9152") && !dualLink && JESDMode != 0 && JESDMode != 1)
            {
                c.WriteAddress(0x308, 0x2C);
                c.WriteAddress(0x309, 0x3E);
                c.WriteAddress(0x30A, 0x08);
                c.WriteAddress(0x30B, 0x1A);
            }

            // AD9152 boards never write 0x201 here.
            if (!c.Board.Name.Contains("AD9152"))
            {
                byte enabledLanes;
                // Non-FMC boards derive 0x201 from r. Single link mode 0 (r=255) gives 0xFF-255 =
                // 0; mode 2 (r=15) gives 0xFF-0xF0 = 0x0F. Dual link mode 6 (r=3) writes 0xC into
                // both nibbles, 0xCC.
                if (!c.Board.Name.Contains("FMC"))
                {
                    if (dualLink)
                        enabledLanes = (byte)((0xF - r) + ((0xF - r) << 4));
                    else
                    {
                        if (JESDMode == 0 || JESDMode == 1)
                            enabledLanes = (byte)(0xFF - r);
                        else
                            enabledLanes = (byte)(0xFF - (r << 4));
                    }
                    c.WriteAddress(0x201, enabledLanes);
                }
                else
                {
                    // FMC boards use fixed values per part and mode; a mode not listed in the
                    // matching switch leaves 0x201 unwritten.
                    if (!dualLink)
                    {
                        if (c.Board.Name.Contains("AD9144") | c.Board.Name.Contains("AD9154") | c.Board.Name.Contains("AD80314"))
                        {
                            switch (JESDMode)
                            {
                                case 0:
                                case 1:
                                    enabledLanes = 0x0;
                                    c.WriteAddress(0x201, enabledLanes);
                                    break;
                                case 2:
                                case 4:
                                case 5:
                                    enabledLanes = 0xF;
                                    c.WriteAddress(0x201, enabledLanes);
                                    break;
                                case 3:
                                case 6:
                                case 9:
                                    enabledLanes = 0x3F;
                                    c.WriteAddress(0x201, enabledLanes);
                                    break;
                                case 7:
                                case 10:
                                    enabledLanes = 0x7F;
                                    c.WriteAddress(0x201, enabledLanes);
                                    break;
                                default:
                                    break;
                            }
                        }
                        else if (c.Board.Name.Contains("AD9135") | c.Board.Name.Contains("AD9136"))
                        {
                            switch (JESDMode)
                            {
                                case 8:
                                    enabledLanes = 0x0F;
                                    c.WriteAddress(0x201, enabledLanes);
                                    break;
                                case 9:
                                    enabledLanes = 0x3F;
                                    c.WriteAddress(0x201, enabledLanes);
                                    break;
                                case 10:
                                    enabledLanes = 0x7F;
                                    c.WriteAddress(0x201, enabledLanes);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    else // dual link
                    {
                        // On FMC dual link only AD9135 and AD9136 boards write 0x201, and only for
                        // modes 11 to 13.
                        if (c.Board.Name.Contains("AD9135") || c.Board.Name.Contains("AD9136"))
                        {
                            switch (JESDMode)
                            {
                                case 11:
                                    enabledLanes = 0x0;
                                    c.WriteAddress(0x201, enabledLanes);
                                    break;
                                case 12:
                                    enabledLanes = 0xF;
                                    c.WriteAddress(0x201, enabledLanes);
                                    break;
                                case 13:
                                    enabledLanes = 0x3F;
                                    c.WriteAddress(0x201, enabledLanes);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }

            // set up the SYNC and LMFC clocks either for NEW Calibration version of IXNEBEX
            if (AD9154 == 0)
            {
                // The zero-readback path configures sync first, then LMFC alignment only for
                // subclass 1.
                syncOld(dualLink, subclass1);

                // k is 32 for modes 0, 4, 8 and 9 and 16 otherwise, matching ModeDict's fifth byte
                // for those modes; lmfcOld uses it to count LMFC steps.
                int k=16;
                switch (JESDMode)
                {
                    case 0:
                    case 4:
                    case 8:
                    case 9:
                        k = 32;
                        break;
                }

                if (subclass1)
                    lmfcOld(f, (byte)k, dualLink);
            }
            // or the CURRENT version of IXNEBEX
            else
            {
                // The nonzero-readback path writes the subclass to 0x301 and always runs lmfcNew,
                // which handles both subclasses.
                byte subclass = (subclass1 == true) ? (byte)1 : (byte)0;
                c.WriteAddress(0x301, subclass);
                lmfcNew(subclass1, dualLink, f);
            }
            // All registers are read back once configuration is complete.
            c.ReadAllRegisters();
        }


        /// <summary>
        /// Computes the DAC, ADC and PLL reference division ratios for the AD9516 and writes them
        /// as divider codes. Without the PLL, the DAC ratio is 32 times S times interp and the ADC
        /// ratio 2 times S over F times interp. With it, both are scaled by fin over FDac, and the
        /// reference ratio is fin over fref.
        /// </summary>
        private void setUpAd9516(byte f, byte s, byte interp, double FDac, double fref, double fin, bool pll)
        {
            byte dacRefClkDivIn = (byte)(32 * s);
            // For S=1 and F=1 this is 2, so with interpolation 2 and no PLL the ADC ratio is 4,
            // doubled to 8 on FMC boards.
            double adcRefClkDivIn = 2.0 * s / f;

            double[] dacDivs = new double[3];
            double[] adcDivs = new double[3];
            double[] pllRefClkDiv = new double[3];

            if (pll)
            {
                dacDivs[0] = fin / FDac * dacRefClkDivIn * interp;
                adcDivs[0] = fin / FDac * adcRefClkDivIn * interp;
                pllRefClkDiv[0] = fin / fref;
            }
            else
            {
                dacDivs[0] = dacRefClkDivIn * interp;
                adcDivs[0] = adcRefClkDivIn * interp;
                pllRefClkDiv[0] = 1;
            }

            // FMC boards double only the ADC ratio; the DAC and reference ratios are unchanged.
            if (c.Board.Name.Contains("FMC"))
                adcDivs[0] *= 2;

            // Soft Reset
            ad9516.WriteAddress(0x000, 189);
            // Normal Operation
            ad9516.WriteAddress(0x000, 153);
            // The order runs reset, normal operation, these settings, dividers, then the closing
            // writes at 0x0F2 onward.
            ad9516.WriteAddress(0x140, 0x02);
            ad9516.WriteAddress(0x141, 0x02);
            ad9516.WriteAddress(0x143, 0x02);
            ad9516.WriteAddress(0x0F1, 0x08);

            // DAC clock
            if (dacDivs[0] > 32)
            {
                // Ratios above 32 use two stages: the ratio is divided by 32 and the second
                // divider at 0x199 is set to 255. For no PLL, S=1 and interpolation 2 the ratio is
                // 64, so 64/32 = 2 gives value 0 and 0x19B gets 0.
                ad9516.WriteAddress(0x19C, 0x00);
                double cDacDiv = dacDivs[0] / 32;

                // The cast applies to (ratio - 2) before the integer halving, so fractional ratios
                // are truncated; the code is placed in both nibbles as (value << 4) + value.
                int value = (int)(cDacDiv - 2) / 2;
                int data = (value << 4) + value;
                ad9516.WriteAddress(0x19B, (uint)data);

                byte divisor = 255;
                ad9516.WriteAddress(0x199, divisor);
            }
            else if (dacDivs[0] > 1 & dacDivs[0] <= 32)
            {
                // Ratios from just above 1 to 32 use one stage: ratio 4 gives value (4-2)/2 = 1
                // and code 0x11 in 0x199.
                ad9516.WriteAddress(0x19C, 0x20);
                int value1 = (int)(dacDivs[0] - 2) / 2;
                int data1 = (value1 << 4) + value1;
                ad9516.WriteAddress(0x199, (uint)data1);
            }
            else if (dacDivs[0] == 1)
                ad9516.WriteAddress(0x19C, 0x30);

            // ADC clock
            if (adcDivs[0] > 32)
            {
                // The ADC path repeats the DAC logic on its own registers: ratio 8 gives value 3
                // and code 0x33 in 0x19E.
                ad9516.WriteAddress(0x1A1, 0x00);
                double cAdcDiv = adcDivs[0] / 32;

                int value = (int)(cAdcDiv - 2) / 2;
                int data = (value << 4) + value;
                ad9516.WriteAddress(0x1A0, (uint)data);

                byte divisor = 255;
                ad9516.WriteAddress(0x19E, divisor);
            }
            else if (adcDivs[0] > 1 & adcDivs[0] <= 32)
            {
                ad9516.WriteAddress(0x1A1, 0x20);
                int value1 = (int)(adcDivs[0] - 2) / 2;
                int data1 = (value1 << 4) + value1;
                ad9516.WriteAddress(0x19E, (uint)data1);
            }
            else if (adcDivs[0] == 1)
                ad9516.WriteAddress(0x1A1, 0x30);

            // PLL clock
            if (pllRefClkDiv[0] > 1 & pllRefClkDiv[0] <= 32)
            {
                ad9516.WriteAddress(0x191, 0x00);

                int value = (int)(pllRefClkDiv[0] - 2) / 2;
                int data = (value << 4) + value;
                ad9516.WriteAddress(0x190, (uint)data);
            }
            else if (pllRefClkDiv[0] == 1)
                ad9516.WriteAddress(0x191, 0x80);

            // The closing writes follow the dividers in the same order every time.
            ad9516.WriteAddress(0x0F2, 0x0B);
            ad9516.WriteAddress(0x0F3, 0x0B);
            ad9516.WriteAddress(0x0F4, 0x0B);
            ad9516.WriteAddress(0x0F5, 0x0B);

            ad9516.WriteAddress(0x142, 0x01);
            ad9516.WriteAddress(0x1E1, 0x01);
            ad9516.WriteAddress(0x232, 0x01);
        }


        /// <summary>
        /// Picks the reference divider, output divider and loop multiplier for the DAC PLL, then
        /// writes either fixed AD9154 loop and VCO values or values from the lookup table. It
        /// always finishes with the 0x83 write sequence.
        /// </summary>
        private void configureDACpll(double refClk, double fdac)
        {
            // VCO divider (fdac to vco clock) can be 1,2,4,8 or 16
            // The PLL counter max multiplier is 1023

            // The vco_divider value that maximises the VCO clock
            byte vco_divider = Convert.ToByte(Math.Pow(2, Math.Floor(Math.Log(refClk / 40e6, 2))));

            // check minimum PLL multiplier is 12
            if (((fdac / (refClk / vco_divider)) < 12))
            {
                Console.WriteLine("True");
                vco_divider = Convert.ToByte(vco_divider * 2);
            }
            // Guards the zero divider from refClk below 40 MHz, so the log below is always taken
            // of at least 1.
            if (vco_divider == 0)
                vco_divider = 1;
            // Set the vco divider
            byte divider = Convert.ToByte(Math.Log(vco_divider, 2d));

            // Write the value to the register
            c.WriteAddress(0x8C, divider);

            // The output divider follows the DAC rate band; below 375 MHz or at 3 GHz and above,
            // 0x8B is not written and plldiv stays 4.
            Int32 plldiv = 4;
            if (((1.5e9 <= fdac) & (fdac < 3e9)))
            {
                plldiv = 4;
                c.WriteAddress(0x8B, 0x01);
            }
            if (((750e6 <= fdac) & (fdac < 1.5e9)))
            {
                plldiv = 8;
                c.WriteAddress(0x8B, 0x02);
            }
            if (((375e6 <= fdac) & (fdac < 750e6)))
            {
                plldiv = 16;
                c.WriteAddress(0x8B, 0x03);
            }

            // With fdac 1.5 GHz, refClk 100 MHz and divider 2 this is round(1.5e9 / 100e6) = 15.
            int vco_datarate = Convert.ToInt32(Math.Round(fdac / (2 * refClk / vco_divider)));
            // The low eight bits are written to the first register...
            int register1 = vco_datarate & (0xFF);
            // and the next four bits to the second.
            int register2 = (vco_datarate & (0xF) << 8) >> 8;
            // The value is then written.
            c.WriteAddress(0x85, (UInt16)register1);
            c.WriteAddress(0x86, (UInt16)register2);

            // The filter values are read from the lookup table entry whose VCO frequency is closest to the required one.
            int dac_input_clock = Convert.ToInt32(refClk / vco_divider);
            double vco_clock_final = fdac * plldiv;

            // AD9154 Specific init
            if (c.Board.Name.Contains("AD9154"))
            {
                // AD9154 boards use fixed loop values and choose VCO settings by VCO band; the 6
                // GHz example falls in the last (lowest) band.
                c.WriteAddress(0x87, 0x62);
                c.WriteAddress(0x88, 0xC9);
                c.WriteAddress(0x89, 0x0E);
                c.WriteAddress(0x8A, 0x12);
                c.WriteAddress(0x8D, 0x7B);
                c.WriteAddress(0x1B0, 0);


                c.WriteAddress(0x1B5, 201);

                c.WriteAddress(0x1B9, 0x24);
                c.WriteAddress(0x1BC, 0x0D);
                c.WriteAddress(0x1BE, 0x02);
                c.WriteAddress(0x1BF, 0x8E);
                c.WriteAddress(0x1C0, 0x2A);

                c.WriteAddress(0x1C1, 0x2A);
                c.WriteAddress(0x1C4, 0x7E);
                c.WriteAddress(0x1C5, 0x06);

                if (vco_clock_final >= 10.7e9)
                {
                    c.WriteAddress(0x1B4, 120);
                    c.WriteAddress(0x1B6, 77);
                    c.WriteAddress(0x1BB, 4);
                }
                else if (vco_clock_final >= 8.72e9)
                {
                    c.WriteAddress(0x1B4, 96);
                    c.WriteAddress(0x1B6, 77);
                    c.WriteAddress(0x1BB, 19);
                }
                else if (vco_clock_final >= 6.85e9)
                {
                    c.WriteAddress(0x1B4, 96);
                    c.WriteAddress(0x1B6, 73);
                    c.WriteAddress(0x1BB, 19);
                }
                else
                {
                    c.WriteAddress(0x1B4, 96);
                    c.WriteAddress(0x1B6, 73);
                    c.WriteAddress(0x1BB, 21);
                }
            }
            else
            {
                // Other boards look up the row for this reference and VCO frequency and pack pairs
                // of 4-bit fields into single registers, the first field in the upper nibble.
                PLLValues p = getPLLData(dac_input_clock, (long)vco_clock_final);

                byte reg135 = (byte)((p.loopC2 << 4) + p.loopC1);
                byte reg136 = (byte)((p.loopR1 << 4) + p.loopC3);
                byte reg137 = p.loopR3;
                byte reg138 = p.cpCurrent;

                byte reg1B4 = (byte)((p.vcoCalOffset << 3));
                // The varactor and VCO output fields are added to a fixed upper bit in each
                // register.
                byte reg1B5 = (byte)(0b10000000 + p.vcoVaractor);
                byte reg1B6 = (byte)(0b01000000 + p.vcoOut);
                byte reg1BB = (byte)((p.vcoBiasTcf << 3) + p.vcoBiasRef);
                byte reg1C5 = p.varactorReference;

                c.WriteAddress(0x87, reg135);
                c.WriteAddress(0x88, reg136);
                c.WriteAddress(0x89, reg137);
                c.WriteAddress(0x8A, reg138);

                c.WriteAddress(0x1B4, reg1B4);
                c.WriteAddress(0x1B5, reg1B5);
                c.WriteAddress(0x1B6, reg1B6);
                c.WriteAddress(0x1BB, reg1BB);
                c.WriteAddress(0x1C5, reg1C5);
            }

            // The write sequence to 0x83 (0x10, 0x90, 0x10) is always last.
            c.WriteAddress(0x83, 0x10);
            c.WriteAddress(0x83, 0x90);
            c.WriteAddress(0x83, 0x10);
        }

        /// <summary>
        /// Writes the JESD link parameters from ModeDict for one link, or twice for dual link, with
        /// S and np fixed at 16. HD is set only when L is 1. Each value is written minus one except
        /// L in 0x476, and 0x45D gets a checksum built from the same fields.
        /// </summary>
        private void configureJESDmode(bool dualLink, Int16 JESDMode, bool subclass1)
        {
            Byte I = ModeDict[JESDMode][0];
            Byte M = ModeDict[JESDMode][1];
            Byte L = ModeDict[JESDMode][2];
            Byte K = ModeDict[JESDMode][3];
            Byte F = ModeDict[JESDMode][4];
            byte S = 16;
            byte np = 16;
            byte HD = 0;
            int link = 1;
            if (L == 1)
                HD = 1;
            if (dualLink)
                link = 2;

            // Dual link selects pages 8 then 12 in 0x300 (j*4 + 8); single link selects 0.
            for (int j = 0; j < link; j++)
            {
                if (dualLink)
                    c.WriteAddress(0x300, (byte)(j * 4 + 8));
                else
                    c.WriteAddress(0x300, (byte)(j * 4));
                c.WriteAddress(0x452, 0);
                // The 0x80 flag is added to I - 1; mode 0 (I=8) gives 0x87.
                c.WriteAddress(0x453, (byte)(0x80 + (I - 1)));
                c.WriteAddress(0x454, (byte)(L - 1));
                c.WriteAddress(0x476, L);
                c.WriteAddress(0x455, (byte)(F - 1));
                c.WriteAddress(0x456, (byte)(M - 1));
                c.WriteAddress(0x457, (byte)(np - 1));
                // Subclass 1 adds 0x20 to 0x458, which the checksum below adds as one more.
                if (subclass1)
                    c.WriteAddress(0x458, (byte)(0x20 + (S - 1)));
                else
                    c.WriteAddress(0x458, (byte)(S - 1));
                c.WriteAddress(0x459, (byte)(0x20 + (K - 1)));
                c.WriteAddress(0x45A, (byte)(HD * 128));
                // The sum includes the constant 1s, the HD bit and, for subclass 1, one more for
                // the 0x20 bit written to 0x458. For example, mode 0 with subclass 1 gives 0x4B.
                int checksum = 1 + (I - 1) + (L - 1) + (F - 1) + (M - 1) + (np - 1) + (S - 1) + (K - 1) + 1 + HD;
                // Any change to the fields written above must be mirrored in this sum, or 0x45D no
                // longer matches them.
                checksum = subclass1 ? checksum + 1 : checksum;
                c.WriteAddress(0x45D, (byte)(checksum & 0xFF));

                c.WriteAddress(0x478, 0x01);

                int select_sub_value = Convert.ToInt16(Math.Pow(2, I) - 1);

                c.WriteAddress(0x46C, (byte)select_sub_value);
                c.WriteAddress(0x47D, (byte)select_sub_value);
            }
        }

        /// <summary>
        /// Writes 0x3A in a fixed order, then sets 0x300 to 0x0F for dual link or 0x01 for single;
        /// lmfcNew calls it before and after writing the delay.
        /// </summary>
        private void syncNew(bool dualLink)
        {
            c.WriteAddress(0x3A, 0x00);
            c.WriteAddress(0x3A, 0x01);
            c.WriteAddress(0x3A, 0x81);
            c.WriteAddress(0x3A, 0xC1);
            if (dualLink)
                c.WriteAddress(0x300, 0x0F);
            else
                c.WriteAddress(0x300, 0x01);
        }

        /// <summary>
        /// Used by the zero-readback path: once from configureAD9144 and again from lmfcOld, which
        /// always passes subclass1 as true. The 0x33 and 0x34 writes run in a fixed order, and 0x08
        /// is forced to 0x03 before 0x300 is set.
        /// </summary>
        private void syncOld(bool dualLink, bool subclass1)
        {
            if (subclass1)
            {
                c.WriteAddress(0xF7, 0x18);
                c.WriteAddress(0x301, 0x01);
            }
            // Set the SYNC-er to, depending on the link count, single, or dual link
            if (dualLink)
                c.WriteAddress(0x08, 0x03);
            else
                c.WriteAddress(0x08, 0x01);
            c.WriteAddress(0x33, 0x14);
            c.WriteAddress(0x34, 0x00);

            c.WriteAddress(0x34, 0x09);

            c.WriteAddress(0x34, 0x89);
                       
            c.WriteAddress(0x33, 0x84);
            c.WriteAddress(0x08, 0x03);
            // Release the SYNC-er
            if (dualLink)
                c.WriteAddress(0x300, 0x0F);
            else
                c.WriteAddress(0x300, 0x01);
        }

        /// <summary>
        /// Zeroes the LMFC delay, captures sync, reads the LMFC counter and writes a delay computed
        /// from it to both links, then recaptures sync. Dual link reads 0x303 with offset 8, single
        /// link 0x302 with offset 5.
        /// </summary>
        private void lmfcNew(bool subclass1, bool dualLink, byte f)
        {
            // Set the first and second LMFC edge to SYSREF after +0
            c.WriteAddress(0x306, 0x0A);
            c.WriteAddress(0x307, 0x0A);
            // No lmfc delay
            c.WriteAddress(0x304, 0x00);
            c.WriteAddress(0x305, 0x00);
            syncNew(dualLink);

            // Read the LMFC counter
            UInt16 lmfc;
            byte offset;
            if (dualLink)
            {
                lmfc = c.ReadAddress(0x303);
                offset = 8;
            }
            else
            {
                lmfc = c.ReadAddress(0x302);
                offset = 5;
            }
            byte lmfc_delay;
            if (subclass1)
            {
                // The difference is scaled by 4/f and masked to five bits, which wraps negatives:
                // counter 13, offset 5, f=2 gives 16; counter 3, offset 5, f=1 gives -8 & 31 = 24.
                int lmfc_delay_temp = lmfc - offset;
                int lmfc_delay_temp_2 = lmfc_delay_temp * 4 / f;
                lmfc_delay = Convert.ToByte(lmfc_delay_temp_2 & 0b11111);
            }
            else
                lmfc_delay = (byte)((((lmfc - offset) % 8) + 8) % 8);

            // Write the LMFC delay for both links
            c.WriteAddress(0x304, lmfc_delay);
            c.WriteAddress(0x305, lmfc_delay);

            // Recapture the sync
            syncNew(dualLink);
            // Toggling 0x300 after the recapture runs for both subclasses.
            if (dualLink)
            {
                c.WriteAddress(0x300, 0x0C);
                c.WriteAddress(0x300, 0x0F);
            }
            else
            {
                c.WriteAddress(0x300, 0x00);
                c.WriteAddress(0x300, 0x01);
            }
        }

        /// <summary>
        /// Aligns LMFC for subclass 1 on the zero-readback path from two SYNC readbacks, writes the
        /// delay to both links, resyncs and sets the edge registers one past the new 0x303 reading.
        /// </summary>
        private void lmfcOld(byte f, byte k, bool dualLink)
        {
            // 4/f is integer division, so f = 1, 2, 4 gives 4, 2, 1 and k=32 with f=1 gives 8
            // steps.
            int lmfc_steps = k / (4 / f);
            // read the SYNC outputs
            UInt16 sync0 = c.ReadAddress(0x302);
            UInt16 sync1 = c.ReadAddress(0x303);
            // Calculate the difference between the two SYNC outputs
            int difference;
            // A second reading below the first is taken to have wrapped: steps 8, sync0 6, sync1 2
            // gives 2 - 6 + 8 = 4.
            if (sync1 >= sync0)
                difference = sync1 - sync0;
            else
                difference = sync1 - sync0 + lmfc_steps;
            Double extra_reg = 3.5;
            // Calculate a candidate delay - average SYNC and remove additional regs
            Double candidate_delay = (sync0 + sync0 + difference) * 0.5 - extra_reg;
            // convert to int and modulo reduce
            int candidate_delay_int = Convert.ToInt16((((candidate_delay) % lmfc_steps) + lmfc_steps) % lmfc_steps);
            // Finally write the value
            UInt16 lmfc_delay = (UInt16)(candidate_delay_int * (4 / f));
            c.WriteAddress(0x304, lmfc_delay);
            c.WriteAddress(0x305, lmfc_delay);
            // Clear sync status bits (both), recapture the SYNC signal
            syncOld(dualLink, true);
            // 0x303 is read again after the resync, so the edge registers follow the new value.
            sync1 = c.ReadAddress(0x303);
            c.WriteAddress(0x306, (UInt16)(sync1 + 1));
            c.WriteAddress(0x307, (UInt16)(sync1 + 1));

            if (dualLink)
            {
                c.WriteAddress(0x300, 0x0C);
                c.WriteAddress(0x300, 0x0F);
            }
            else
            {
                c.WriteAddress(0x300, 0x00);
                c.WriteAddress(0x300, 0x01);
            }
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.Fin = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxDualLink = new System.Windows.Forms.ComboBox();
            this.labelDualLink = new System.Windows.Forms.Label();
            this.comboBoxInterp = new System.Windows.Forms.ComboBox();
            this.DacAndClock = new System.Windows.Forms.Button();
            this.labelInterpolation = new System.Windows.Forms.Label();
            this.numericEditrefClk = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.labelRefClk = new System.Windows.Forms.Label();
            this.numericEditFDAC = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.labelFDAC = new System.Windows.Forms.Label();
            this.labelJESDMode = new System.Windows.Forms.Label();
            this.comboBoxJESD = new System.Windows.Forms.ComboBox();
            this.checkBoxPLL = new System.Windows.Forms.CheckBox();
            this.checkBoxSubclass = new System.Windows.Forms.CheckBox();
            this.DacOnly = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Fin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEditrefClk)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEditFDAC)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.DacOnly);
            this.groupBox1.Controls.Add(this.Fin);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBoxDualLink);
            this.groupBox1.Controls.Add(this.labelDualLink);
            this.groupBox1.Controls.Add(this.comboBoxInterp);
            this.groupBox1.Controls.Add(this.DacAndClock);
            this.groupBox1.Controls.Add(this.labelInterpolation);
            this.groupBox1.Controls.Add(this.numericEditrefClk);
            this.groupBox1.Controls.Add(this.labelRefClk);
            this.groupBox1.Controls.Add(this.numericEditFDAC);
            this.groupBox1.Controls.Add(this.labelFDAC);
            this.groupBox1.Controls.Add(this.labelJESDMode);
            this.groupBox1.Controls.Add(this.comboBoxJESD);
            this.groupBox1.Controls.Add(this.checkBoxPLL);
            this.groupBox1.Controls.Add(this.checkBoxSubclass);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(165, 279);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Quick Configure";
            // 
            // Fin
            // 
            this.Fin.Enabled = false;
            this.Fin.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S0'Hz'", true);
            this.Fin.Location = new System.Drawing.Point(77, 172);
            this.Fin.Name = "Fin";
            this.Fin.Range = new NationalInstruments.UI.Range(0, 1000000000D);
            this.Fin.Size = new System.Drawing.Size(82, 20);
            this.Fin.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 172);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(21, 13);
            this.label1.TabIndex = 27;
            this.label1.Text = "Fin";
            // 
            // comboBoxDualLink
            // 
            this.comboBoxDualLink.FormattingEnabled = true;
            this.comboBoxDualLink.Location = new System.Drawing.Point(77, 18);
            this.comboBoxDualLink.Name = "comboBoxDualLink";
            this.comboBoxDualLink.Size = new System.Drawing.Size(82, 21);
            this.comboBoxDualLink.TabIndex = 1;
            this.comboBoxDualLink.SelectedIndexChanged += new System.EventHandler(this.comboBoxDualLink_SelectedIndexChanged);
            // 
            // labelDualLink
            // 
            this.labelDualLink.AutoSize = true;
            this.labelDualLink.Location = new System.Drawing.Point(6, 21);
            this.labelDualLink.Name = "labelDualLink";
            this.labelDualLink.Size = new System.Drawing.Size(32, 13);
            this.labelDualLink.TabIndex = 17;
            this.labelDualLink.Text = "Links";
            // 
            // comboBoxInterp
            // 
            this.comboBoxInterp.FormattingEnabled = true;
            this.comboBoxInterp.Items.AddRange(new object[] {
            "1",
            "2",
            "4",
            "8"});
            this.comboBoxInterp.Location = new System.Drawing.Point(77, 95);
            this.comboBoxInterp.Name = "comboBoxInterp";
            this.comboBoxInterp.Size = new System.Drawing.Size(82, 21);
            this.comboBoxInterp.TabIndex = 4;
            // 
            // DacAndClock
            // 
            this.DacAndClock.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.DacAndClock.ForeColor = System.Drawing.Color.White;
            this.DacAndClock.Location = new System.Drawing.Point(3, 253);
            this.DacAndClock.Name = "DacAndClock";
            this.DacAndClock.Size = new System.Drawing.Size(159, 23);
            this.DacAndClock.TabIndex = 23;
            this.DacAndClock.Text = "Configure DAC and Clock";
            this.DacAndClock.UseVisualStyleBackColor = false;
            this.DacAndClock.Click += new System.EventHandler(this.button_Click);
            // 
            // labelInterpolation
            // 
            this.labelInterpolation.AutoSize = true;
            this.labelInterpolation.Location = new System.Drawing.Point(6, 98);
            this.labelInterpolation.Name = "labelInterpolation";
            this.labelInterpolation.Size = new System.Drawing.Size(65, 13);
            this.labelInterpolation.TabIndex = 22;
            this.labelInterpolation.Text = "Interpolation";
            // 
            // numericEditrefClk
            // 
            this.numericEditrefClk.Enabled = false;
            this.numericEditrefClk.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S0'Hz'", true);
            this.numericEditrefClk.Location = new System.Drawing.Point(77, 146);
            this.numericEditrefClk.Name = "numericEditrefClk";
            this.numericEditrefClk.Range = new NationalInstruments.UI.Range(0, 1000000000D);
            this.numericEditrefClk.Size = new System.Drawing.Size(82, 20);
            this.numericEditrefClk.TabIndex = 6;
            // 
            // labelRefClk
            // 
            this.labelRefClk.AutoSize = true;
            this.labelRefClk.Location = new System.Drawing.Point(6, 146);
            this.labelRefClk.Name = "labelRefClk";
            this.labelRefClk.Size = new System.Drawing.Size(34, 13);
            this.labelRefClk.TabIndex = 20;
            this.labelRefClk.Text = "refClk";
            // 
            // numericEditFDAC
            // 
            this.numericEditFDAC.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S0'Hz'", true);
            this.numericEditFDAC.Location = new System.Drawing.Point(77, 198);
            this.numericEditFDAC.Name = "numericEditFDAC";
            this.numericEditFDAC.Range = new NationalInstruments.UI.Range(4000000, 2500000000D);
            this.numericEditFDAC.Size = new System.Drawing.Size(82, 20);
            this.numericEditFDAC.TabIndex = 8;
            this.numericEditFDAC.Value = 1500000000D;
            // 
            // labelFDAC
            // 
            this.labelFDAC.AutoSize = true;
            this.labelFDAC.Location = new System.Drawing.Point(6, 198);
            this.labelFDAC.Name = "labelFDAC";
            this.labelFDAC.Size = new System.Drawing.Size(35, 13);
            this.labelFDAC.TabIndex = 18;
            this.labelFDAC.Text = "FDAC";
            // 
            // labelJESDMode
            // 
            this.labelJESDMode.AutoSize = true;
            this.labelJESDMode.Location = new System.Drawing.Point(6, 48);
            this.labelJESDMode.Name = "labelJESDMode";
            this.labelJESDMode.Size = new System.Drawing.Size(64, 13);
            this.labelJESDMode.TabIndex = 17;
            this.labelJESDMode.Text = "JESD Mode";
            // 
            // comboBoxJESD
            // 
            this.comboBoxJESD.FormattingEnabled = true;
            this.comboBoxJESD.Location = new System.Drawing.Point(77, 45);
            this.comboBoxJESD.Name = "comboBoxJESD";
            this.comboBoxJESD.Size = new System.Drawing.Size(82, 21);
            this.comboBoxJESD.TabIndex = 2;
            // 
            // checkBoxPLL
            // 
            this.checkBoxPLL.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxPLL.Location = new System.Drawing.Point(6, 123);
            this.checkBoxPLL.Name = "checkBoxPLL";
            this.checkBoxPLL.Size = new System.Drawing.Size(86, 17);
            this.checkBoxPLL.TabIndex = 5;
            this.checkBoxPLL.Text = "DAC PLL";
            this.checkBoxPLL.CheckedChanged += new System.EventHandler(this.checkBoxPLL_CheckedChanged);
            // 
            // checkBoxSubclass
            // 
            this.checkBoxSubclass.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxSubclass.Checked = true;
            this.checkBoxSubclass.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSubclass.Location = new System.Drawing.Point(5, 72);
            this.checkBoxSubclass.Name = "checkBoxSubclass";
            this.checkBoxSubclass.Size = new System.Drawing.Size(86, 17);
            this.checkBoxSubclass.TabIndex = 3;
            this.checkBoxSubclass.Text = "Subclass 1";
            // 
            // DacOnly
            // 
            this.DacOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.DacOnly.ForeColor = System.Drawing.Color.White;
            this.DacOnly.Location = new System.Drawing.Point(3, 224);
            this.DacOnly.Name = "DacOnly";
            this.DacOnly.Size = new System.Drawing.Size(159, 23);
            this.DacOnly.TabIndex = 28;
            this.DacOnly.Text = "Configure DAC only";
            this.DacOnly.UseVisualStyleBackColor = false;
            this.DacOnly.Click += new System.EventHandler(this.button_Click);
            // 
            // ChromiumStartupElement
            // 
            this.Controls.Add(this.groupBox1);
            this.Name = "ChromiumStartupElement";
            this.Size = new System.Drawing.Size(165, 279);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Fin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEditrefClk)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEditFDAC)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The reference and input clock fields can only be edited with the PLL on; without it
        /// button_Click still reads them but no register value depends on them.
        /// </summary>
        private void checkBoxPLL_CheckedChanged(object sender, EventArgs e)
        {
            numericEditrefClk.Enabled = checkBoxPLL.Checked;
            Fin.Enabled = checkBoxPLL.Checked;
        }

        /// <summary>
        /// Rebuilds the JESD mode list for the chosen link count and board, which drops any earlier
        /// mode selection, so button_Click returns early until a mode is picked again.
        /// </summary>
        private void comboBoxDualLink_SelectedIndexChanged(object sender, EventArgs e)
        {
            comboBoxJESD.Items.Clear();

            // AD9135 and AD9136 offer modes 8 to 10; in dual link they also list items shown as 11
            // to 13 that carry the values 8 to 10.
            if (c.Board.Name.Contains("AD9136") | c.Board.Name.Contains("AD9135"))
            {
                comboBoxJESD.Items.AddRange(new object[] {
                new ComboBoxItem(8,"8"),
                new ComboBoxItem(9,"9"),
                new ComboBoxItem(10,"10")});

                if (comboBoxDualLink.Text == "dual link")
                    comboBoxJESD.Items.AddRange(new object[] {
                     new ComboBoxItem(8,"11"),
                     new ComboBoxItem(9,"12"),
                     new ComboBoxItem(10,"13")});
            }
            else
            {
                // Other boards offer 4 to 7, 9 and 10; single link adds 0 to 3 except on AD9152
                // boards, and mode 8 is not offered.
                if (comboBoxDualLink.Text == "dual link")
                    comboBoxJESD.Items.AddRange(new object[] {
                    new ComboBoxItem(4,"4"),
                    new ComboBoxItem(5,"5"),
                    new ComboBoxItem(6,"6"),
                    new ComboBoxItem(7,"7"),
                    new ComboBoxItem(9,"9"),
                    new ComboBoxItem(10,"10")});
                else
                {
                    if (!c.Board.Name.Contains("AD9152"))
                        comboBoxJESD.Items.AddRange(new object[] {
                    new ComboBoxItem(0,"0"),
                    new ComboBoxItem(1,"1"),
                    new ComboBoxItem(2,"2"),
                    new ComboBoxItem(3,"3")});
                    comboBoxJESD.Items.AddRange(new object[] {
                    new ComboBoxItem(4,"4"),
                    new ComboBoxItem(5,"5"),
                    new ComboBoxItem(6,"6"),
                    new ComboBoxItem(7,"7"),
                    new ComboBoxItem(9,"9"),
                    new ComboBoxItem(10,"10")});
                }

            }
        }

        /// <summary>
        /// Reads the table one tab-separated line at a time; each line needs at least 18 columns.
        /// Columns 1 and 4 become the reference and VCO keys, the rest fill a PLLValues. Any
        /// exception stops reading, shows its message and keeps rows already added.
        /// </summary>
        private void CreateLookup(string file)
        {
            try
            {
                // Create an instance of StreamReader to read from a file.
                // The using statement also closes the StreamReader.
                using (StreamReader sr = new StreamReader(file))
                {
                    string line;
                    // Read lines from the file until the end of 
                    // the file is reached.
                    while ((line = sr.ReadLine()) != null)
                    {
                        string chipName = line;

                        string[] columns = chipName.Split(new char[] { '\t' });
                        // NumberStyles.Float lets frequency columns use exponent or decimal-point
                        // notation, parsed with the current culture.
                        int refFreq = int.Parse(columns[1], System.Globalization.NumberStyles.Float);

                        SortedList<long, PLLValues> freqList;

                        // A new reference gets its list before the row is parsed, so a reference
                        // whose only row fails to parse is left with an empty list.
                        if (!refFreqList.TryGetValue(refFreq, out freqList))
                        {
                            freqList = new SortedList<long, PLLValues>();
                            refFreqList.Add(refFreq, freqList);
                        }

                        PLLValues p = new PLLValues(Convert.ToInt16(columns[0]), int.Parse(columns[2], System.Globalization.NumberStyles.Float), Convert.ToByte(columns[3]), int.Parse(columns[5], System.Globalization.NumberStyles.Float), Convert.ToByte(columns[6]), Convert.ToByte(columns[7]),
                                                    Convert.ToByte(columns[8]), Convert.ToByte(columns[9]), Convert.ToByte(columns[10]), Convert.ToByte(columns[11]), Convert.ToByte(columns[12]), Convert.ToByte(columns[13]), Convert.ToByte(columns[14]), Convert.ToByte(columns[15]), Convert.ToByte(columns[16]), Convert.ToByte(columns[17]));
                        // A repeated VCO frequency under the same reference throws here and ends
                        // loading.
                        freqList.Add(long.Parse(columns[4], System.Globalization.NumberStyles.Float), p);
                    }
                }
            }
            catch (Exception e)
            {
                // Let the user know what went wrong.
                MessageBox.Show(e.Message);
                Console.WriteLine("Error Reading: " + file);
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Finds the table row for a reference rounded to the nearest 20 MHz whose VCO frequency is
        /// closest to fVCO. A reference with no table entry throws KeyNotFoundException, and an
        /// empty list makes keyList[0] throw.
        /// </summary>
        private PLLValues getPLLData(int pllRef, long fVCO)
        {
            // Math.Round rounds half to even: 50 MHz gives 2.5, rounded to 2, so the 40 MHz
            // entries are used; 70 MHz gives 3.5, so 80 MHz.
            int pllRef1 = Convert.ToInt32(Math.Round(pllRef / 2e7) * 2e7);
            SortedList<long, PLLValues> freqList = refFreqList[pllRef1];
            IList<long> keyList = freqList.Keys;
            long closestKey = keyList[0];
            long difference = Math.Abs(fVCO - closestKey);
            for (int i = 1; i < keyList.Count; ++i)
            {
                long key = keyList[i];
                long difference_n = Math.Abs(fVCO - key);
                // The strict comparison keeps the earlier, lower key when two keys are equally
                // close to fVCO.
                if (difference > difference_n)
                {
                    closestKey = key;
                    difference = difference_n;
                }
            }
            return freqList[closestKey];
        }
    }
            
    
}
