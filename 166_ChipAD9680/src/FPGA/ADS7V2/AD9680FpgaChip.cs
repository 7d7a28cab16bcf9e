/*
 * Ties an FPGA capture board to the JESD204B and capture settings of the chip it serves. The
 * constructor builds a JESD204B sub-device and a capture-parameter set and adds both sets of
 * parameters to the internal parameter list. InitializeParameters then binds chip parameters to
 * those settings, so that changing a chip value pushes derived values into the JESD204B settings,
 * the capture mode and the SDRAM capture size. The class also resolves one fixed FPGA image file
 * under the plugin directory.
 */
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using System;
using System.Linq;
using System.Numerics;
using System.IO;
using IO = System.IO;

namespace Chip.AD9680.FPGA.ADS7V2
{
    public class AD9680FpgaChip : StandardMemoryChip, IFpgaImageProvider
    {
        private const string VirtualParameterPrefix = "virtual-parameter-";

        /// <summary>
        /// Created once in the constructor and exposed read-only; its JESD204BSettings are the
        /// consumers of most bindings below.
        /// </summary>
        private readonly Jesd204BSubDevice jesd204BInterface;
        private StandardCaptureParameters standardCaptureParameters;

        public AD9680FpgaChip()
            : base(new RaldarenSpiRegisterController(16, 16))
        {
            jesd204BInterface = new Jesd204BSubDevice();
            jesd204BInterface.SubDeviceName = "FpgaJesd204BInterface";
            // Registering the sub-device as a child comes before its settings are added to
            // InternalParameters below.
            AddChild(jesd204BInterface);
            StandardCaptureParameters = new StandardCaptureParameters();

            // Add all the parameters defined in the interface to the register manager as parameters.
            foreach (var parameter in StandardCaptureParameters.Concat(jesd204BInterface.JESD204BSettings))
            {
                // Only parameters added here are known to the binding manager, so
                // InitializeParameters can bind to them.
                InternalParameters.Add(parameter);
            }
        }

        public Jesd204BSubDevice Jesd204BInterface
        {
            get
            {
                return jesd204BInterface;
            }
        }

        public StandardCaptureParameters StandardCaptureParameters
        {
            get
            {
                return standardCaptureParameters;
            }

            set
            {
                standardCaptureParameters = value;
            }
        }

        /// <summary>
        /// Forwards to the binding manager, so every binding created in InitializeParameters is
        /// evaluated again.
        /// </summary>
        public void RefreshBindings()
        {
            InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// Both ids are ignored, so every caller gets the same path; the result is true only when
        /// that file exists on disk.
        /// </summary>
        public bool TryGetImagePath(string controllerId, string componentId, out string imagePath)
        {
            // Handle microcontroller/FPGA here.
            imagePath = Path.Combine(PluginDirectory, "FpgaImages", "ad9680_ads7v2.bin");

            return (!string.IsNullOrEmpty(imagePath)) && File.Exists(imagePath);
        }

        /// <summary>
        /// Returns the same path as TryGetImagePath, without checking that the file exists.
        /// </summary>
        public string GetImagePath(string controllerId, string componentId)
        {
            return System.IO.Path.Combine(PluginDirectory, "FpgaImages", "ad9680_ads7v2.bin");
        }
        protected override void InitializeParameters()
        {
            var jsettings = Jesd204BInterface.JESD204BSettings;
            // Set up parameter bindings.

            // Channel count and lane lates are dependent on the number of channels. Whenever channels are changed, update lanes accordingly.
            
            InternalParameterBindings.CreateBinding(
            new[] { Parameters["jesd204_m_param"], Parameters["capture_mode"] },
            new[] { jsettings["m"], StandardCaptureParameters["iscomplex"]},
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        // The chip's M value is copied unchanged into the JESD204B M setting.
                        consumer.SetFirst(provider.GetFirst<byte>());

                        double v2;
                        int data_type;
                        // Inside a binding, values are read under the parameter's unique id (the
                        // prefix plus the id), not under its display name.
                        if (provider.GetData<bool>(StandardCaptureParameters["iscomplex"].UniqueId))
                        {
                            // Complex data uses two converters per channel, so the channel count
                            // is half of M+1; for example M=3 gives (3+1)/2 = 2.
                            v2 = (provider.GetFirst<byte>() + 1) / 2.0;
                            data_type = 0x01; //complex
                        }
                        else
                        {
                            // For real data each converter is one channel, so M=3 gives 4.
                            v2 = provider.GetFirst<byte>() + 1;
                            data_type = 0x00;
                        }

                        // A count of 1 is raised to 2, so the logarithm below never yields 0 for
                        // one channel: real M=0 gives capture_mode 1, as does real M=1.
                        double captureMode = (v2 == 1) ? 2 : v2;
                        // The capture mode is the base-2 log of the channel count, truncated by
                        // the cast: 4 channels give 2, and 3 channels give log2(3)=1.58, which
                        // becomes 1.
                        consumer.SetData("capture_mode", (int)Math.Log(captureMode, 2));
                        ((IDeviceParameter<int>)Parameters["data_type"]).Data = data_type;
                    }));

