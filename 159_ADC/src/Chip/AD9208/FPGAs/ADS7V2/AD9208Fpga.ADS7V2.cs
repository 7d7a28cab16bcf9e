/*
 * Ties an AD9208 FPGA image for the ADS7V2 board to the JESD204B link and capture settings. The
 * constructor builds a JESD204B sub device and a set of capture parameters and registers all of
 * their parameters as internal ones. InitializeParameters then binds those parameters into the
 * FPGA's own parameters through converters, which either copy a value or compute one. The image
 * lookup methods resolve a fixed gzip file under the plugin directory.
 */
namespace Chip.AD9208.FPGAs.ADS7V2
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Numerics;
    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation.Boards;
    using DortaTor.Csa.Evaluation.Capture.Standard;
    using DortaTor.Csa.Evaluation.Chips;
    using DortaTor.Csa.Evaluation.Chips.Data;
    using DortaTor.Csa.Evaluation.Chips.Interfaces;
    using DortaTor.Csa.Evaluation.Chips.Standard;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
    using DortaTor.Csa.Objects;

    /// <summary>
    /// AD9208 FPGA.
    /// </summary>
    public class AD9208Fpga : StandardMemoryChip, IFpgaImageProvider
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
        /// The standard capture parameters
        /// </summary>
        private StandardCaptureParameters standardCaptureParameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="AD9208Fpga" /> class.
        /// </summary>
        public AD9208Fpga()
            : base(new RaldarenSpiRegisterController(16, 16))
        {
            // The sub device must exist before the loop below, which concatenates its settings; it
            // is added as a child, and InitializeParameters later reaches it through the
            // Jesd204BInterface property.
            this.jesd204BInterface = new Jesd204BSubDevice { SubDeviceName = @"FpgaJesd204BInterface" };
            this.AddChild(this.jesd204BInterface);
            this.StandardCaptureParameters = new StandardCaptureParameters();
            // Registering the capture and JESD settings as internal parameters lets the bindings
            // below name them as sources. The loop uses the capture parameter instance created on
            // the line above, so a later assignment through the setter does not register anything
            // here.
            foreach (var parameter in this.StandardCaptureParameters.Concat(this.jesd204BInterface.JESD204BSettings))
            {
                this.InternalParameters.Add(parameter);
            }
        }

        /// <summary>
        /// Gets the JESD204B interface.
        /// </summary>
        /// <value>The JESD204B interface.</value>
        public Jesd204BSubDevice Jesd204BInterface => this.jesd204BInterface;

        /// <summary>
        /// Gets or sets the standard capture parameters.
        /// </summary>
        /// <value>The standard capture parameters.</value>
        public StandardCaptureParameters StandardCaptureParameters
        {
            get => this.standardCaptureParameters;

            set => this.standardCaptureParameters = value;
        }

        /// <summary>
        /// Refreshes the bindings.
        /// </summary>
        public void RefreshBindings() => this.InternalParameterBindings.RefreshBindings();

        /// <summary>
        /// Gets the image path.
        /// </summary>
        /// <param name="controllerId">The controller identifier.</param>
        /// <param name="componentId">The component identifier.</param>
        /// <param name="imagePath">The image path.</param>
        /// <returns>true if the path to a valid image location is known.</returns>
        public bool TryGetImagePath(string controllerId, string componentId, out string imagePath)
        {
            // The path is built the same way as in GetImagePath and is assigned even when the
            // method returns false.
            imagePath = Path.Combine(this.PluginDirectory, @"FPGAImages", @"ad9208_image.ads7v2.gz");
            // Returns true only when a file exists on disk at that path.
            return !string.IsNullOrEmpty(imagePath) && File.Exists(imagePath);
        }
        #region IFpgaImageProvider
        /// <summary>
        /// Gets the image path.
        /// </summary>
        /// <param name="controllerId">The controller identifier.</param>
        /// <param name="componentId">The component identifier.</param>
        /// <returns>The fully qualified path to the image.</returns>
        public string GetImagePath(string controllerId, string componentId) => Path.Combine(this.PluginDirectory, @"FPGAImages", @"ad9208_image.ads7v2.gz");

        #endregion IFpgaImageProvider


        /// <summary>
        /// Called to initialize any device parameter.
        /// </summary>
        protected override void InitializeParameters()
        {
            // Every binding below takes its source values from these JESD settings or from
            // StandardCaptureParameters. Judging by which names each converter reads and which it
            // writes, data flows from the second argument of CreateBinding into the first.
            StandardJesd204BParameters jesdParams = this.Jesd204BInterface.JESD204BSettings;
            this.InternalParameterBindings.CreateBinding(
            new[]
            {
                          this.Parameters["link0_m_param"],
                          this.Parameters["capture_mode"]
            },
            new[]
            {
                jesdParams["m"],
                this.StandardCaptureParameters["iscomplex"]
            },
            new ActionConverter(
                (provider, consumer) =>
                {
                    // M is copied unchanged into link0_m_param and is then used to count
                    // converters.
                    var m = provider.GetFirst<byte>();
                    consumer.SetFirst(m);
                    // Inside a converter, source values are looked up by the virtual-parameter-
                    // prefix plus the source parameter's name.
                    var iscomplex = provider.GetData<bool>(VirtualParameterPrefix + @"iscomplex");
                    // There are M+1 channels, and complex capture pairs them, so the count is
                    // halved. For example, m=3 gives 2 when complex and 4 when real.
                    double adcConverterCount = iscomplex ? (m + 1.0d) / 2.0d : m + 1.0d;
                    // capture_mode is the base-2 logarithm truncated to an int: 2 gives 1, 4 gives
                    // 2 and 8 gives 3, while 3 (m=2, real) truncates 1.58 to 1. data_type is
                    // written straight to its parameter rather than through the consumer: 1 for
                    // complex and 0 for real.
                    consumer.SetData(@"capture_mode", (int)Math.Log(adcConverterCount, 2));
                    (this.Parameters["data_type"] as IDeviceParameter<int>).Data = iscomplex ? 1 : 0;
                }));
            // The L, F, NP and K bindings each copy one byte from the JESD setting to the matching
            // link0 parameter, with no conversion.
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
                        // Scrambling is read and written as a bool rather than a byte.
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

            // capture_size_sdram1 depends on four sources at once: sample width, sample count, M
            // and the complex flag.
            this.InternalParameterBindings.CreateBinding(
                this.Parameters["capture_size_sdram1"],
                new[] { this.StandardCaptureParameters["bytespersample"], this.StandardCaptureParameters["samplecount"], jesdParams["m"], this.StandardCaptureParameters["iscomplex"] },
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        // For complex capture the final rounded size is doubled.
                        var scale = provider.GetData<bool>(VirtualParameterPrefix + "iscomplex")
                            ? 2
                            : 1;
                        // The total is (M+1) × samplecount × bytespersample, computed as a
                        // BigInteger and divided by 65536 into a quotient and a remainder. For
                        // example, m=1 with 65536 samples of 2 bytes gives 262144, which is
                        // quotient 4 with remainder 0.
                        var value = BigInteger.DivRem
                            (
                              (provider.GetData<byte>(VirtualParameterPrefix + @"m") + 1) *
                              (provider.GetData<BigInteger>
                              (VirtualParameterPrefix + @"samplecount") * provider
                              .GetData<int>(VirtualParameterPrefix + @"bytespersample")), 65536, out BigInteger remainder);
                        // Any nonzero remainder rounds the quotient up. With m=0 and 1000 samples
                        // of 2 bytes, 2000 gives quotient 0 with remainder 2000, which becomes 1.
                        // Complex capture then turns the 4 from the example above into 8.
                        var reduced = (remainder > 0) ? value + 1 : value;
                        consumer.SetFirst(reduced * scale);
                    }));
        }
    }
}
