/*
 * Declares one callback that receives an ExtensionConfiguration to process.
 */
namespace DortaTor.Csa.Plugins.Extensions
{
    public interface IExtensionConfigurationProcessor
    {
        void ProcessExtensionConfiguration(ExtensionConfiguration configuration);
    }
}