            // This binding and the three after it copy L, F, SCR and K from the chip unchanged
            // into the JESD204B settings.
            InternalParameterBindings.CreateBinding(
            Parameters["jesd204_l_param"],
            jsettings["l"],
            new ActionConverter(
                (provider, consumer) =>
                {
                    consumer.SetFirst(provider.GetFirst<byte>());
                }));

            InternalParameterBindings.CreateBinding(
            Parameters["jesd204_f_param"],
            jsettings["f"],
            new ActionConverter(
                (provider, consumer) =>
                {
                    consumer.SetFirst(provider.GetFirst<byte>());
                }));

            InternalParameterBindings.CreateBinding(
            Parameters["jesd204_scr_param"],
            jsettings["scr"],
            new ActionConverter(
                (provider, consumer) =>
                {
                    consumer.SetFirst(provider.GetFirst<bool>());
                }));

            InternalParameterBindings.CreateBinding(
            Parameters["jesd204_k_param"],
            jsettings["k"],
            new ActionConverter(
                (provider, consumer) =>
                {
                    consumer.SetFirst(provider.GetFirst<byte>());
                }));

            // The SDRAM size is recomputed whenever any of these four values changes.
            IDeviceParameter[] capture_size_dependencies = new IDeviceParameter[]
            {
                StandardCaptureParameters["bytespersample"],
                StandardCaptureParameters["samplecount"],
                jsettings["m"],
                StandardCaptureParameters["iscomplex"]
            };
            InternalParameterBindings.CreateBinding(
            Parameters["capture_size_sdram"],
            capture_size_dependencies,
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        // Complex captures store two values per sample, which doubles the final
                        // block count.
                        int arraySize = provider.GetData<bool>(StandardCaptureParameters["iscomplex"].UniqueId) ? 2 : 1;
                        // BigInteger keeps large sample counts from overflowing: bytes = (M+1) ×
                        // samplecount × bytespersample.
                        BigInteger CaptureBytes = provider.GetData<byte>(jsettings["m"].UniqueId) + 1;
                        CaptureBytes = CaptureBytes * provider.GetData<BigInteger>(StandardCaptureParameters["samplecount"].UniqueId);
                        CaptureBytes = CaptureBytes * provider.GetData<int>(StandardCaptureParameters["bytespersample"].UniqueId);

                        BigInteger remainder;
                        // Size is counted in 64 KiB blocks: M=1, 65536 samples and 2 bytes give
                        // 262144 bytes, which is exactly 4 blocks.
                        BigInteger result = BigInteger.DivRem(CaptureBytes, 64 * 1024, out remainder);
                        // Any remainder rounds up, so 262145 bytes would need 5 blocks.
                        BigInteger sdramSize = remainder > 0 ? result + 1 : result;
                        // In the example above, a complex capture doubles 4 blocks to 8.
                        consumer.SetFirst(sdramSize*arraySize);
                    }));

        }

    }
}
