/*
 * Connects the FPGA's JESD link registers to the JESD settings of three ChipControls, ab and cd
 * for the two links and master for both links together. It also keeps reference-clock dividers in
 * step with the link clocks and derives the SDRAM capture size. Initialize must run before
 * BindParameters, because BindParameters looks up registers on the Chip that Initialize installs
 * and adds a binding to that chip's PrivateParameterBindings. Two register controllers hold
 * parallel bindings: Controller maps each link to its own ChipControl, and ControllerMA maps both
 * links to master. Commit picks one of them by master.Enabled, while Read always uses Controller.
 */
using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using Chip.AD9694;
using Support.PluginExtensions;


namespace Chip.AD9694
{
    public class FpgaControl : ControlBase
    {
        public class ParameterValues
        {
            public VirtualParameter<decimal> refClock;

            public VirtualParameter<int> abDivider;

            public VirtualParameter<int> cdDivider;

            public VirtualParameter<int> maDivider;

            public VirtualParameter<bool> jesdClockError;

            public VirtualParameter<bool> jesdRecClockError;

            public VirtualParameter<bool> jesdResetError;

            public VirtualParameter<bool> jesdCGSError;

            public VirtualParameter<bool> jesdILASError;

            public VirtualParameter<bool> jesdFifoReadReady;
        }

        private ChipControl ab;
        private ChipControl cd;
        private ChipControl master;

        /// <summary>
        /// Handles to the virtual parameters created in the constructor; BindParameters and Update
        /// read and write them.
        /// </summary>
        public Chip.AD9694.FpgaControl.ParameterValues Parameters;
        private StandardCaptureParameters captureParameters;


        /// <summary>
        /// Holds the master-mode bindings. Commit uses it in place of the base Controller whenever
        /// master.Enabled is true.
        /// </summary>
        private Support.PluginExtensions.DeviceRegisterController ControllerMA { get; }

        public FpgaControl(AD9694CaptureChip chip, ChipControl ab, ChipControl cd, ChipControl master) : base(chip,
            Pairing.FPGA)
        {
            Parameters = new Chip.AD9694.FpgaControl.ParameterValues();


            this.ab = ab;
            this.cd = cd;
            this.master = master;

            // Created from the Chip set by the base constructor, before Initialize swaps in the
            // FPGA chip.
            ControllerMA = new DeviceRegisterController(Chip);

            captureParameters = new StandardCaptureParameters();
            // The reference clock defaults to 500000000, and each divider starts at 1.
            Parameters.refClock = CreateParam("ref_clock", 500000000M);
            Parameters.abDivider = CreateParam("AB_ref_clock_div", 1);
            Parameters.cdDivider = CreateParam("CD_ref_clock_div", 1);

            Parameters.maDivider = CreateParam("MA_ref_clock_div", 1);

            Parameters.jesdClockError = CreateGlobalParam("jesdClkErr", false);
            Parameters.jesdRecClockError = CreateGlobalParam("jesdRecClkErr", false);
            Parameters.jesdResetError = CreateGlobalParam("jesdResetErr", false);
            Parameters.jesdCGSError = CreateGlobalParam("jesdCgsErr", false);
            Parameters.jesdILASError = CreateGlobalParam("jesdIlasErr", false);

            Parameters.jesdFifoReadReady = CreateGlobalParam("fifoReadReady", false);

            // Replaces any OnUpdate action already set on ab and cd with an empty one.
            ab.OnUpdate = () => { };
            cd.OnUpdate = () => { };
        }


        /// <summary>
        /// Installs the FPGA chip that Find and BindParameters search. It adds the capture
        /// parameters to that chip's private set so the capture-size binding can read them.
        /// </summary>
        public void Initialize(IDeviceExChip fpgaChip)
        {
            Chip = fpgaChip;
            (fpgaChip).PrivateParameters.AddRange(captureParameters);
        }


        /// <summary>
        /// Tries the exact uid first, then the same uid with "virtual-parameter-" in front. The
        /// result is null when neither exists or when the match is not an IDeviceParameter of type
        /// T.
        /// </summary>
        private IDeviceParameter<T> Find<T>(string uid)
        {
            var res = (Chip).Parameters.FirstOrDefault(p => p.UniqueId == uid);
            if (res == null)
            {
                uid = "virtual-parameter-" + uid;
                res = Chip.Parameters.FirstOrDefault(p => p.UniqueId == uid);
            }

            return res as IDeviceParameter<T>;
        }


