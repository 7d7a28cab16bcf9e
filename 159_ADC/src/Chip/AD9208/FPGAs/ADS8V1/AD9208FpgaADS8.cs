/*
 * Connects an AD9208 FPGA image for the ADS8V1 board to the JESD204B link and capture settings, on
 * top of the generic FPGA chip and an FX3 register controller. Construction creates the JESD204B
 * sub device and the capture parameters and adds all of them to the internal parameters.
 * InitializeParameters then binds each source to an FPGA parameter through a converter that copies
 * or computes the value. The image path methods override the base versions and point at a fixed
 * gzip file under the plugin directory.
 */
namespace Chip.AD9208.FPGAs.ADS8V1
{
    using System.IO;
    using System.Linq;
    using System.Numerics;
    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation.Capture.Standard;
    using DortaTor.Csa.Evaluation.Chips.Data;
    using DortaTor.Csa.Evaluation.Chips.Interfaces;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
    using DortaTor.Csa.Objects;
    using Chip.GenericFpga;
    using Chip.GenericFpga.HadFpgaSupport;

    /// <summary>
    /// AD9208FPGA wrapper class.
    /// </summary>
    /// <seealso cref="Chip.GenericFpga.GenericFpgaChip" />
    public class AD9208FpgaADS8 : GenericFpgaChip
    {
        /// <summary>
        /// The virtual parameter prefix.
        /// </summary>
        private const string VirtualParameterPrefix = "virtual-parameter-";

        /// <summary>
        /// The JESD204B sub device
        /// </summary>
        private readonly Jesd204BSubDevice jesd204BInterface;
        // FPGA part settings.

        /// <summary>
        /// Initializes a new instance of the <see cref="AD9208FpgaADS8"/> class.
        /// </summary>
        public AD9208FpgaADS8()
            : base(new HadFx3FpgaRegisterController())
        {
            // Created and attached before the loop, because the loop reads its JESD204BSettings;
            // InitializeParameters reaches it through the Jesd204BInterface property.
            this.jesd204BInterface = new Jesd204BSubDevice { SubDeviceName = @"FpgaJesd204BInterface" };
            this.AddChild(this.jesd204BInterface);
            this.StandardCaptureParameters = new StandardCaptureParameters();
            // Each capture and JESD parameter is added as an internal parameter so the bindings
            // can use it as a source. The loop uses the StandardCaptureParameters instance
            // assigned just above.
            foreach (IDeviceParameter parameter in this.StandardCaptureParameters.Concat(this.jesd204BInterface.JESD204BSettings))
            {
                this.InternalParameters.Add(parameter);
            }
        }

        /// <summary>
        /// Gets the JESD204B interface.
        /// </summary>
        /// <value>The JESD204B interface.</value>
        public Jesd204BSubDevice Jesd204BInterface => this.jesd204BInterface;

        #region IStandardCaptureEngine

        /// <summary>Gets the standard capture parameters.</summary>
        /// <value>The standard capture parameters.</value>
        public StandardCaptureParameters StandardCaptureParameters { get; set; }

        #endregion IStandardCaptureEngine

        /// <summary>
        /// Refreshes the bindings.
        /// </summary>
        public void RefreshBindings() => this.InternalParameterBindings.RefreshBindings();
        #region IFpgaImageProvider

        /// <summary>
        /// Tries the get image path.
        /// </summary>
        /// <param name="controllerId">The controller identifier.</param>
        /// <param name="componentId">The component identifier.</param>
        /// <param name="imagePath">The image path.</param>
        /// <returns>true if an image is properly available.</returns>
        public override bool TryGetImagePath(string controllerId, string componentId, out string imagePath)
        {
            // The path is assigned whether or not the file exists.
            imagePath = Path.Combine(this.PluginDirectory, @"FPGAImages", @"ad9208_image.ads8v1.gz");
            // Returns false when no file is found at the combined path; GetImagePath returns the
            // same path without this check.
            return !string.IsNullOrEmpty(imagePath) && File.Exists(imagePath);
        }

