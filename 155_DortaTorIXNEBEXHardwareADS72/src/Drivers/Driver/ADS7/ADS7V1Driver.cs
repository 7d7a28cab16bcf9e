/*
 * Binds the ADS7 V1 board to the shared ADS7Driver base: it reports two connector slots, names its
 * hardware model and switches FMC supplies off through the ADM1166 helper of this class.
 */
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.HardwareControl;
using System.Collections.Generic;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
	public partial class ADS7V1Driver : ADS7Driver
	{
		public ADS7V1Driver(DeviceController csaUsb) : base(csaUsb)
		{
			// The overridden Init runs here, after the base constructor has already set CsaUsb.
			Init();
		}

		/// <summary>
		/// A new dictionary is built on each access, so both board-info queries go to the device
		/// every time.
		/// </summary>
		public override Dictionary<string, EvalBoardInfo> EvalBoardInfos => new Dictionary<string, EvalBoardInfo>
		{
			{ "P1", CsaUsb.GetBoardInfoOnDefaultConnector() },
			{ "P2", CsaUsb.GetBoardInfoOnFMC2() }
		};

		public override AdsHardwareModel HardwareModel => AdsHardwareModel.ADS7V1;

		public override void Init()
		{
			// When an FPGA image is already loaded, all base initialisation is skipped, including
			// DDR clock setup.
			if (IsFpgaImageLoaded == false)
				base.Init();
		}

		public override void DisableFMCSupply()
		{
			// Supplies are switched off in the order 2, 1, 4, 3, one register write each.
			ADM1166_EnableSupply(2, false);
			ADM1166_EnableSupply(1, false);
			ADM1166_EnableSupply(4, false);
			ADM1166_EnableSupply(3, false);
		}
	}
}
