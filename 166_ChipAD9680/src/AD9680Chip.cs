/*
 * Builds virtual parameters on top of the chip's register-backed parameters and links them with
 * bindings, so that UI values are derived from register values and from each other. These include
 * sample rate, clock input, output rate, NCO frequencies, PLL lock state, DDC powerdowns and
 * I-only mode. InitializeParameters first looks up the application-mode and decimation-ratio
 * parameters, because converters created later read those fields. It then builds the parameter
 * groups in an order where Fs exists before anything that reads it. When the chip is placed on a
 * board, OnParentChanged picks a maximum rate from the board's hardware id and clamps Fs to it.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Windows;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace Chip.AD9680
{
    /// <summary>
    /// Evaluation model of the AD9680 chip.
    /// </summary>
    public sealed class AD9680Chip : StandardMemoryChip
    {
        /// <summary>Name format of the DDC powerdown parameters.</summary>
        const string DdcPowerdownNameMask = "ChipOperatingModeDDC{0}powerdown";

        /// <summary>Chip application mode parameter.</summary>
        IDeviceParameter<int> chipAppMode;

        /// <summary>Chip decimation ratio modes parameter.</summary>
        IDeviceParameter<int> chipDecimationRatio;

        /// <summary>Not visible max rate virtual parameter.</summary>
        VirtualParameter<decimal> maxRate;

        /// <summary>Range validator for <see cref="fsParameter" />.</summary>
        VirtualRangeValidator<decimal> fsValidator;

        /// <summary>Not visible Fs paramter.</summary>
        IDeviceParameter<decimal> fsParameter;

        /// <summary>Required for <see cref="OnParentChanged" />.</summary>
        BoardInfo boardInfo;

        /// <summary>Sets-up parameters.</summary>
        protected override void InitializeParameters()
        {
            // First throws if no int parameter carries this id. The lookup must run before the
            // Create methods, whose converters read this field when they fire.
            chipAppMode =
                this.Parameters.OfType<IDeviceParameter<int>>()
                    .First(p => p.UniqueId == "chip_app_mode");
            chipDecimationRatio =
                this.Parameters.OfType<IDeviceParameter<int>>()
                    .First(p => p.UniqueId == "chip_dec_ratio");
            // CreateGlobalParameters has to run first because it assigns fsParameter. The NCO and
            // JESD bindings read that field, so calling them earlier would bind to null.
            CreateGlobalParameters();
            CreateNcoFrequencyParameters();
            CreatePowerdowns();
            CreateJesdParameters();
            CreateWizardParameters();
            // Called once, after every binding in the Create methods exists.
            this.InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// This method is called after the <see cref="IObjectNode.Parent" /> has changed.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnParentChanged(
            ValueChangedEventArgs<IObjectNode> e)
        {
            base.OnParentChanged(e);
            // A parent whose Info is not a BoardInfo yields null here, so the rate limits below
            // are left as they were.
            boardInfo = (this.Parent == null) ?
                null : Parent.Info as BoardInfo;
            if (boardInfo != null)
            {
                decimal max;
                // The first matching prefix wins. A hardware id matching neither prefix falls back
                // to a 1000000000 limit.
                if (boardInfo.HardwareId.StartsWithOrdinal(
                    "AD9680-1250EBZ", true))
                    max = 1250000000;
                else if (boardInfo.HardwareId.StartsWithOrdinal(
                    "AD9680-500EBZ", true))
                    max = 500000000;
                else
                    max = 1000000000;
                maxRate.Data = max;
                // The range is set before Fs is written, so the clamped value below falls inside
                // it.
                fsValidator.SetRange(0, max);
                // Lowers Fs only when it exceeds the new limit. For example, Fs 1000000000 on a
                // 500000000 board becomes 500000000, while Fs 300000000 stays unchanged.
                fsParameter.Data = Math.Min(
                    fsParameter.Data, fsValidator.Max);
            }
        }

        /// <summary>Create <see cref="IDeviceParameter" />s which are used on UI.</summary>
        void CreateGlobalParameters()
        {
            // Starts at 1250000000 until OnParentChanged sets a board-specific value.
            maxRate = new VirtualParameter<decimal>(
                "MaxRate", "MaxRate", 1250000000);
            this.InternalParameters.Add(maxRate);
            // The initial range matches the default Fs of 1000000000, so the default is valid
            // before any board is known.
            fsValidator = new VirtualRangeValidator<decimal>(0, 1000000000);
            fsParameter = new VirtualParameter<decimal>(
                "Fs", "Fs", 1000000000, fsValidator);
            this.InternalParameters.Add(fsParameter);
            var pllLockedParameter = new VirtualParameter<bool>(
                "PLL Locked", "PLL Locked", false);
            this.InternalParameters.Add(pllLockedParameter);
            // Searches all register maps; First throws if no register has this address.
            var bbPLLRegister = this.MemoryMap.RegisterMaps
                .SelectMany(rm => rm.Registers).First(r => r.Address == 0x56F);
            var bbPLLParameter = new RegisterDeviceParameter(bbPLLRegister);
            this.InternalParameterBindings.CreateBinding(pllLockedParameter, bbPLLParameter,
                new ActionConverter((source, target) =>
                {
                    // Locked is true only when the whole register value equals 0x80; any other bit
                    // pattern reads as not locked.
                    target.SetFirst(source.GetFirst<BigInteger>() == 0x80);
                }));
            var fsHalf = this.InternalParameters.Add(new VirtualParameter<decimal>("Fs/2", "Fs/2", 0));
            var fsQuarter = this.InternalParameters.Add(new VirtualParameter<decimal>("Fs/4", "Fs/4", 0));
            var fsEight = this.InternalParameters.Add(new VirtualParameter<decimal>("Fs/8", "Fs/8", 0));
            // The first argument is the consumer and the second the provider, so each fraction is
            // recomputed from Fs. For example, Fs 1000000000 gives Fs/2 500000000, Fs/4 250000000
            // and Fs/8 125000000.
            this.InternalParameterBindings.CreateBinding(fsHalf, fsParameter,
                new ActionConverter((source, target) =>
                {
                    target.SetFirst(source.GetFirst<decimal>() / 2.0m);
                }));
            this.InternalParameterBindings.CreateBinding(fsQuarter, fsParameter,
                new ActionConverter((source, target) =>
                {
                    target.SetFirst(source.GetFirst<decimal>() / 4.0m);
                }));
            this.InternalParameterBindings.CreateBinding(fsEight, fsParameter,
                new ActionConverter((source, target) =>
                {
                    target.SetFirst(source.GetFirst<decimal>() / 8.0m);
                }));
            // First throws if no parameter has this name, and the cast yields null if that
            // parameter is not int-typed.
            var clkDiv = this.Parameters.First(p => p.Name == "Clock divider")
                as IDeviceParameter<int>;
            // Divider code 0 maps to factor 1, 1 to 2, 3 to 4, and any other code, including 2, to
            // 8. For example, Fs 1000000000 with code 1 seeds the clock input at 2000000000.
            var clockData = fsParameter.Data * (
                    clkDiv.Data == 0 ? 1 :
                        (clkDiv.Data == 1 ? 2 :
                            (clkDiv.Data == 3 ? 4 : 8)));
            var clk = this.InternalParameters.Add(
                new VirtualParameter<decimal>("Clock Input", "ClockInput", clockData));
            // Fs is derived from the clock input divided by the same factor; for example, clock
            // 2000000000 with code 3 gives Fs 500000000. The converter reads clk and clkDiv
            // directly instead of its source argument.
            this.InternalParameterBindings.CreateBinding(fsParameter, new IDeviceParameter[] { clk, clkDiv },
                new ActionConverter((source, target) =>
                {
                    var div0 = (clkDiv.Data == 0 ? 1 :
                        (clkDiv.Data == 1 ? 2 :
                            (clkDiv.Data == 3 ? 4 : 8)));
                    target.SetFirst(clk.Data / div0);
                }));
            var fullBandwidthModeParameter = this.InternalParameters.Add(new VirtualParameter<bool>("FullBandwidthMode (readonly)",
                "FullBandwidthMode", false,
                new VirtualEnumerationValidator<bool>(new[]
                {
                    new EnumerationElement<bool>("On", true),
                    new EnumerationElement<bool>("Off", false)
                }),
                Widgets.Label));
            // The label shows On only when the application mode value is exactly 0.
            this.InternalParameterBindings.CreateBinding(fullBandwidthModeParameter, chipAppMode,
                new ActionConverter((source, target) =>
                {
                    target.SetFirst(source.GetFirst<int>() == 0);
                }));
            IDeviceParameter<int> chipIOnly = this.Parameters.First(
                p => p.UniqueId == "chip_i_only") as IDeviceParameter<int>;
            var c2EnableIds = "ddc_0_c2r_en,ddc_1_c2r_en,ddc_2_c2r_en,ddc_3_c2r_en"
                .Split(',');
            // Sorting by lowercased id puts index k at DDC k, since the ids differ only in that
            // digit. Ids absent from Parameters simply shorten the array.
            var c2Selectors = (from p in this.Parameters.Where(p => c2EnableIds.Contains(p.UniqueId,
                StringComparer.OrdinalIgnoreCase)).OfType<IDeviceParameter<int>>()
                               orderby p.UniqueId.ToLower()
                               select p).ToArray();
            this.InternalParameterBindings.CreateBinding(
                chipIOnly,
                c2Selectors.Concat(new IDeviceParameter[] { chipAppMode }),
                new ActionConverter((source, target) =>
                {
                    // Application mode maps to an active DDC count: 0 to 0, 1 to 1, 2 to 2, and
                    // any other value to 4.
                    var n = (chipAppMode.Data == 0 ? 0 :
                        (chipAppMode.Data == 1 ? 1 :
                            (chipAppMode.Data == 2 ? 2 : 4)));
                    var crops = c2Selectors.Take(n);
                    // I-only is set when at least one DDC is active and the enable of each active
                    // DDC equals 1. For example, mode 2 with DDC 0 and DDC 1 enables both at 1
                    // gives 1, and mode 0 always gives 0. The result is written straight into
                    // chipIOnly, not through target.
                    var isIOnly = n > 0 &&
                            crops.Take(n).All(s => s.Data == 1);
                    chipIOnly.Data = isIOnly ? 1 : 0;
                }));
            // The four bandwidth values start at 0 and get no binding here.
            this.InternalParameters.Add(new VirtualParameter<decimal>("ddc_0_bandwidth",
                "ddc_0_bandwidth", 0));
            this.InternalParameters.Add(new VirtualParameter<decimal>("ddc_1_bandwidth",
                "ddc_1_bandwidth", 0));
            this.InternalParameters.Add(new VirtualParameter<decimal>("ddc_2_bandwidth",
                "ddc_2_bandwidth", 0));
            this.InternalParameters.Add(new VirtualParameter<decimal>("ddc_3_bandwidth", "ddc_3_bandwidth", 0));
        }

        /// <summary>Create <see cref="IDeviceParameter" />s which are used on UI.</summary>
        void CreateJesdParameters()
        {
            // Fout equals Fs divided by 2 raised to the decimation ratio value; for example, Fs
            // 1000000000 with ratio 3 gives 125000000.
            var voutParameter = new VirtualParameter<decimal>("Fout", "Fout", 0);
            this.InternalParameters.Add(voutParameter);
            this.InternalParameterBindings.CreateBinding(voutParameter, new IDeviceParameter[] { fsParameter,
                chipDecimationRatio }, new ActionConverter((source, target) =>
            {
                decimal de = (decimal)Math.Pow(2, chipDecimationRatio.Data);
                target.SetFirst(fsParameter.Data / de);
            }));
            // The range validator bounds the lane rate between 3125000000 and 12500000000;
            // RefClock below has no validator or binding.
            this.InternalParameters.Add(new VirtualParameter<decimal>("LaneLineRate",
                "LaneLineRate", 0, new VirtualRangeValidator<decimal>(
                3125000000, 12500000000)));
            this.InternalParameters.Add(new VirtualParameter<decimal>("RefClock",
                "RefClock", 0));
        }

        /// <summary>
        /// Create <see cref="IDeviceParameter" />s which represent NCO
        /// frequencies.
        /// </summary>
        void CreateNcoFrequencyParameters()
        {
            // One NCO frequency parameter is created per DDC, indexes 0 to 3.
            var n = 4;

            // reciprocal scale factor = 2^12 = 4096
            var ftwScale = 4096.0m;
            for (var i = 0; i < n; ++i)
            {
                var parameterName =
                    "DDC {0} NCO Frequency".FormatInvariant(i);
                var ncoFrequencyParameter = this.InternalParameters.Add(
                    new VirtualParameter<decimal>(
                        parameterName,
                        "ddc_{0}_nco_freq".FormatInvariant(i), 0));
                IDeviceParameter phaseInc;
                // When the phase increment parameter is missing, no binding is made and the
                // frequency parameter keeps its initial 0.
                this.MemoryMap.Parameters.TryGetParameter(
                    "ddc_{0}_phase_inc".FormatInvariant(i), out phaseInc);
                if (phaseInc != null)
                {
                    // Calculates NCO frequency for VirtualParameter based on Fs
                    // each time Fs is changed or phase inc value is changed,
                    // and the phase inc value back from the NCO frequency.
                    this.InternalParameterBindings.CreateBinding(
                        ncoFrequencyParameter,
                        new[] { phaseInc, fsParameter },
                        new ActionConverter((provider, consumer) =>
                        {
                            decimal fs = fsParameter.Data;
                            decimal phaseIncrement = (decimal)provider.GetFirst<BigInteger>();
                            // Forward direction: the frequency is the phase increment times Fs
                            // over 4096. For example, increment 1024 at Fs 1000000000 gives
                            // 250000000.
                            decimal result = phaseIncrement * fs / ftwScale;
                            consumer.SetFirst(result);
                        },
                        (provider, consumer) =>
                        {
                            decimal phaseIncrement = 0;
                            decimal fs = fsParameter.Data;
                            decimal frequency = provider.GetFirst<decimal>();
                            // Reverse direction: the frequency is reduced modulo Fs, scaled to a
                            // 4096 fraction and rounded away from zero. For example, 1250000000 at
                            // Fs 1000000000 reduces to 250000000 and gives increment 1024. When Fs
                            // is not positive, 0 is written and no division is attempted.
                            if (fs > 0)
                            {
                                phaseIncrement = Math.Round(frequency % fs / fs * ftwScale,
                                    MidpointRounding.AwayFromZero);
                            }
                            consumer.SetFirst((BigInteger)phaseIncrement);
                        }));
                }
            }
        }

        /// <summary>Create <see cref="IDeviceParameter" />s which are used on UI.</summary>
        void CreatePowerdowns()
        {
            for (var i = 0; i <= 3; ++i)
            {
                // Each powerdown flag is a virtual bool driven only by application mode, starting
                // at false.
                var powerdownName = DdcPowerdownNameMask.FormatInvariant(i);
                var powerdownParameter = this.InternalParameters.
                    Add(new VirtualParameter<bool>(powerdownName, powerdownName, false));
                ActionConverter converter;
                // DDC 0 is flagged when mode is above 0, DDC 1 when mode is at least 2, and DDC 2
                // and 3 when mode is at least 3.
                switch (i)
                {
                    case 0:
                        converter = new ActionConverter((source, target) =>
                        {
                            target.SetFirst(source.GetFirst<int>() > 0);
                        });
                        break;
                    case 1:
                        converter = new ActionConverter((source, target) =>
                        {
                            target.SetFirst(source.GetFirst<int>() >= 2);
                        });
                        break;
                    default:
                        converter = new ActionConverter((source, target) =>
                        {
                            target.SetFirst(source.GetFirst<int>() >= 3);
                        });
                        break;
                }
                this.InternalParameterBindings.CreateBinding(powerdownParameter,
                    chipAppMode, converter);
                // The powerdown flag is added at the top of the enable hierarchy with no parent.
                // The DDC's c2r enable register is added beneath it only when the memory map has
                // that parameter.
                var enable = this.EnableHierarchy.AddEnable(null, powerdownParameter, false);
                IDeviceParameter ddcEnableParameter;
                if (this.MemoryMap.Parameters.TryGetParameter("ddc_{0}_c2r_en".FormatInvariant(i),
                    out ddcEnableParameter))
                {
                    this.EnableHierarchy.AddEnable(enable, ddcEnableParameter, false);
                }
            }
        }

        /// <summary>Create <see cref="IDeviceParameter" />s which are used on UI.</summary>
        void CreateWizardParameters()
        {
            // A single value starting at 0, with no binding in this class.
            this.InternalParameters.Add(new VirtualParameter<decimal>("BandwidthPerDDC",
                "BandwidthPerDDC", 0));
        }
    }
}