        /// <summary>
        /// Gets the image path.
        /// </summary>
        /// <param name="controllerId">The controller identifier.</param>
        /// <param name="componentId">The component identifier.</param>
        /// <returns>The fully qualified path to the image.</returns>
        public override string GetImagePath(string controllerId, string componentId) => Path.Combine(this.PluginDirectory, @"FPGAImages", @"ad9208_image.ads8v1.gz");

        #endregion IFpgaImageProvider

        /// <summary>
        /// Called to initialize any device parameter.
        /// </summary>
        protected override void InitializeParameters()
        {
            // In each CreateBinding call, the converter reads from the second argument and writes
            // into the first.
            StandardJesd204BParameters jesdParams = this.Jesd204BInterface.JESD204BSettings;

            this.InternalParameterBindings.CreateBinding(
                new[] { this.Parameters["link0_m_param"] },
                new[] { jesdParams["m"], this.StandardCaptureParameters["iscomplex"] },
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        // Only M is forwarded here: link0_m_param receives it unchanged, and no
                        // capture mode or data type is derived from it.
                        var m = provider.GetFirst<byte>();
                        consumer.SetFirst(m);
                    }));
            // L, F, NP and K are each forwarded as a single byte, with no conversion.
            this.InternalParameterBindings.CreateBinding(
                this.Parameters["link0_l_param"],
                jesdParams["l"],
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        consumer.SetFirst(provider.GetFirst<byte>());
                    }));
            this.InternalParameterBindings.CreateBinding(
                this.Parameters["link0_f_param"],
                jesdParams["f"],
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        consumer.SetFirst(provider.GetFirst<byte>());
                    }));
            this.InternalParameterBindings.CreateBinding(
               this.Parameters["link0_np_param"],
               jesdParams["np"],
               new ActionConverter(
                   (provider, consumer) =>
                   {
                       consumer.SetFirst(provider.GetFirst<byte>());
                   }));
            this.InternalParameterBindings.CreateBinding(
               this.Parameters["link0_scr_param"],
               jesdParams["scr"],
               new ActionConverter(
                   (provider, consumer) =>
                   {
                       // Scrambling is carried as a bool rather than a byte.
                       consumer.SetFirst(provider.GetFirst<bool>());
                   }));
            this.InternalParameterBindings.CreateBinding(
                this.Parameters["link0_k_param"],
                jesdParams["k"],
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        consumer.SetFirst(provider.GetFirst<byte>());
                    }));

            // capture_size_sdram depends on sample width, sample count, M and the complex flag
            // together.
            this.InternalParameterBindings.CreateBinding(
              this.Parameters["capture_size_sdram"],
              new[] { this.StandardCaptureParameters["bytespersample"], this.StandardCaptureParameters["samplecount"], jesdParams["m"], this.StandardCaptureParameters["iscomplex"] },
              new ActionConverter(
                  (provider, consumer) =>
                  {
                      // Complex capture doubles the rounded size.
                      var scale = provider.GetData<bool>(VirtualParameterPrefix + "iscomplex")
                          ? 2
                          : 1;
                      // Sources are fetched by the virtual-parameter- prefix plus their name. The
                      // product (M+1) × samplecount × bytespersample is computed as a BigInteger
                      // and split by 65536 into a quotient and a remainder. For example, m=3 with
                      // 32768 samples of 4 bytes gives 524288, which is quotient 8 with remainder
                      // 0.
                      var value = BigInteger.DivRem
                          (
                              (provider.GetData<byte>(VirtualParameterPrefix + @"m") + 1) *
                              (provider.GetData<BigInteger>(VirtualParameterPrefix + @"samplecount") *
                               provider.GetData<int>(VirtualParameterPrefix + @"bytespersample")), 65536, out BigInteger remainder);
                      // A nonzero remainder rounds the quotient up, so 100 samples of 2 bytes with
                      // m=0 (a total of 200) give 1 rather than 0. The 8 above becomes 16 when
                      // capture is complex.
                      var reduced = (remainder > 0) ? value + 1 : value;
                      consumer.SetFirst(reduced * scale);
                  }));
        }
    }
}
