using System;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration
{
    /// <summary>
    /// This class contains all the data associated with what is stored in the Xilinx Artix7 FPGA.
    /// </summary>
    public class FpgaConfigDescriptor
    {
        /// <summary>
        /// supported parts, used as key to generic config parts used for firmware configuration
        /// </summary>
        public string ConfigName { get; set; }
        /// <summary>
        /// build date of the firmware. This can be used to identify compatible FPGA board support file set
        /// </summary>
        public DateTime BuildDate { get; set; }
        /// <summary>
        /// supported parts, this is the part that is actually configured for this board. 
        /// Also used as an identifier for compatible board support set.
        /// </summary>
        public string PartNumber { get; set; }
        /// <summary>
        /// full path of Xilinx SPI Flash configuration bitfile
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// Indicates that this firmware file is formatted as a Xilinx-specific bitfile
        /// </summary>
        public bool IsBitFile { get; set; }
        /// <summary>
        /// Starting offset in Spi Flash. If the file at FilePath is of type bitfile, this is the offset into the file where the spi flash data starts.
        /// </summary>
        public int StartingOffset { get; set; }
    }

    /// <summary>
    /// This class is used to create the above data structures
    /// </summary>
    public class FpgaConfigDescriptorFactory
    {
        #region Constructor and Private Members

        private IConfigPathCreator configPathCreator;

        /// <summary>
        /// inject the configPathCreator
        /// </summary>
        /// <param name="configPathCreator"></param>
        public FpgaConfigDescriptorFactory(IConfigPathCreator configPathCreator)
        {
            this.configPathCreator = configPathCreator;
        }

        #endregion Constructor and Private Members
        #region Factory API

        /// <summary>
        /// used to create a FpgaConfigDescriptor
        /// </summary>
        /// <param name="configName"></param>
        /// <returns></returns>
        public FpgaConfigDescriptor Create(string configName)
        {
            // Every field except FilePath and ConfigName keeps this placeholder value: minimum
            // date, part "Unknown", offset 0, not a bitfile.
            FpgaConfigDescriptor descriptor = new FpgaConfigDescriptor() 
            {
                BuildDate = DateTime.MinValue,
                PartNumber = "Unknown",
                StartingOffset = 0,
                IsBitFile = false,
                FilePath = null,
                ConfigName = configName
            };

            // The path comes entirely from the injected creator; a null creator throws here.
            string filePath = configPathCreator.CreatePath(configName);
            descriptor.FilePath = filePath;

            return descriptor;
        }

        #endregion Factory API

    }
}