        /// <summary>
        /// Each clock DataChanged event reruns Update, so the dividers follow any change to the
        /// reference clock or a link clock.
        /// </summary>
        public void BindParameters()
        {
            Parameters.refClock.DataChanged += Update;
            ab.Jesd.Parameters.RefClock.DataChanged += Update;
            cd.Jesd.Parameters.RefClock.DataChanged += Update;
            master.Jesd.Parameters.RefClock.DataChanged += Update;


            // One-way bindings that turn each nonzero status register into true on its flag
            // parameter.
            Controller.BindFwd(Parameters.jesdClockError,
                Find<int>("jesd_clk_err"), f => (f != 0));

            Controller.BindFwd(Parameters.jesdRecClockError,
                Find<int>("jesd_rec_clk_err"), f => (f != 0));

            Controller.BindFwd(Parameters.jesdResetError,
                Find<int>("jesd_reset_err"), f => (f != 0));

            Controller.BindFwd(Parameters.jesdCGSError,
                Find<int>("jesd_cgs_err"), f => (f != 0));

            Controller.BindFwd(Parameters.jesdILASError,
                Find<int>("jesd_ilas_err"), f => (f != 0));

            Controller.BindFwd(Parameters.jesdFifoReadReady
                , Find<int>("fifo_read_ready"), f => (f != 0));

            // The register side holds the divider minus one, so a divider of 4 is written as 3 and
            // read back as 4.
            Controller.Bind(Find<int>("link0_div_ratio"), Parameters.abDivider, v => v - 1, v => v + 1);
            Controller.Bind(Find<int>("link1_div_ratio"), Parameters.cdDivider, v => v - 1, v => v + 1);


            var rm0 = Find<byte>("link0_m_param");
            var rm1 = Find<byte>("link1_m_param");

            Controller.Bind(Find<byte>("link0_l_param"), ab.Jesd.Parameters.L, f => (byte)f, r => r);
            Controller.Bind(Find<bool>("link0_scr_param"), ab.Jesd.Parameters.SCR);
            // The register takes 2^f − 1 of the JESD value, so 2 becomes 3. The capture-size
            // converter later adds 1 to this register to get the multiplier 4.
            Controller.Bind(rm0, ab.Jesd.Parameters.M, f => (byte)(Math.Pow(2, f) - 1), r => (int)Math.Log(r + 1, 2));
            Controller.Bind(Find<byte>("link0_f_param"), ab.Jesd.Parameters.F, f => (byte)(Math.Pow(2, f) - 1),
                r => (int)Math.Log(r + 1, 2));
            Controller.Bind(Find<byte>("link0_np_param"), ab.Jesd.Parameters.NP, f => (byte)f, r => r);
            Controller.Bind(Find<byte>("link0_k_param"), ab.Jesd.Parameters.K, f => (byte)f, r => r);

            Controller.Bind(Find<byte>("link1_l_param"), cd.Jesd.Parameters.L, f => (byte)f, r => r);
            Controller.Bind(Find<bool>("link1_scr_param"), cd.Jesd.Parameters.SCR);
            Controller.Bind(rm1, cd.Jesd.Parameters.M, f => (byte)(Math.Pow(2, f) - 1), r => (int)Math.Log(r + 1, 2));
            Controller.Bind(Find<byte>("link1_f_param"), cd.Jesd.Parameters.F, f => (byte)(Math.Pow(2, f) - 1),
                r => (int)Math.Log(r + 1, 2));
            Controller.Bind(Find<byte>("link1_np_param"), cd.Jesd.Parameters.NP, f => (byte)f, r => r);
            Controller.Bind(Find<byte>("link1_k_param"), cd.Jesd.Parameters.K, f => (byte)f, r => r);


            // link0 and link1 dividers are bound to maDivider on ControllerMA, the controller
            // that commits in master mode.
            ControllerMA.Bind(Find<int>("link0_div_ratio"), Parameters.maDivider, v => v - 1, v => v + 1);
            ControllerMA.Bind(Find<int>("link1_div_ratio"), Parameters.maDivider, v => v - 1, v => v + 1);

            // Both links are bound to the same master parameters, so a ControllerMA commit writes
            // identical JESD settings to link0 and link1.
            ControllerMA.Bind(Find<byte>("link0_l_param"), master.Jesd.Parameters.L, f => (byte)f, r => r);
            ControllerMA.Bind(Find<bool>("link0_scr_param"), master.Jesd.Parameters.SCR);
            ControllerMA.Bind(rm0, master.Jesd.Parameters.M, f => (byte)(Math.Pow(2, f) - 1), r => (int)Math.Log(r + 1, 2));
            // The F and M bindings have a reverse conversion that undoes the exponent. For r = 3 it
            // gives log2(4) = 2.
            ControllerMA.Bind(Find<byte>("link0_f_param"), master.Jesd.Parameters.F, f => (byte)(Math.Pow(2, f) - 1),
                r => (int)Math.Log(r + 1, 2));
            ControllerMA.Bind(Find<byte>("link0_np_param"), master.Jesd.Parameters.NP, f => (byte)f, r => r);
            ControllerMA.Bind(Find<byte>("link0_k_param"), master.Jesd.Parameters.K, f => (byte)f, r => r);


            ControllerMA.Bind(Find<byte>("link1_l_param"), master.Jesd.Parameters.L, f => (byte)f, r => r);
            ControllerMA.Bind(Find<bool>("link1_scr_param"), master.Jesd.Parameters.SCR);
            ControllerMA.Bind(rm1, master.Jesd.Parameters.M, f => (byte)(Math.Pow(2, f) - 1), r => (int)Math.Log(r + 1, 2));
            ControllerMA.Bind(Find<byte>("link1_f_param"), master.Jesd.Parameters.F, f => (byte)(Math.Pow(2, f) - 1),
                r => (int)Math.Log(r + 1, 2));
            ControllerMA.Bind(Find<byte>("link1_np_param"), master.Jesd.Parameters.NP, f => (byte)f, r => r);
            ControllerMA.Bind(Find<byte>("link1_k_param"), master.Jesd.Parameters.K, f => (byte)f, r => r);


            // These sources trigger the capture-size conversion whenever any of them changes. The
            // M registers are included because the size depends on them.
            var sources = new IDeviceParameter[]
            {
                captureParameters["bytespersample"],
                captureParameters["samplecount"],
                captureParameters["iscomplex"],
                rm0,
                rm1
            };


            const string VirtualParameterPrefix = "virtual-parameter-";

            // capture_size_sdram is the count of 0x10000-byte buffers needed for the transfer,
            // rounded up and doubled for complex data.
            Chip.PrivateParameterBindings.CreateBinding(Chip.Parameters["capture_size_sdram"], sources,
                new ActionConverter((provider, consumer) =>
                {
                    var m0 = provider.GetData<byte>("link0_m_param") + 1;
                    var m1 = provider.GetData<byte>("link1_m_param") + 1;

                    var value = (provider.GetData<bool>(VirtualParameterPrefix + "iscomplex") ? 2 : 1);

                    var count = provider.GetData<BigInteger>(VirtualParameterPrefix + "samplecount");
                    var bytesPerSample = provider.GetData<int>(VirtualParameterPrefix + "bytespersample");


                    // Worked example: M registers 3 and 1 give 4 and 2, so the larger is 4. With
                    // 100000 samples at 2 bytes that is 800000 bytes, or 12 buffers with 13568
                    // bytes left over. Rounding up gives 13, and doubling for complex data gives
                    // 26.
                    var maxm1m0 = Math.Max(m0, m1);

                    var transferBytes = maxm1m0 * count * bytesPerSample;

                    var bufferCount = BigInteger.DivRem(transferBytes, 0x00010000, out var rem);
                    var bufferCountCeil = rem > 0 ? bufferCount + 1 : bufferCount;

                    consumer.SetFirst((bufferCountCeil * value));
                }));
        }

