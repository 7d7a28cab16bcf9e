/*
 * Concrete ADS8_V1 driver. The constructor runs Init, which fills generalDeviceInfo with the base
 * "B" hardware version and the ".ADS8V1" extension used to find configuration files, and builds
 * PowerSupplies over the same CsaUsb. The single FMC slot, P1, is described by FRU data read
 * through the base class. FMC power can only be switched on.
 */
using System;
using DortaTor.IPMI;
using DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8.USB;
using DortaTor.IXNEBEX.Hardware.ADS72.Firmware.ADS8Vx;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8
{
    // ADS8 driver does NOT support concurrent access to the interface. Use multiple driver instances to provide multiple apps with
    // access to the same interface.
    public class Driver_ADS8_V1 : Driver_ADS8
    {
        private PowerSupplies powerSupplies;
        
        public Driver_ADS8_V1(CSA_USB csaUsb)
            : base(csaUsb)
        {
            // The base constructor has already set CsaUsb, which Init needs for PowerSupplies.
            Init();
        }

        public PowerSupply[] GetCarrierVoltages(bool updateFirst)
        {
            return this.powerSupplies.GetAllPowerSupplyValues(true);
        }

        public PowerSupplies PowerSupplies
        {
            get
            {
                return this.powerSupplies;
            }
        }

        public override void Init()
        {
            base.Init();

            // With these values, a "LVCMOS-1.8V" config resolves to CMOS.B.ADS8V1, falling back to
            // CMOS.A.ADS8V1.
            var deviceInfoBuilder = new GeneralDeviceInfo
            {
                FpgaPartNum = "?",
                HardwareModel = "ADS8_V1",
                HardwareVersion = base.HardwareVersion,
                ModelExtension = ".ADS8V1",
                NumFMCs = 1
            };
            generalDeviceInfo = deviceInfoBuilder;
            this.powerSupplies = new PowerSupplies(base.CsaUsb);
        }
        
        public override bool IsFpgaImageLoaded
        {
            get
            {
                return base.CsaUsb.IsFpgaConfigLoaded();
            }
        }

        public override string FriendlyName
        {
            get
            {
                return "Driver_ADS8_V1";
            }
        }

        public override string GetAttachedModule(int p)
        {
            // p is a zero-based slot index; 0 is P1, and any other value reports "None".
            switch (p)
            {
                case 0:     // P1
                    return this.FMC1_GetAttachedModule();
                default:
                    return "None";
            }
        }

        public override FRU_Collection FRU_Data
        {
            get
            {
                FRU_Collection fruCollection = new FRU_Collection();
                // Reads the EEPROM on every access; the P1 entry is null when nothing can be read.
                fruCollection.Add("P1", FMC1_FRUData);
                return fruCollection;
            }
        }

        protected override double DDRInitialFreq
        {
            get { return 200e6; }
        }

        public override eADS7HardwareModel HardwareModel
        {
            get
            {
                return eADS7HardwareModel.ADS8_V1;
            }
        }

        public override bool FMCPowerEnable
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                // Only true is supported. Setting false throws, and so does reading the property.
                if (value == true)
                {
                    if (!this.EnableFMCSupply())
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

        public override bool EnableFMCSupply()
        {
            // A status code of 0 from the board counts as success.
            return CsaUsb.TurnOnFmcSupplies() == 0;
        }

        public override void DisableFMCSupply()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns "None" when no FRU data is read and "" when the manufacturer is not the expected
        /// one, after logging to the console. Returns "Unknown" if anything throws; otherwise it
        /// returns the board part number. The manufacturer check is an exact, case-sensitive string
        /// compare.
        /// </summary>
        private string FMC1_GetAttachedModule()
        {
            FRU_Data data = null;
            try
            {
                data = this.FMC1_FRUData;
                if (data == null)
                {
                    return "None";
                }
                else if (data.BoardInfoArea.BoardManufacturer != "DortaTor")
                {
                    Console.WriteLine("ADS7: The board connected to P1 is not an DortaTor board. Only DortaTor' boards are supported. The board appears to be designed by " + data.BoardInfoArea.BoardManufacturer + ".");
                    return "";
                }
            }
            catch
            {
                return "Unknown";
            }

            return data.BoardInfoArea.BoardPartNumber;            
        }
    }
}
