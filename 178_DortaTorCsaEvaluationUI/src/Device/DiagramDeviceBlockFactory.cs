using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.UI.Device
{
    /// <summary>
    /// Defines a factory for instantiating diagram device blocks for the UI.
    /// </summary>
    public sealed class DiagramDeviceBlockFactory : IDeviceBlockFactory
    {
        /// <summary>
        /// Creates a diagram device block for controlling the hardware based on the specified device model.
        /// </summary>
        /// <param name="deviceModelElement">The device model XML element.</param>
        /// <returns>The device block.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "'block' instance must be returned, so it cannot be disposed.")]
        public IDeviceBlock CreateDeviceBlock(XElement deviceModelElement)
        {
            DiagramDeviceBlock block = null;

            // A null model produces a null block instead of an exception.
            if (deviceModelElement != null)
            {
                block = new DiagramDeviceBlock();
                // The model is wrapped in a BlockInfo element, which is the root that Deserialize
                // is handed. The caller owns the returned block and must dispose of it.
                block.Deserialize(new XElement("BlockInfo", deviceModelElement));
            }

            return block;
        }
    }
}
