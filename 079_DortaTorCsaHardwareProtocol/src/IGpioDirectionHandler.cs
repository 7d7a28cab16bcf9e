using DortaTor.Csa.Config;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// Interface to set a pin's direction to read or write
    /// </summary>
    public interface IGpioDirectionHandler : IGpioBaseHandler, IConfigurable
    {
        /// <summary>
        /// True makes the masked pins outputs; false makes them inputs.
        /// </summary>
        bool AsOutput { get; set; }
    }
}