        /// <summary>
        /// Only one binding set is written per commit, so the other controller's view of the link
        /// registers is not pushed.
        /// </summary>
        public void Commit()
        {
            if (master.Enabled)
            {
                ControllerMA.Commit();
            }
            else
            {
                Controller.Commit();
            }
        }

        /// <summary>
        /// Reads back through the per-link controller even when master mode is enabled.
        /// </summary>
        public void Read()
        {
            Controller.Read();
        }

        /// <summary>
        /// In master mode both per-link dividers are forced to 1. Otherwise each divider is the
        /// reference clock divided by that link's clock, using integer division.
        /// </summary>
        private void Update(Object obj, DeviceDataChangedEventArgs evt)
        {
            if (master.Enabled)
            {
                Parameters.abDivider.Data = 1;
                Parameters.cdDivider.Data = 1;
            }
            else
            {
                // With a 500 MHz reference, a 250 MHz ab clock and a 125 MHz cd clock, the
                // dividers become 2 and 4. A link clock of zero makes the division throw
                // DivideByZeroException.
                var abRate = (long)ab.Jesd.Parameters.RefClock.Data;
                var cdRate = (long)cd.Jesd.Parameters.RefClock.Data;
                var refRate = (int)Parameters.refClock.Data;
                Parameters.abDivider.Data = (int)(refRate / abRate);
                Parameters.cdDivider.Data = (int)(refRate / cdRate);
            }
        }

        private long gcd(long a, long b)
        {
            if (a == 0) return b;
            return gcd(b % a, a);
        }

        private long lcd(long a, long b)
        {
            return (a * b) / gcd(a, b);
        }
    }
}
