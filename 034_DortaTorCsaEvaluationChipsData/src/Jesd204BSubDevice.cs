using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.Chips.Data
{
    /// <summary>
    /// JESD204B implementation for deviceEvaluationDevice.  Implements <see cref="IJesd204BDevice"/> interface.
    /// </summary>
    /// <seealso cref="SubDeviceBase" />
    /// <seealso cref="IJesd204BDevice" />
    public class Jesd204BSubDevice : SubDeviceBase, IJesd204BDevice
    {
        /// <summary>
        /// Gets the configuration parameters for the device.
        /// Each item in the list must be unique (i.e. no duplicate instances allowed).
        /// Class libraries that define parameters needing automatic variable name generation should use the <see cref="DeviceConfigurationParameter.SubstituteKeyword(string)" /> method.
        /// </summary>
        /// <value>
        /// The configuration parameters.
        /// </value>
        public override IDeviceParameterCollection Parameters => this.JESD204BSettings;

        /// <summary>
        /// Gets the JESD204B settings.
        /// </summary>
        public StandardJesd204BParameters JESD204BSettings { get; } = new StandardJesd204BParameters();
    }
}
