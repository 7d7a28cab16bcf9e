namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// An EvalBoard interface whose FPGA configuration can be queried and whose register space can be assigned
    /// </summary>
    public interface IConfigurableEvalBoardInterface : IEvalBoardInterface
    {
        /// <summary>
        /// The configuration of the EvalBoard
        /// </summary>
        string Configuration { get; }

        /// <summary>
        /// The version of the FPGA configuration
        /// </summary>
        string FpgaConfigurationVersion { get; }

        /// <summary>
        /// The type of connection to the device
        /// </summary>
        string DeviceConnectionType { get; }

        /// <summary>
        /// Indication if a supported FPGA configuration is loaded
        /// </summary>
        bool IsSupportedFpgaConfigLoaded { get; }

        /// <summary>
        /// Interface to register space
        /// </summary>
        IFpgaRegisterIo FpgaRegisterIo { get; set; }
    }
}
