using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// Provides a standard JESD204C parameter set for channels.
    /// </summary>
    public class StandardJesd204CParameters : StandardJesd204BParameters
    {
        #region Private Fields

        /// <summary>
        /// The multi
        /// </summary>
        private IDeviceParameter<byte> m;
        /// <summary>
        /// Identifies the number of bits that the JESD transceiver contains.
        /// </summary>
        private IDeviceParameter<byte> bkw;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardJesd204CParameters"/> class.
        /// </summary>
        public StandardJesd204CParameters() : base()
        {
            // Runs after the base constructor, so UniquePrefix and Parameters from the base set
            // are already available.
            Initialize();
        }

        #endregion Public Constructors

        #region Public Properties

        // M	8	Number of converters per link

        /// <summary>
        /// Gets or sets the m.
        /// </summary>
        /// <value>
        /// The m.
        /// </value>
        public byte M
        {
            get { return m.Data; }
            set { m.Data = value; }
        }

        /// <summary>
        /// Identifies the number of bits that the JESD transceiver contains.
        /// </summary>
        public byte BkW
        {
            get { return bkw.Data; }
            set { bkw.Data = value; }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            var byteConv = new ByteRangeConverter();

            // Both parameters are virtual and use the byte range converter. M starts at 0 and BkW
            // at 0x42.
            m = new VirtualParameter<byte>("M", UniquePrefix + "m", 0, byteConv);
            // Adding to Parameters puts these values in the same set as the inherited JESD204B
            // parameters.
            Parameters.Add(m);

            bkw = new VirtualParameter<byte>("BkW", UniquePrefix + "bkw", 0x42, byteConv);
            Parameters.Add(bkw);
        }

        #endregion Private Methods
    }
}
