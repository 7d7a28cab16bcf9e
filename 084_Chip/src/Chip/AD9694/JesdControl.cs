/*
 * Holds the JESD204B link settings for one chip and keeps them consistent. Its properties decode
 * the raw stored fields: several are stored one less than their value, and M is stored as a
 * power-of-two exponent. Changes to L, M, F, N, NP or the reference clock divider rerun Update
 * through handlers wired in the constructor. Update validates the combination, recomputes the lane
 * rate and reference clock from the owner's output rate, and picks a lane-rate control code or an
 * error state. ApplyRegisters maps the fields to chip registers and binds them to a standard JESD
 * parameter set, and ReadPllLock refreshes the lock bit from the chip when its cached value is
 * stale.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Capture.Standard;
using Support.PluginExtensions;

namespace Chip.AD9694
{
public class JesdControl : ControlBase
	{
        /// <summary>
        /// Set by ApplyRegisters and null before that call.
        /// </summary>
        DeviceRegisterController chipControl;
        /// <summary>
        /// Mode passed to the previous AppModeChanged call, used to detect leaving RX.
        /// </summary>
        ChipAppMode lastAppMode;

        public JesdParameters Parameters;

        public StandardJesd204BParameters StandardJesdParameters { get; set; }

        /// <summary>
        /// Stored one less than the lane count, so L = 4 is kept as 3; F, N, NP and K below use the
        /// same offset, while S, HD, SCR, CS and Subclass are stored as is.
        /// </summary>
        public Int32 L { get => Parameters.L.Data + 1; set => Parameters.L.Data = value - 1; }
        /// <summary>
        /// M is stored as a power-of-two exponent: reading data 2 gives 1 &lt;&lt; 2 = 4. The
        /// setter stores the base-two exponent of value, so setting 8 stores 3.
        /// </summary>
        public Int32 M { get => 1 << Parameters.M.Data; set => Parameters.M.Data = Log2(value); }

        /// <summary>
        /// Floor of the base-two logarithm, found by counting right shifts until the value reaches
        /// zero: 8 gives 3, 6 gives 2, and 1, 0 or negative values give 0.
        /// </summary>
        private static int Log2(int value)
        {
            int e = 0;
            while ((value >>= 1) > 0) e++;
            return e;
        }
        public Int32 F { get => Parameters.F.Data + 1; set => Parameters.F.Data = value - 1; }
        public Int32 N { get => Parameters.N.Data + 1; set => Parameters.N.Data = value - 1; }
        public Int32 NP { get => Parameters.NP.Data + 1; set => Parameters.NP.Data = value - 1; }
        public Int32 K { get => Parameters.K.Data + 1; set => Parameters.K.Data = value - 1; }
        public Int32 S { get => Parameters.S.Data; set => Parameters.S.Data = value; }
        public Boolean HD { get => Parameters.HD.Data; set => Parameters.HD.Data = value; }
        public Boolean SCR { get => Parameters.SCR.Data; set => Parameters.SCR.Data = value; }
        public Int32 CS { get => Parameters.CS.Data; set => Parameters.CS.Data = value; }
        public Int32 Subclass { get => Parameters.Subclass.Data; set => Parameters.Subclass.Data = value; }

        public JesdState ErrorJesd { get => (JesdState)Parameters.ErrorJesd.Data; set => Parameters.ErrorJesd.Data = (int)value; }
        public Boolean PllLock { get => Parameters.Pll_lock.Data; }
        public Boolean PllLockLost { get => Parameters.Pll_lock_lost.Data; }

        public Decimal LaneRate { get => Parameters.LaneRate.Data; }
        public Int32 LaneRateControl { get => Parameters.LaneRateControl.Data; }
        public Decimal RefClock { get => Parameters.RefClock.Data; }
        public Int32 RefClockDivider { get => (int)Parameters.RefClockDivider.Data; set => Parameters.RefClockDivider.Data = value; }

        public ControlBit ControlBit0 { get; set; }
        public ControlBit ControlBit1 { get; set; }
        public ControlBit ControlBit2 { get; set; }

        /// <summary>
        /// M and F used in RX mode, starting at 2 and 2; they are saved when leaving RX and
        /// restored when entering it.
        /// </summary>
        int jtx_M_Fbw = 2;
        int jtx_F_Fbw = 2;

        /// <summary>
        /// Last N chosen while NP was 8 and while it was anything else; Update restores the
        /// matching one when NP changes.
        /// </summary>
        int n8 = 8;
        int n16 = 16;
        public JesdControl(IChipControl Owner) : base(Owner)
        {
            this.Parameters = new JesdParameters(Owner);
            this.StandardJesdParameters = new StandardJesd204BParameters(null);
            // Only these six fields rerun Update on change; changes to S, HD, K, SCR, CS and
            // Subclass do not.
            Parameters.L.DataChanged += (obj, evt) => { Update(Parameters.L); };
            Parameters.M.DataChanged += (obj, evt) => { Update(Parameters.M); };
            Parameters.F.DataChanged += (obj, evt) => { Update(Parameters.F); };
            Parameters.N.DataChanged += (obj, evt) => { Update(Parameters.N);};
            Parameters.NP.DataChanged += (obj, evt) => { Update(Parameters.NP); };
            Parameters.RefClockDivider.DataChanged += (obj, evt) => { Update(Parameters.RefClockDivider); };
        }

        public void AppModeChanged(ChipAppMode mode)
        {
            // The loops below rely on M's validator being a VirtualEnumerationValidator.
            VirtualEnumerationValidator<Int32> ev = Parameters.M.Validator as VirtualEnumerationValidator<Int32>;
            if (mode == ChipAppMode.RX)
            {
                M = jtx_M_Fbw;
                F = jtx_F_Fbw;

                // RX mode drops every M choice listed in Jesd_M_enum_switch, so M is limited to
                // the remaining values.
                foreach (var le in ChipProperties.Jesd_M_enum_switch)
                {
                    ev.RemoveElement(le.DisplayName);
                }
            }
            else
            {
                // Only the transition out of RX saves the pair, so later non-RX calls keep the
                // saved RX values.
                if (lastAppMode == ChipAppMode.RX)
                {
                    jtx_M_Fbw = M;
                    jtx_F_Fbw = F;
                }

                foreach (var elem in ChipProperties.Jesd_M_enum_switch)
                {
                    // Compared by value so a choice already present is not added twice.
                    if (!ev.Elements.Any(element => element.Value == elem.Value))
                    {
                        ev.AddElement(elem.DisplayName, elem.Value);
                    }
                }
            }
            lastAppMode = mode;
            Owner.UpdateFrequencies();
            // Runs after the frequency update: the pair M = 4, F = 2 is replaced by F = 8.
            if (M == 4 && F == 2) F = 8;
        }

        public void ApplyRegisters(DeviceRegisterController chipCtl)
        {
            this.chipControl = chipCtl;           

            // Several fields share a register address (L, M and F at 1392; N and CS at 1423; NP
            // and Subclass at 1424), each with its own pair of trailing numbers.
            chipControl.Add(1390, Parameters.LaneRateControl, 4, 4);

            chipControl.Add(1392, Parameters.L, 6, 2);
            chipControl.Add(1392, Parameters.M, 3, 3);
            chipControl.Add(1392, Parameters.F, 0, 3);
            
            chipControl.Add(1419, Parameters.SCR, 7, 1);

            chipControl.Add(1421, Parameters.K, 0, 0);

            chipControl.Add(1423, Parameters.N, 0, 4);
            chipControl.Add(1423, Parameters.CS, 6, 0);                      
            
            chipControl.Add(1424, Parameters.NP, 0, 4);
            chipControl.Add(1424, Parameters.Subclass, 5, 3);

            // The standard parameters are bound to the raw stored fields, not to the decoded
            // properties above.
            chipControl.Bind<byte, int>(StandardJesdParameters["l"] as IDeviceParameter<byte>, Parameters.L, fwd=>(byte)fwd, rev=>rev);
            chipControl.Bind<byte, int>(StandardJesdParameters["m"] as IDeviceParameter<byte>, Parameters.M, fwd => (byte)fwd, rev => rev);
            chipControl.Bind<byte, int>(StandardJesdParameters["f"] as IDeviceParameter<byte>, Parameters.F, fwd => (byte)fwd, rev => rev);
            chipControl.Bind<byte, int>(StandardJesdParameters["n"] as IDeviceParameter<byte>, Parameters.N, fwd => (byte)fwd, rev => rev);
            chipControl.Bind<byte, int>(StandardJesdParameters["np"] as IDeviceParameter<byte>, Parameters.NP, fwd => (byte)fwd, rev => rev);
            chipControl.Bind<byte, int>(StandardJesdParameters["cs"] as IDeviceParameter<byte>, Parameters.CS, fwd => (byte)fwd, rev => rev);
            chipControl.Bind<byte, int>(StandardJesdParameters["s"] as IDeviceParameter<byte>, Parameters.S, fwd => (byte)fwd, rev => rev);
            chipControl.Bind(StandardJesdParameters["hd"] as IDeviceParameter<bool>, Parameters.HD);
            chipControl.Bind(StandardJesdParameters["lanelinerate"] as IDeviceParameter<decimal>, Parameters.LaneRate);
            chipControl.Bind(StandardJesdParameters["scr"] as IDeviceParameter<bool>, Parameters.SCR);
            // Chip id 9094 starts with NP = 8, which reruns Update through the NP handler and
            // loads the matching N choices.
            if(Owner.ChipId == 9094)
            {
                NP = 8;
            }
        }

        public void Update(IDeviceParameter vp)
        {
            // The NP branch is picked by parameter name; it replaces all N choices with
            // Jesd_N8_enum when NP is 8 and Jesd_N16_enum otherwise, then restores the N last used
            // under that setting.
            if(vp != null && vp.Name == "jtx_NP")
            {
                VirtualEnumerationValidator<int> ev = Parameters.N.Validator as VirtualEnumerationValidator<int>;
                var s = ev.Elements.Select(elem => elem.DisplayName).ToList();

                foreach (var e in s)
                {
                    ev.RemoveElement(e);
                }

                if(NP == 8)
                {
                    // Save the N used under the previous NP first; setting N below reruns Update
                    // through the N handler, which skips this branch.
                    n16 = N;
                    foreach (var elem in ChipProperties.Jesd_N8_enum)
                    {
                        ev.AddElement(elem.DisplayName, elem.Value);
                    }

                    N = n8;
                }
                else
                {
                    n8 = N;
                    foreach (var elem in ChipProperties.Jesd_N16_enum)
                    {
                        ev.AddElement(elem.DisplayName, elem.Value);
                    }
                    N = n16;
                }
            }

            //Ensure valid M and F is set
            ErrorJesd = JesdValidation.IsValid(L, M, F, NP, out int S_init, out bool HD_init);
            //Set S if no errors
            if (ErrorJesd == JesdState.Supported)
            {
                // S and HD change only for a supported combination.
                S = S_init;
                HD = HD_init;
            }

            /*Ensure valid sample rate */
            if (Owner.Fs < ChipProperties.MinSampleSpeed)
            {
                // The sample-rate limits overwrite any validation error, while the lane-rate
                // checks below replace only Supported, so an earlier error is kept.
                ErrorJesd = JesdState.FsLow;
            }
            else if (Owner.Fs > ChipProperties.MaxSampleSpeed)
            {
                ErrorJesd = JesdState.FsHigh;
            }

            /*Jesd */
            Decimal Fout = Owner.Fout;
            // Uses decoded values: M = 2, NP = 16, Fout = 250e6 and L = 4 give 2 × 16 × 1.25 ×
            // 250e6 / 4 = 2.5e9, which falls in the band at or above 1.6875e9 and sets control 5.
            Parameters.LaneRate.Data = (Decimal)M * NP * 1.25m * Fout / L;
            // Divides by the raw divider field; with a divider of 4, the 2.5e9 example gives
            // 625e6.
            Parameters.RefClock.Data = Parameters.LaneRate.Data / Parameters.RefClockDivider.Data;

            // M is forced for the DDC modes after the lane rate was computed from the previous M,
            // and the change can re-enter Update through the M handler.
            switch (Owner.AppMode)
            {
                case ChipAppMode.DDC0: M = Owner.Ddc0.C2R ? 1 : 2; break;
                case ChipAppMode.DDC01: M = (Owner.Ddc0.C2R && Owner.Ddc1.C2R) ? 2 : 4; break;
            }

            if (LaneRate > 15000000000L)
            {
                if (ErrorJesd == JesdState.Supported)
                    ErrorJesd = JesdState.LaneRateHigh;
                // Negative codes mark out-of-range rates: -2 above 15e9 and -1 below 1.6875e9.
                Parameters.LaneRateControl.Data = -2;
            }
            else if (LaneRate >= 13500000000L)
            {
                Parameters.LaneRateControl.Data = 3;
            }
            else if (LaneRate >= 6750000000L)
            {
                Parameters.LaneRateControl.Data = 0;
            }
            else if (LaneRate >= 3375000000L)
            {
                Parameters.LaneRateControl.Data = 1;
            }
            else if (LaneRate >= 1687500000L)
            {
                Parameters.LaneRateControl.Data = 5;
            }
            else
            {
                if (ErrorJesd == JesdState.Supported)
                    ErrorJesd = JesdState.LaneRateLow;
                Parameters.LaneRateControl.Data = -1;
            }
        }

        public bool ReadPllLock()
        {
            // The chip is read only when the cached lock value has timed out at 0.8; otherwise the
            // cached value is returned as is.
            if (Parameters.Pll_lock.TimedOut(0.8))
            {
                Switch();
                // The lock flag is bit 0 of register 1391.
                Parameters.Pll_lock.Data = (this.Chip.ReadRegister(1391) & 0x01) == 0x01;
            }
            return Parameters.Pll_lock.Data;
        }

        /// <summary>
        /// Sub-device whose parameter collection is a standard JESD204B parameter set for one link.
        /// </summary>
        public class JesdSubDevice : DefaultSubDevice
        {
            public JesdSubDevice(int link)
            {
                JESD204BSettings = new StandardJesd204BParameters(link);
            }

            public StandardJesd204BParameters JESD204BSettings { get; set; }
            public override IDeviceParameterCollection Parameters => JESD204BSettings;
        }
    }
}
