/*
 * Declares paired calls, one to process an Extension and one to remove it.
 */
using DortaTor.Csa.Plugins;

namespace DortaTor.Csa.Plugins.Extensions
{
    public interface IExtensionProcessor
    {
        void ProcessExtension(Extension extension);
        void RemoveExtension(Extension extension);
    }
}
