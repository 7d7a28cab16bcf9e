/*
 * Wraps the AD9695 capture FPGA for the ADS8v1 board on a HadFx3FpgaRegisterController. A JESD204B
 * sub-device and standard capture parameters are created and registered as internal parameters.
 * InitializeParameters binds the chip's link0_* register parameters to the JESD204B settings and
 * turns M plus the complex flag into capture_mode and data_type. It also sizes capture_size_sdram
 * by rounding the capture byte count up to whole units of 65536. The partial class's
 * image-provider part points at an ADS8v1 image file under PluginDirectory.
 */
using Chip.GenericFpga.HadFpgaSupport;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using System.Linq;
using System.Numerics;
using System;

namespace Chip.AD9695.FPGAs.ADS8V1
{
    /// <summary>
    /// This is the ADS8 AD9695 FPGA Wrapper for capture and SDRAM bindings.
    /// The IFpgaImageProvider supplies the FPGA image path. 
    /// </summary>
    public partial class AD9695FpgaADS8 : StandardMemoryChip, IFpgaImageProvider
    {
        /// <summary>
        /// Internal parameters are looked up in converters as this prefix plus their name, e.g.
        /// virtual-parameter-samplecount.
        /// </summary>
        private const string VirtualParameterPrefix = "virtual-parameter-";
        private readonly Jesd204BSubDevice jesd204BInterface;
        public AD9695FpgaADS8()
            : base(new HadFx3FpgaRegisterController())
        {
            // Created first because the JESD204BSettings read in the loop below goes through this
            // field.
            this.jesd204BInterface = new Jesd204BSubDevice();
            this.jesd204BInterface.SubDeviceName = "FpgaJesd204BInterface";
            this.AddChild(jesd204BInterface);

            // Setup the Capture Parameters
            this.StandardCaptureParameters = new StandardCaptureParameters();
            // Makes the capture and JESD204B parameters usable as binding providers and consumers
            // next to the chip's register parameters.
            foreach (IDeviceParameter parameter in this.StandardCaptureParameters.Concat(this.JESD204BSettings))
            { this.InternalParameters.Add(parameter); }
        }

        /// <summary>
        /// Pass-through to the sub-device's settings, shared by the child and the bindings.
        /// </summary>
        public  StandardJesd204BParameters JESD204BSettings => jesd204BInterface.JESD204BSettings;

        public StandardCaptureParameters StandardCaptureParameters { get; set; }

        /// <summary>
        /// Delegates to the binding set that holds the bindings created in InitializeParameters.
        /// </summary>
        public void RefreshBindings()
        {
            this.InternalParameterBindings.RefreshBindings();
        }
        protected override void InitializeParameters()
        {
            StandardJesd204BParameters jesd = this.JESD204BSettings;
            this.InternalParameterBindings.CreateBinding(
                new IDeviceParameter[] {
                    this.Parameters["link0_m_param"],
                    this.Parameters["capture_mode"],
                },
                new IDeviceParameter[] {
                    jesd["m"],
                    this.StandardCaptureParameters["iscomplex"], 
                },
                new ActionConverter(
                (provider, consumer) =>
                {
                    // The M register value goes unchanged into the JESD204B M setting; m + 1 is
                    // what the mode arithmetic uses.
                    byte m = provider.GetFirst<byte>();
                    consumer.SetFirst(m);

                    double captureMode;
                    int dataType;
                    bool isComplex = provider.GetData<bool>(VirtualParameterPrefix + "iscomplex");
                    // For complex capture the value is (m + 1) / 2 with data_type 1; for real
                    // capture it is m + 1 with data_type 0. With m = 7 that is 4 or 8.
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
                    // Truncated log2 of the value: m = 7 gives 2 complex or 3 real; m = 4 real
                    // gives log2(5) ≈ 2.32 → 2; m = 0 complex gives -1. data_type bypasses the
                    // consumer and is set on the parameter directly.
                    consumer.SetData("capture_mode", (int)Math.Log(captureMode, 2));
                    ((IDeviceParameter<int>)this.Parameters["data_type"]).Data = dataType;
                }));

            // These five bindings copy L, F, NP, SCR (bool) and K from the chip's register
            // parameters into the JESD204B settings without conversion.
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

            // The capture size depends on these four parameters, which the converter reads back
            // under the virtual prefix.
            IDeviceParameter[] deps = new IDeviceParameter[]
                {
                    this.StandardCaptureParameters["bytespersample"],
                    this.StandardCaptureParameters["samplecount"],
                    jesd["m"],
                    this.StandardCaptureParameters["iscomplex"],
                };

            this.InternalParameterBindings.CreateBinding(this.Parameters["capture_size_sdram"], deps, new ActionConverter(
                (provider, consumer) =>
                {
                    int iqCount = (provider.GetData<bool>(VirtualParameterPrefix + "iscomplex") ? 2 : 1);
                    /* Calculate the sample count */
                    BigInteger sampleCount, remainder;
                    // Divides (m + 1) × samplecount × bytespersample by 65536 in BigInteger and
                    // rounds up. With m = 3, samplecount = 8192 and bytespersample = 2, the
                    // product is 65536, giving quotient 1 and remainder 0, so the result is 1.
                    // With samplecount = 8193 the product is 65544, leaving remainder 8, so the
                    // result is 2.
                    sampleCount = BigInteger.DivRem((provider.GetData<byte>(VirtualParameterPrefix + "m") + 1)
                        * (provider.GetData<BigInteger>(VirtualParameterPrefix + "samplecount")
                        * provider.GetData<int>(VirtualParameterPrefix + "bytespersample")), 65536, out remainder);

                    if (remainder > 0) 
                        sampleCount += 1;
                    // Complex capture doubles the rounded count, e.g. 1 becomes 2.
                    consumer.SetFirst(sampleCount * iqCount);
                }));
        }
    }
}
