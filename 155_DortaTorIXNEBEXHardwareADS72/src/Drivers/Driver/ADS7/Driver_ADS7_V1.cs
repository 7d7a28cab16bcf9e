/*
 * Describes the ADS7_V1 board variant on top of the shared Driver_ADS7 base. It fixes the model
 * identity, reports FRU data for two FMC sites, and switches on FMC power through EnableFMCSupply.
 * The constructor runs Init, which does base initialization only while no FPGA image is loaded and
 * then always rebuilds the device tagging record.
 */
using System;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.Devices.Device_ADS7;
using DortaTor.IXNEBEX.Hardware.ADS72.Firmware.ADS7Vx;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IPMI;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
    public class Driver_ADS7_V1 : Driver_ADS7
    {
        /// <summary>
        /// Init runs only after the base constructor has received csaUsb, so the override below
        /// works on a fully constructed base object.
        /// </summary>
        public Driver_ADS7_V1(Driver.ADS7.USB.CSA_USB csaUsb)
            : base(csaUsb)
        {
            Init();
        }

        #region Driver_ADS7_SS overrides
        override public void Init()
        {
            // base.Init runs only while IsFpgaImageLoaded is false; the tagging record below is
            // replaced on every call either way.
            if (!IsFpgaImageLoaded)
            {
                base.Init();
            }

            #region Setup some extra hardware taggging information

            // NumFMCs of 2 matches the two entries, P1 and P2, that FRU_Data returns;
            // HardwareVersion is read from the base property at the moment Init runs.
            generalDeviceInfo = new GeneralDeviceInfo()
            {
                FpgaPartNum = "?",
                HardwareModel = "ADS7_V1",
                HardwareVersion = HardwareVersion,
                ModelExtension = ".ADS7V1",
                NumFMCs = 2
            };

            #endregion
        }
        #endregion Driver_ADS7_SS overrides

        #region Driver_ADS7_SS abstract property overrides

        /// <summary>
        /// Friendly name of FPGA device
        /// </summary>
        override public String FriendlyName { get { return "Driver_ADS7_V1"; } }
        /// <summary>
        /// Collection of FRU Data of all FMC's
        /// </summary>
        override public FRU_Collection FRU_Data { get { return new FRU_Collection { {"P1", FMC1_FRUData}, {"P2",FMC2_FRUData} }; } }
        /// <summary>
        /// Default initialization frequency for DDR register - based on hardware revision
        /// </summary>
        protected override double DDRInitialFreq { get { return 200E6; } }
        /// <summary>
        /// The model of this FPGA device
        /// </summary>
        public override Ads7SeriesDriver.eADS7HardwareModel HardwareModel { get { return Ads7SeriesDriver.eADS7HardwareModel.ADS7_V1; } }
        #endregion Driver_ADS7_SS abstract property overrides

        #region Driver_ADS7_SS abstract method overrides
        public override bool FMCPowerEnable
        {
            get { throw new NotImplementedException(); }
            set
            {
                // Setting true calls EnableFMCSupply and turns a false result into
                // InvalidOperationException; setting false throws.
                if (value)
                {
                    if (!EnableFMCSupply())
                    {
                        throw new InvalidOperationException("Failed to turn on FMC power.");
                    }
                }
                else
                {
                    throw new NotImplementedException("Can't turn off FMC power!");
                }
            }
        }

        #endregion
    }
}
