/*
 * Configures a board's AD9516 and AD9142A chips in one scripted setup step. Setting Context finds
 * the board and picks both StandardMemoryChip children by ComponentId. DoInvoke then pauses the
 * buffer-underrun polling sequence if it is running, programs the AD9516 (output power-downs, then
 * the DAC, DCI and reference dividers), then the AD9142A (data bus, PLL, data interface,
 * interpolation, FIFO status, mode), and finally resumes polling. Every setting comes from the
 * scriptable properties as they stand at invoke time. An out-of-range divider or interpolation
 * value throws partway through, and register writes made before the throw stay in place.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Chips;

namespace Board.AD9142A.Sequence
{
    [ContextName("Setup")]
    public class AD9142ABoardSetupSequence : DeviceSequenceTransaction
    {
        int interp;                           //Interpolation value 2, 4 or 8
        decimal fDac;                         //DAC sampling clock (up to 300Msps)
        decimal fVco;                         //Feedback clock 
        decimal fData;                        //Data clock, for DDR case fData = 1/8 [fDataBusWidth] * fDac
        decimal fDci;                         //Forwarded source clock of the data, for input clock multiplier function (Offer fDac to fDci)
        /// <summary>
        /// refDiv is used twice: as the exponent of the AD9516 reference divider, 2^(refDiv+1), and
        /// as the low bits of the AD9142A PLL control word.
        /// </summary>
        decimal fRefClk;
        bool pllMod;
        int dataBusWidth;
        int refDiv;
        int vcoDiv;
        byte vcoBand;
        bool pllEnable;
        bool dllEnable;
        int dllPhase;
        int delayTap;
        bool lowDciEn;
        bool dcCplLowEn;
        private BoardBase board;
        StandardMemoryChip AD9142A;
        StandardMemoryChip ad9516;

        /// <summary>
        /// Each scriptable property stores its value without any check. Range checks happen only
        /// when DoInvoke writes the registers.
        /// </summary>
        [TransactionProperties(IsScriptable = true)]
        public bool DcCplLowEn { get { return dcCplLowEn; } set { dcCplLowEn = value; } }

        [TransactionProperties(IsScriptable = true)]
        public bool LowDciEn { get { return lowDciEn; } set { lowDciEn = value; } }

        [TransactionProperties(IsScriptable = true)]
        public int DelayTap { get { return delayTap; } set { delayTap = value; } }

        [TransactionProperties(IsScriptable = true)]
        public int DllPhase { get { return dllPhase; } set { dllPhase = value; } }

        [TransactionProperties(IsScriptable = true)]
        public bool DllEnable { get { return dllEnable; } set { dllEnable = value; } }

        [TransactionProperties(IsScriptable = true)]
        public int Interp { get { return interp; } set { interp = value; } }

        [TransactionProperties(IsScriptable = true)]
        public decimal Fdac { get { return fDac; } set { fDac = value; } }
        
        [TransactionProperties(IsScriptable = true)]
        public decimal FData { get { return fData; } set { fData = value; } }
        
        [TransactionProperties(IsScriptable = true)]
        public decimal FDci { get { return fDci; } set { fDci = value; } }
        
        [TransactionProperties(IsScriptable = true)]
        public bool PllMode { get { return pllMod; } set { pllMod = value; } }

        [TransactionProperties(IsScriptable = true)]
        public decimal RefClk { get { return fRefClk; } set { fRefClk = value; } }
        
        [TransactionProperties(IsScriptable = true)]
        public decimal FVco { get { return fVco; } set { fVco = value; } }

        [TransactionProperties(IsScriptable = true)]
        public int RefDiv { get { return refDiv; } set { refDiv = value; } }

        [TransactionProperties(IsScriptable = true)]
        public int VcoDiv { get { return vcoDiv; } set { vcoDiv = value; } }

        [TransactionProperties(IsScriptable = true)]
        public byte VcoBand { get { return vcoBand; } set { vcoBand = value; } }

        [TransactionProperties(IsScriptable = true)]
        public bool PllEnable { get { return pllEnable; } set { pllEnable = value; } }
        
        [TransactionProperties(IsScriptable = true)]
        public int DataBusWidth { get { return dataBusWidth; } set { dataBusWidth = value; } }

        public override IObjectNode Context
        {
            get => base.Context;
            // Both chips are matched by substring on ComponentId, and FirstOrDefault leaves a
            // field null if no child matches. The AD9142A search skips the chip already chosen as
            // ad9516, so one chip whose id contains both names cannot fill both fields. DoInvoke
            // needs a non-null Context first.
            set
            {
                base.Context = value;
                if (value != null)
                {
                    this.board = value as BoardBase;
                    this.ad9516 = this.board.Children.OfType<StandardMemoryChip>().FirstOrDefault(chip => chip.Info.ComponentId.Contains("AD9516"));
                    this.AD9142A = this.board.Children.OfType<StandardMemoryChip>().FirstOrDefault(chip => chip != ad9516 && chip.Info.ComponentId.Contains("AD9142A"));
                }
                else
                {
                    // Clearing all three references means a cleared Context cannot leave chips
                    // from an earlier board in use.
                    this.board = null;
                    this.AD9142A = null;
                    this.ad9516 = null;
                }
            }
        }

        protected override void DoInvoke()
        {
            // These two locals are declared outside the try so the finally block can see which
            // sequence to restart.
            DeviceSequenceTransaction sequence = null;
            bool sequenceWasActive = false;

            try
            {
                // Due to the shared resource limitations in current version, sequence execution need to wait until DacDataBufUnderRun polling is not active.
                if (this.board.Sequences.TryGetSequence(DeviceSequenceId.ReadBufUnderRun, out sequence) && sequence.IsPolling())
                {
                    sequenceWasActive = true;
                    sequence.StopPolling();
                }

                // The AD9516 is programmed before the AD9142A.
                setupAD9516();
                setupAD9142A();
            }
            finally
            {
                // Polling restarts only if this call stopped it, and it restarts even when a setup
                // step throws.
                if (sequenceWasActive)
                {
                    sequence.StartPolling();
                }
            }
        }

        private void setupAD9516()
        {
            // Always called with all three flags true, so the true-branch value is written to each
            // register.
            setClockPD(true, true, true);
            // The DAC divider is fixed at 1 here, which takes the bypass branch of setDacDiv.
            setDacDiv(1);
            setDciDiv();
            setRefDiv();
            // These two writes come after all divider registers are written.
            ad9516.WriteAddress(0x1E1, 1);
            ad9516.WriteAddress(0x232, 1);
        }

        private void setClockPD(bool dacClk, bool dciClk, bool refClk)
        {
            //DAC POWERDOWNS
            if (dacClk)
            {
                this.ad9516.WriteAddress(0xF5, 0x0C);
            }
            else
            {
                this.ad9516.WriteAddress(0xF5, 0x0E);
            }

            if (dciClk)
            {
                this.ad9516.WriteAddress(0x141, 0x02);
            }
            else
            {
                this.ad9516.WriteAddress(0x141, 0x01);
            }

            if (refClk)
            {
                this.ad9516.WriteAddress(0x142, 0x02);
            }
            else
            {
                this.ad9516.WriteAddress(0x142, 0x01);
            }
         }

        /// <summary>
        /// Ratios 2 to 32 clear 0x197 and write a computed word to 0x196. A ratio of 1 writes fixed
        /// values, and any other ratio throws before anything is written.
        /// </summary>
        private void setDacDiv(int divRatio)
        {
            if (divRatio == 1)
            {
                this.ad9516.WriteAddress(0x196, 0x00);
                this.ad9516.WriteAddress(0x197, 0x80);
            }
            else if (divRatio > 1 && divRatio < 33) 
            {
                this.ad9516.WriteAddress(0x197, 0x00);
                ulong divWord = calDivWord(divRatio);
                this.ad9516.WriteAddress(0x196, divWord);
            }
            else
            {
                throw new ArgumentOutOfRangeException("Divider must be within range from 1 to 32");
            }
        }
         
        private void setDciDiv()
        {
            //input clock has to be even numbers only
            int divRatio = (int)(fDac / fDci);

            if (divRatio == 1)
            {//divRatio = 1, bypassed
                this.ad9516.WriteAddress(0x199, 0x00);
                this.ad9516.WriteAddress(0x19C, 0x30);
                this.ad9516.WriteAddress(0x19B, 0x9A);
            }
            else if (divRatio > 1 && divRatio < 33)
            {
                this.ad9516.WriteAddress(0x19C, 0x20);
                this.ad9516.WriteAddress(0x19B, 0x00);
                ulong divWord = calDivWord(divRatio);
                this.ad9516.WriteAddress(0x199, divWord);
            }
            else
            {
                throw new ArgumentOutOfRangeException("Divider must be within range from 1 to 32");
            }

        }

        private void setRefDiv()
        {
            // refDiv 0 gives 2, refDiv 1 gives 4, and refDiv 4 gives 32. refDiv 5 gives 64 and
            // throws. The ratio equals 1 only when refDiv is -1, and a lower refDiv gives a
            // fraction below 1, which throws.
            double divRatio = Math.Pow(2.0, refDiv + 1);

            if (divRatio == 1)
            {//divRatio = 1, bypassed
                this.ad9516.WriteAddress(0x19E, 0x00);
                this.ad9516.WriteAddress(0x1A1, 0x30);
                this.ad9516.WriteAddress(0x1A0, 0x9A);
            }
            else if (divRatio > 1 && divRatio < 33)
            {
                this.ad9516.WriteAddress(0x1A0, 0x00);
                this.ad9516.WriteAddress(0x1A1, 0x20);
                ulong divWord = calDivWord((int)divRatio);
                this.ad9516.WriteAddress(0x19E, divWord);
            }
            else
            {
                throw new ArgumentOutOfRangeException("Divider must be within range from 1 to 32");
            }
        }


        /// <summary>
        /// Math.Pow(2, log2 d) gives back roughly d, so the word is 8(d−2) + (d−2)/2, truncated to
        /// an integer. For d = 4 this is 16 + 1 = 17 (0x11), for d = 8 it is 48 + 3 = 51 (0x33),
        /// and d = 2 gives 0.
        /// </summary>
        private ulong calDivWord(int divRatio)
        {
            double exp = Math.Log(divRatio, 2);
            return (ulong)(16 * (Math.Pow(2, exp) - 2) / 2 + (Math.Pow(2, exp) - 2) / 2);
        }
         
        private void setupAD9142A()
        {
            //ENABLE SPI
            this.AD9142A.WriteAddress(0x20, 0x01);
            //SET DATA BUS
            ulong dv = (ulong)((this.AD9142A.ReadAddress(0x26) & 0xFE) + (dataBusWidth & 0x01));
            this.AD9142A.WriteAddress(0x26, dv);

            if (pllEnable)
            {
                //PLL Control 0x15
                ulong ctrlWord = calPLLControl();
                // The control word is written to 0x15 before setPLLMode runs its writes to 0x12.
                this.AD9142A.WriteAddress(0x15, ctrlWord);
                setPLLMode();
            }
            else 
            {
                // With the PLL disabled, register 0x12 is written to 0x00 instead of getting the
                // three-step sequence from setPLLMode.
                this.AD9142A.WriteAddress(0x12, 0x00);
            }

            //SET DATA INTERFACE, default at 0x0A[7], clock invert
            configDataInterface();


            //SET INTERPOLATION RATE 0x28[5,4,3]
            setInterpolation();

            //CLEAR FIFO STATUS
            this.AD9142A.WriteAddress(0x25, 0x01); 

            //EXIT MODE 0x01 return to normal mode
            this.AD9142A.WriteAddress(0x01, 0x00);
            
            //EXIT SETUP    
            this.AD9142A.ReadAllRegisters();
        }

        private void setInterpolation()
        {
            switch (interp)
            {
                case 2:
                    // Only 2, 4 and 8 are accepted. Any other value throws here, after the data
                    // bus, PLL and data interface registers have already been written.
                    this.AD9142A.WriteAddress(0x28, 0x00);
                    break;
                case 4:
                    this.AD9142A.WriteAddress(0x28, 0x02);
                    break;
                case 8:
                    this.AD9142A.WriteAddress(0x28, 0x03);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Invalid interpolation");
            }
        }

        //PLLCTRL = Cbh + (DCOsel<1:0>b << 2) + REFDIV<1:0>b||
        //C0h: DCO power down
        //CCh: DCO power on, DC0 current with VCO low
        //DCO power on, DC0 current with VCO high
        private ulong calPLLControl()
        {
            // For example, vcoDiv 2 and refDiv 1 give 0xC0 + 8 + 1 = 0xC9. Neither value is
            // masked, so values that do not fit their two-bit fields carry into higher bits.
            return (ulong)(0xC0 + (vcoDiv << 2) + refDiv);
        }

        private void setPLLMode()
        {
            // Both branches write 0x12 three times in order: first bit 6 is added, then bit 7.
            // With pllMod set, the vcoBand bits are kept in all three writes. Because the band is
            // added rather than masked, a vcoBand of 0x40 or more changes bits 6 and 7 too.
            if (pllMod)
            {
                this.AD9142A.WriteAddress(0x12, vcoBand);
                ulong cwd = (ulong)(0x40 + vcoBand);
                this.AD9142A.WriteAddress(0x12, cwd);
                this.AD9142A.WriteAddress(0x12, cwd + 0x80);
            }
            else
            {
                // Without pllMod, 0x12 goes through 0x40, then 0xC0, and ends at 0x80 with bit 6
                // cleared.
                this.AD9142A.WriteAddress(0x12, 0x40);
                this.AD9142A.WriteAddress(0x12, 0xC0);
                this.AD9142A.WriteAddress(0x12, 0x80);
            }
        }
        //Set output paths and delay in the datapath, bypassed by default
        //The delay tap is incremental
        private void setDelayLine()
        {
            // Only 0, 1 and 2 have their own settings. Any other value, negative ones included,
            // gets the last branch's values. Each higher tap sets more high bits of 0x5E (0x00,
            // 0x80, 0xF0, 0xFE), and every tap other than 0 writes 0x67 to 0x5F.
            if (delayTap == 0)
            {//disable DC filter
                this.AD9142A.WriteAddress(0x5E, 0x00);
                this.AD9142A.WriteAddress(0x5F, 0x60);
            }
            else if (delayTap == 1)
            {
                this.AD9142A.WriteAddress(0x5E, 0x80);
                this.AD9142A.WriteAddress(0x5F, 0x67);
            }
            else if (delayTap == 2)
            {
                this.AD9142A.WriteAddress(0x5E, 0xF0);
                this.AD9142A.WriteAddress(0x5F, 0x67);
            }
            else
            {
                this.AD9142A.WriteAddress(0x5E, 0xFE);
                this.AD9142A.WriteAddress(0x5F, 0x67);
            }
        }

        private void configDataInterface()
        {
            if (dllEnable)
            {
                //DELAY TAP SETTINGS, it's necessary to disable external clock loop only if DLL is enabled
                //Enable the DLL clock loop
                this.AD9142A.WriteAddress(0x5E, 0xFE);
                // The new byte sets bit 7, keeps bit 6 of the current 0x0A value, and takes its
                // low bits from the magnitude of dllPhase. The magnitude is masked to 3 bits when
                // dllPhase is positive and to 4 bits otherwise. For example, 0x0A reading 0x45
                // with dllPhase 3 gives 0xC3, and dllPhase 9 keeps only 1. dllPhase -12 keeps 12,
                // giving 0x8C plus bit 6. The largest result is 0xCF, so the byte cast never
                // overflows. Math.Abs throws OverflowException for int.MinValue.
                byte cdword = (byte)(0x80 + (this.AD9142A.ReadAddress(0x0A) & 0x40) + (Math.Abs(dllPhase) & (dllPhase > 0 ? 0x07 : 0x0F)));
                this.AD9142A.WriteAddress(0x0A, cdword);
            }
            else
            {//DEFAULT SETTING
                // Without the DLL, only bit 6 of 0x0A survives, so bit 7 and the phase bits are
                // cleared. The delay line is then set from delayTap, which has no effect when the
                // DLL is enabled.
                this.AD9142A.WriteAddress(0x0A, (ulong)(this.AD9142A.ReadAddress(0x0A) & 0x40));
                setDelayLine();
            }
        }

    }
}
