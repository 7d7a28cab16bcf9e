/*
 * Provides the ADS7 behaviour shared by both board versions on top of Ads7SeriesDriver. Device
 * queries and commands go straight to the DeviceController given to the constructor, and a clock
 * generator on I2C bus one is programmed for the DDR clocks. Init runs base initialisation and
 * then, once per instance, sets outputs 0 and 1 to 200 MHz and output 2 through the DDR3Clock
 * setter, which caches the value. AD9577_SetFrequency searches divider settings for the closest
 * reachable frequency and writes them to the registers of the chosen output.
 */
using System;
using System.Text;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.HardwareControl;
using System.Windows.Forms;
using System.Threading;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
    public abstract class ADS7Driver : Ads7SeriesDriver
    {
        protected ADS7Driver(DeviceController csaUsb)
        {
            // Derived constructors call Init after this assignment, so CsaUsb is set before any
            // device access.
            CsaUsb = csaUsb;
        }

        public DeviceController CsaUsb { get; private set; }

        public override string HardwareVersion
        {
            get
            {
                byte[] bytes;
                // Reads one byte with user command 0xF8000020 and returns it as a one-character
                // ASCII string. Any non-zero return code gives "?".
                uint returnValue = (uint)CsaUsb.ExecuteUserCommandU8(0xF8000020, null, null, 1, out bytes);
                if (returnValue != 0)
                {
                    return "?";
                }
                return Encoding.ASCII.GetString(bytes, 0, 1);
            }
        }

        public override bool IsFpgaImageLoaded
        {
            get
            {
                // Queried from the device on every access, with nothing cached.
                return CsaUsb.IsFpgaConfigLoaded();
            }
        }

        bool isInit = false;
        /// <summary>
        /// The getter returns only the cached value, which is 0 until first set. The setter
        /// programs generator output 2 before caching, so a write that throws leaves the old value
        /// in place.
        /// </summary>
        internal double DDR3Clock
        {
            get { return lastDDR3Clock; }
            set 
            {
                AD9577_SetFrequency(2, value);
                lastDDR3Clock = value;
            }
        }

        double lastDDR3Clock = 0;
        protected double DDRInitialFreq { get => 200e6; }

        // This is called from the ADS7V1Driver and ADS7V2Driver Inits.
        public override void Init()
        {
            // base.Init runs on every call. The clock setup below runs only on the first call per
            // instance, guarded by isInit.
            base.Init();

            if (!isInit)
            {
                SetupDDRClocks();
                isInit = true;

                Thread.Sleep(75); // Give the DDR clocks time to settle before another sample
            }
        }

        public override bool DownloadConfiguration(string fpgaFilePath)
        {
            int res = 0;
            try
            {
                // Succeeds only when ProgramFpga returns 0. An exception is mapped to 1 and
                // reported as false.
                res = CsaUsb.ProgramFpga(fpgaFilePath);
            }
            catch (Exception)
            {
                res = 1;
            }

            return res == 0;
        }

        public override void RestartDevice()
        {
            CsaUsb.ResetBoard();
        }

        public override int FlashLed()
        {
            return CsaUsb.FlashLed();
        }

        public override bool EnableFMCSupply()
        {
            return CsaUsb.TurnOnFmcSupplies();
        }

        // Sets the output clock frequency, choosing the closest frequency that is achievable
        internal void AD9577_SetFrequency(int output, double frequency)
        {
            double VCO_Input = 25e6; // 25MHz crystal is modded oscillator
            AD9577_WriteRegister(AD9577Register.C0, 0x02);

            // Despite its name, closestFrequency holds the smallest difference found so far. It
            // starts at MaxValue so the first valid combination is always taken.
            double closestFrequency = double.MaxValue;
            int n = 80;
            int s = 2;
            int m = 1;

            // n can be 80-131    
            // s can be values not 1
            for (int testN = 80; testN <= 131; testN++)
                for (int testS = 2; testS <= 6; testS++)
                    for (int testM = 1; testM <= 31; testM++)
                    {
                        // Only n from 86 to 102 pass, since 25 MHz * n must lie within 2.15 to
                        // 2.55 GHz. The comparison is strict, so on a tie the first combination in
                        // n, s, m loop order wins. For 200 MHz that is n = 96, s = 2, m = 6 (2.4
                        // GHz / 2 / 6), written as feedback byte 16 and divider byte 0x46.
                        if (VCO_Input * testN >= 2.15e9 && VCO_Input * testN <= 2.55e9)
                        {
                            double diff = Math.Abs((VCO_Input * testN) / testS / testM - frequency);
                            if (diff < closestFrequency)
                            {
                                closestFrequency = diff;
                                n = testN;
                                s = testS;
                                m = testM;
                            }
                        }
                    }

            // Outputs 0 and 1 share AF0, and outputs 2 and 3 share BF3, so setting one output also
            // changes n for its partner. Any other output number writes no divider registers but
            // still writes C0 and X0.
            switch (output)
            {
                case 0:
                    AD9577_WriteRegister(AD9577Register.AF0, (byte)(n - 80));
                    // The divider byte packs S into bits 7..5 and M into the low bits, e.g. S=6,
                    // M=2 gives (6<<5)|2 = 0xC2. The search keeps M at 31 or less, so it fits.
                    AD9577_WriteRegister(AD9577Register.ADV0, (byte)((s << 5) | m));
                    break;
                case 1:
                    AD9577_WriteRegister(AD9577Register.AF0, (byte)(n - 80));
                    AD9577_WriteRegister(AD9577Register.ADV1, (byte)((s << 5) | m));
                    break;
                case 2:
                    // Each time, the B side rewrites BF0 to BF2 with 0 and ABF0 with 0xD0 before
                    // its own n and divider.
                    AD9577_WriteRegister(AD9577Register.BF0, 0x00);
                    AD9577_WriteRegister(AD9577Register.BF1, 0x00);
                    AD9577_WriteRegister(AD9577Register.BF2, 0x00);
                    AD9577_WriteRegister(AD9577Register.ABF0, 0xD0);
                    AD9577_WriteRegister(AD9577Register.BF3, (byte)(n - 80));
                    AD9577_WriteRegister(AD9577Register.BDV0, (byte)((s << 5) | m));
                    break;
                case 3:
                    AD9577_WriteRegister(AD9577Register.BF0, 0x00);
                    AD9577_WriteRegister(AD9577Register.BF1, 0x00);
                    AD9577_WriteRegister(AD9577Register.BF2, 0x00);
                    AD9577_WriteRegister(AD9577Register.ABF0, 0xD0);
                    AD9577_WriteRegister(AD9577Register.BF3, (byte)(n - 80));
                    AD9577_WriteRegister(AD9577Register.BDV1, (byte)((s << 5) | m));
                    break;
            }

            // On every call, X0 is written 1 and then 0 after all the setting writes.
            AD9577_WriteRegister(AD9577Register.X0, 0x01);
            AD9577_WriteRegister(AD9577Register.X0, 0x00);
        }

        private enum AD9577Register
        {
            C0 = 0x40,
            X0 = 0x1F,
            BP0 = 0x11,
            AF0 = 0x18,
            BF3 = 0x1C,
            BF0 = 0x19,
            BF1 = 0x1A,
            BF2 = 0x1B,
            ABF0 = 0x1D,
            ADV0 = 0x22,
            ADV1 = 0x23,
            ADV2 = 0x24,
            BDV0 = 0x25,
            BDV1 = 0x26,
            BDV2 = 0x27,
            BS1 = 0x2A,
            BS2 = 0x2B,
            BS3 = 0x2C,
            AM0 = 0x30,
            AM1 = 0x31,
            AM2 = 0x32,
            BM0 = 0x33,
            BM1 = 0x34,
            BM2 = 0x35,
            BM3 = 0x36,
            BM4 = 0x37,
            BM5 = 0x38,
            DR1 = 0x3A,
            DR2 = 0x3B,
            G0 = 0x3D
        }

        private void AD9577_WriteRegister(AD9577Register register, byte value)
        {
            // Each write is one I2C transaction on bus one to 0x40, carrying the register byte and
            // then the value; nothing is read back.
            CsaUsb.I2cWriteRead(I2cBus.One, 0x40, 0, false, (byte)register, value);
		}

        // DDR3 and Clock generator (x2)
        // This Clock generator can over-write its custom EEPROM settings over the I2C interface.
        // We need to set it as our needs vary with board revisions - due to BOM changes
        // with different component values
        private void SetupDDRClocks()
        {
            // Set both to 200MHz
            AD9577_SetFrequency(0, DDRInitialFreq);
            AD9577_SetFrequency(1, DDRInitialFreq);
            // The setter programs output 2 as well, so setup writes three outputs and stores 200e6
            // as DDR3Clock.
            DDR3Clock = DDRInitialFreq;         // Save current DDR clock
        }
    }
}
