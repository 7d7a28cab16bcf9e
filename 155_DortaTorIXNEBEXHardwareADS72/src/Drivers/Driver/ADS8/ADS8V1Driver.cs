/*
 * Concrete ADS8V1 driver in which each hardware operation goes to the DeviceController passed in.
 * The constructor calls Init, which runs the base initialisation and then builds the PowerSupplies
 * reader from the same controller.
 */
using DortaTor.IXNEBEX.HardwareControl;
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8
{
    public class ADS8V1Driver : ADS8Driver
    {
        public ADS8V1Driver(DeviceController csaUsb) : base(csaUsb)
        {
            Init();
        }

        public override bool IsFpgaImageLoaded
        {
            get
            {
                return CsaUsb.IsFpgaConfigLoaded();
            }
        }

        public override Dictionary<string, EvalBoardInfo> EvalBoardInfos
        {
            get
            {
                // A new dictionary is built on every read, and its single "P1" entry queries the
                // controller for board info each time.
                return new Dictionary<string, EvalBoardInfo>()
       {
         { "P1", Fmc1EvalBoardInfo }
       };
            }
        }

        public override AdsHardwareModel HardwareModel
        {
            get { return AdsHardwareModel.ADS8V1; }
        }

        public PowerSupplies PowerSupplies { get; private set; }

        public PowerSupply[] GetCarrierVoltages(bool updateFirst)
        {
            return this.PowerSupplies.GetAllPowerSupplyValues(true);
        }

        /// <summary>
        /// PowerSupplies stays null until this runs. The constructor calls it, so the property is
        /// set once construction finishes, and each later call replaces the instance.
        /// </summary>
        public override void Init()
        {
            base.Init();
            this.PowerSupplies = new PowerSupplies(CsaUsb);
        }

        public override bool EnableFMCSupply()
        {
            return CsaUsb.TurnOnFmcSupplies();
        }

        public override void DisableFMCSupply()
        {
            CsaUsb.TurnOffFmcSupplies();
        }
    }
}
