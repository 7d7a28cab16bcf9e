/*
 * Describes the ADS7_V2 board variant on the shared Driver_ADS7 base. It fixes the model identity,
 * tags the device with its FPGA part number and a single FMC site, and reports FRU data for that
 * one site. FMC power is switched on by sending the fmc_power_enable SDP command over the CsaUsb
 * link instead of through a base helper. As in the V1 driver, construction runs Init, which does
 * base initialization only while no FPGA image is loaded.
 */
using System;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.Devices.Device_ADS7;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7.USB;
using DortaTor.IXNEBEX.Hardware.ADS72.Firmware.ADS7Vx;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IPMI;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
    public class Driver_ADS7_V2 : Driver_ADS7
    {
        /// <summary>
        /// Calls Init only once the base constructor has taken csaUsb, so CsaUsb is set before any
        /// override uses it.
        /// </summary>
        public Driver_ADS7_V2(CSA_USB csaUsb) : base(csaUsb)
        {
            Init();
        }

        #region Driver_ADS7_SS overrides
        override public void Init()
        {
            // base.Init is skipped when IsFpgaImageLoaded is true, but the tagging record below is
            // still rebuilt on every call.
            if (!IsFpgaImageLoaded)
            {
                base.Init();
            }

            #region Setup some extra hardware taggging information
            // NumFMCs is 1, matching FRU_Data, which holds only the P1 entry; HardwareVersion is
            // copied from the base property when Init runs, so a later change shows here only
            // after Init runs again.
            generalDeviceInfo = new GeneralDeviceInfo()
                                    {
                                        FpgaPartNum = "7vx330tffg1157",
                                        HardwareModel = "ADS7_V2",
                                        HardwareVersion = HardwareVersion,
                                        ModelExtension = ".ADS7V2",
                                        NumFMCs = 1
                                    };
            #endregion Setup some extra hardware taggging information
        }
        #endregion Driver_ADS7_SS overrides

        #region Driver_ADS7_SS abstract property overrides

        /// <summary>
        /// Friendly name of FPGA device
        /// </summary>
        override public String FriendlyName { get { return "Driver_ADS7_V2"; } }
        /// <summary>
        /// Collection of FRU Data of all FMC's
        /// </summary>
        override public FRU_Collection FRU_Data { get { return new FRU_Collection { {"P1", FMC1_FRUData} }; } }
        /// <summary>
        /// Default initialization frequency for DDR register - based on hardware revision
        /// </summary>
        protected override double DDRInitialFreq { get { return 200E6; } }
        /// <summary>
        /// The model of this FPGA device
        /// </summary>
        public override Ads7SeriesDriver.eADS7HardwareModel HardwareModel { get { return Ads7SeriesDriver.eADS7HardwareModel.ADS7_V2; } }
        #endregion Driver_ADS7_SS abstract property overrides

        #region Driver_ADS7_SS abstract method overrides
        public override bool FMCPowerEnable
        {
            get { throw new NotImplementedException(); }
            set
            {
                if (value) {
                    // Setting true sends fmc_power_enable with both numeric arguments 0 and the
                    // last flag false; setting false throws.
                    CsaUsb.SDPCommand(CSA_USB.sdp_Command.fmc_power_enable, 0, 0, false);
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
