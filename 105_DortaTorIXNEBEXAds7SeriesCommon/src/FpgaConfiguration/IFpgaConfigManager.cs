/*
 * Loads an FPGA configuration descriptor and exposes the last one loaded.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration
{
    public interface IFpgaConfigManager
    {
        void LoadConfig(FpgaConfigDescriptor fpgaConfig);
        FpgaConfigDescriptor LastLoadedConfig { get; set; }
    }
}
