/*
 * Binds the ADS7 V2 board to ADS7Driver with a single connector slot, and hands FMC supply
 * shut-off to the device controller instead of an I2C monitor.
 */
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
	public partial class ADS7V2Driver : ADS7Driver
	{
		/// <summary>
		/// Member order is reading order: GetPowerMonitoringValues casts indices 0 to 10 straight
		/// to PsuName, so reordering or inserting members changes which raw codes each name
		/// receives.
		/// </summary>
		internal enum PsuName
		{
			FPGA_1V0,
			VCC3V3,
			FPGA_1V8,
			VCC1V5,
			FPGA_1V0_MGT,
			FMC_3V3,
			FMC_1V8,
			FPGA_2V0,
			FPGA_1V2_MGT,
			
			VIN_12V,
			FMC_12V
		}
		
		internal struct PowerResult
		{
			internal double Voltage;
			internal double Current;
		}

        public ADS7V2Driver(DeviceController csaUsb) : base(csaUsb)
        {
            // As in V1, Init only runs base initialisation and DDR clock setup while no FPGA image
            // is loaded.
            Init();
        }

        public override Dictionary<string, EvalBoardInfo> EvalBoardInfos => new Dictionary<string, EvalBoardInfo>
        {
            { "P1", CsaUsb.GetBoardInfoOnDefaultConnector() }
        };

        public override AdsHardwareModel HardwareModel => AdsHardwareModel.ADS7V2;

        public override void Init()
        {
            if (IsFpgaImageLoaded == false)
                base.Init();
        }

        public override void DisableFMCSupply()
        {
            CsaUsb.TurnOffFmcSupplies();
        }
    }
}
