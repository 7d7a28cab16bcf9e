/*
 * Wraps the AD9695 capture FPGA for the ADS7v2 board. The constructor builds the chip on a
 * RaldarenSpiRegisterController, attaches a JESD204B sub-device and a set of standard capture
 * parameters, and registers both sets as internal parameters. InitializeParameters then binds the
 * chip's own link0_* register parameters to the JESD204B settings. It also derives capture_mode
 * and data_type from M and the complex flag, and sizes capture_size_sdram1 from the sample count.
 * The other part of this partial class resolves the FPGA image file under PluginDirectory for the
 * image provider interface.
 */
using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;

namespace Chip.AD9695.FPGAs.ADS7V2
{
    /// <summary>
    /// This is the ADS7 AD9695 FPGA Wrapper for capture and SDRAM bindings.
    /// The IFpgaImageProvider supplies the FPGA image path. 
    /// </summary>
    public partial class AD9695Fpga : StandardMemoryChip, DortaTor.Csa.Evaluation.Chips.Interfaces.IFpgaImageProvider
    {
        /// <summary>
        /// Converters read internal parameters (capture and JESD204B settings) from the provider
        /// under this prefix followed by the parameter name, e.g. virtual-parameter-iscomplex.
        /// </summary>
        private const string VirtualParameterPrefix = "virtual-parameter-";
        private readonly Jesd204BSubDevice jesd204BInterface;
        public AD9695Fpga()
            : base(new RaldarenSpiRegisterController(16,16))
        {
            // The sub-device must exist before the loop below, because JESD204BSettings reads
            // jesd204BInterface and would fail on null.
            this.jesd204BInterface = new Jesd204BSubDevice();
            this.jesd204BInterface.SubDeviceName = "FpgaJesd204BInterface";
            this.AddChild(jesd204BInterface);

            // Setup the Capture Parameters
            this.StandardCaptureParameters = new StandardCaptureParameters();
            // Registering the capture and JESD204B parameters as internal parameters lets the
            // bindings in InitializeParameters use them alongside the chip's own register
            // parameters.
            foreach (IDeviceParameter parameter in this.StandardCaptureParameters.Concat(this.JESD204BSettings))
            { this.InternalParameters.Add(parameter); }
        }

        /// <summary>
        /// Forwards to the sub-device, so the bindings and the child share one settings object.
        /// </summary>
        public StandardJesd204BParameters JESD204BSettings => jesd204BInterface.JESD204BSettings;

        public StandardCaptureParameters StandardCaptureParameters { get; set; }

        /// <summary>
        /// Delegates to the binding set that holds every binding created in InitializeParameters.
        /// </summary>
        public void RefreshBindings()
        {
            this.InternalParameterBindings.RefreshBindings();
        }
        protected override void InitializeParameters()
        {
            var jesd = this.JESD204BSettings;
            this.InternalParameterBindings.CreateBinding(
                new IDeviceParameter[] {
                    this.Parameters["link0_m_param"],
                    this.Parameters["capture_mode"],
                },
                new IDeviceParameter[] {
                    jesd["m"],
                    this.StandardCaptureParameters["iscomplex"],
                },
                new ActionConverter((provider, consumer) =>
                {
                    // link0_m_param is copied unchanged into the JESD204B M setting; the
                    // arithmetic below uses m + 1.
                    byte m = provider.GetFirst<byte>();
                    consumer.SetFirst(m);

                    double captureMode;
                    int dataType;
                    bool isComplex = provider.GetData<bool>(VirtualParameterPrefix + "iscomplex");
                    // Complex capture halves m + 1 and sets data_type 1; real capture keeps m + 1
                    // with data_type 0. For m = 3 this gives 2 or 4.
                    if (isComplex)
                    {
                        captureMode = (m + 1) / 2.0;
                        dataType = 1;
                    }
                    else
                    {
                        captureMode = m + 1;
                        dataType = 0;
                    }
                    // Stores log2 of that value, truncated by the int cast. m = 3 gives 1 complex
                    // or 2 real, m = 2 real gives log2(3) ≈ 1.58 → 1, and m = 0 complex gives
                    // log2(0.5) = -1. data_type is written straight to the parameter rather than
                    // through the consumer.
                    consumer.SetData("capture_mode", (int)Math.Log(captureMode, 2));
                    ((IDeviceParameter<int>)this.Parameters["data_type"]).Data = dataType;
                }));

            // The L, F, NP, SCR and K register parameters are each copied unchanged into the
            // matching JESD204B setting, one binding apiece; SCR is a bool, the rest are bytes.
            this.InternalParameterBindings.CreateBinding(this.Parameters["link0_l_param"], jesd["l"],
                new ActionConverter((provider, consumer) =>
                {
                    consumer.SetFirst(provider.GetFirst<byte>());
                }));

            this.InternalParameterBindings.CreateBinding(this.Parameters["link0_f_param"], jesd["f"],
                new ActionConverter((provider, consumer) =>
                {
                    consumer.SetFirst(provider.GetFirst<byte>());
                }));

            this.InternalParameterBindings.CreateBinding(this.Parameters["link0_np_param"], jesd["np"],
                new ActionConverter((provider, consumer) =>
                {
                    consumer.SetFirst(provider.GetFirst<byte>());
                }));

            this.InternalParameterBindings.CreateBinding(this.Parameters["link0_scr_param"], jesd["scr"],
                new ActionConverter((provider, consumer) =>
                {
                    consumer.SetFirst(provider.GetFirst<bool>());
                }));

            this.InternalParameterBindings.CreateBinding(this.Parameters["link0_k_param"], jesd["k"],
                new ActionConverter((provider, consumer) =>
                {
                    consumer.SetFirst(provider.GetFirst<byte>());
                }));

            // Inputs of the capture size binding below, read back by name with the virtual prefix.
            IDeviceParameter[] deps = new IDeviceParameter[]
                {
                    this.StandardCaptureParameters["bytespersample"],
                    this.StandardCaptureParameters["samplecount"],
                    jesd["m"],
                    this.StandardCaptureParameters["iscomplex"],
                };

            this.InternalParameterBindings.CreateBinding(this.Parameters["capture_size_sdram1"], deps, new ActionConverter(
                (provider, consumer) =>
                {
                    int iqCount = (provider.GetData<bool>(VirtualParameterPrefix + "iscomplex") ? 2 : 1);
                    /* Calculate the sample count */
                    BigInteger sampleCount, remainder;
                    // Ceiling of (m + 1) × samplecount × bytespersample / 64000, computed in
                    // BigInteger so large counts cannot overflow. With m = 1, samplecount = 16000
                    // and bytespersample = 2, the product is 64000, giving quotient 1 and
                    // remainder 0, so the result is 1. With samplecount = 16001 the remainder is
                    // 4, so the result is 2.
                    sampleCount = BigInteger.DivRem((provider.GetData<byte>(VirtualParameterPrefix + "m") + 1)
                        * (provider.GetData<BigInteger>(VirtualParameterPrefix + "samplecount")
                        * provider.GetData<int>(VirtualParameterPrefix + "bytespersample")), 64000, out remainder);

                    if (remainder > 0)
                        sampleCount += 1;
                    // The rounded size is doubled for complex capture, so the first example above
                    // becomes 2.
                    consumer.SetFirst(sampleCount * iqCount);
                }));
        }
    }
}
