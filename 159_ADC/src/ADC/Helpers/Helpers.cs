/*
 * Gathers the helpers a chip model uses to build and link its parameters. JESD204Validation loads
 * an embedded CSV of allowed combinations on first use and answers whether a caller's combination
 * is allowed, filling in S and HD from the matching row. StandardCaptureChipEx creates virtual
 * parameters, registers each in the chip's InternalParameters, and wires them to other parameters
 * through InternalParameterBindings, either one way or both ways. It also keeps the last
 * constructed instance and two static connection flags. VirtualParameterExtension lets a caller
 * move the limits of a parameter built with a range validator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.UI;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Classes;

using DortaTor.Csa.Validation;

using ADC.Controllers;

namespace ADC.Helpers
{
    #region Virtual Parameter Extensions
    public static class VirtualParameterExtension
    {
        /// <summary>
        /// Only acts when the parameter's validator is a VirtualRangeValidator&lt;T&gt;, such as
        /// those built by CreateVirtualParameterRange. For any other validator, or none, the
        /// as-cast yields null and the call does nothing.
        /// </summary>
        public static void SetValidatorRange<T>(this VirtualParameter<T> param, T min, T max) where T : IEquatable<T>, IComparable<T>
        {
            var rangeValidator = param.Validator as VirtualRangeValidator<T>;
            rangeValidator?.SetRange(min, max);
        }
    }
    #endregion

    #region ADC.JESD204Validation
    internal static class JESD204Validation
    {
        /// <summary>
        /// One row of the allowed-settings table. The five-argument constructor builds a search key
        /// and leaves S and HD at zero and both support flags false; the nine-argument one builds a
        /// full row from the file.
        /// </summary>
        class SettingCombo : IEquatable<SettingCombo>
        {
            public byte L { get; set; }
            public byte M { get; set; }
            public byte F { get; set; }
            public byte S { get; set; }
            public byte HD { get; set; }
            public byte NP { get; set; }
            public bool IsComplex { get; set; }
            public bool SupportsADS7 { get; set; }
            public bool SupportsADS8 { get; set; }

            public SettingCombo(byte l, byte m, byte f, byte np, bool isComplex)
            {
                this.L = l;
                this.M = m;
                this.F = f;
                this.NP = np;
                this.IsComplex = isComplex;
                this.SupportsADS7 = false;
                this.SupportsADS8 = false;
            }

            public SettingCombo(int l, int m, int f, byte s, byte hd, int np, bool isComplex, bool supportsADS7, bool supportsADS8)
            {
                this.L = (byte) l;
                this.M = (byte) m;
                this.F = (byte) f;
                this.S = s;
                this.HD = hd;
                this.NP = (byte) np;
                this.IsComplex = isComplex;
                this.SupportsADS7 = supportsADS7;
                this.SupportsADS8 = supportsADS8;
            }

            /// <summary>
            /// Compares only L, M, F, NP and IsComplex, so rows that differ only in S, HD or the
            /// support flags count as equal; other must not be null.
            /// </summary>
            public bool Equals(SettingCombo other)
            {
                return (this.L == other.L) && (this.M == other.M) && (this.F == other.F) && (this.NP == other.NP) && (this.IsComplex == other.IsComplex);
            }
        }

        /// <summary>
        /// Starts empty and is filled by LoadValidSettings; being empty is the only sign that
        /// loading has not happened yet.
        /// </summary>
        static readonly List<SettingCombo> _validSettings = new List<SettingCombo>();

        public static JesdValidation IsValid(byte L, byte M, byte F, byte Np, bool isComplex, ref byte s, ref byte hd, bool supportADS7, bool supportADS8)
        {
            // Loading is deferred to the first call. If the resource yields no usable rows, the
            // list stays empty and the file is read again on the next call.
            if (!_validSettings.Any())
            {
                LoadValidSettings();
            }

            SettingCombo searchSettings = new SettingCombo(L, M, F, Np, isComplex);
            // Rows are searched in file order, so when several rows share the same key, the first
            // one decides the result and the S and HD returned.
            SettingCombo found = _validSettings.FirstOrDefault(set => set.Equals(searchSettings));

            // UnsupportedChip is kept when no row matches, and in that case s and hd are left as
            // the caller passed them.
            JesdValidation res = JesdValidation.UnsupportedChip;
            if (found != null)
            {
                // supportADS7 is checked before supportADS8, so when both are true only the row's
                // SupportsADS7 flag counts. A match with neither requested is Supported whatever
                // the row's flags are.
                if (supportADS7)
                {
                    res = (found.SupportsADS7) ? JesdValidation.ExtendedRange : JesdValidation.Invalid;
                }
                else if (supportADS8)
                {
                    res = (found.SupportsADS8) ? JesdValidation.ExtendedRange : JesdValidation.Invalid;
                }
                else
                {
                    res = JesdValidation.Supported;
                }
                // S and HD are written back on every match, including when the result is Invalid.
                s = found.S;
                hd = found.HD;
            }
            return res;
        }

        /// <summary>
        /// Fills _validSettings from the manifest resource named below, adding one row per accepted
        /// data line.
        /// </summary>
        private static void LoadValidSettings()
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Chip.AD9208.Data.ValidSettings.csv"))
            using (StreamReader reader = new StreamReader(stream))
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    // Lines starting with # and lines shorter than five characters are skipped, so
                    // comment and blank lines add nothing.
                    if (!line.StartsWith("#") && line.Length >= 5)
                    {
                        var split = line.Split(',');
                        // Lines with fewer than nine comma-separated fields are skipped; any
                        // fields after the ninth are ignored.
                        if (split.Length >= 9)
                        {
                            // Columns 0, 1, 2 and 5 are stored one less than written, while S, HD
                            // and the three flags are stored as read. For example, a line starting
                            // 4,2,1 gives L 3, M 1 and F 0. Callers of IsValid therefore have to
                            // pass L, M, F and Np in that reduced form to get a match.
                            _validSettings.Add(new SettingCombo(byte.Parse(split[0])-1,
                                    byte.Parse(split[1])-1,
                                    byte.Parse(split[2])-1,
                                    byte.Parse(split[3]),
                                    byte.Parse(split[4]),
                                    byte.Parse(split[5])-1,
                                    bool.Parse(split[6]),
                                    bool.Parse(split[7]),
                                    bool.Parse(split[8])));
                        }
                    }
                }
            }
        }

    }
    #endregion

    #region ADC.StandardCaputureChipEx
    public class StandardCaptureChipEx : StandardCaptureChip
    {
        public static string VirtualParameterPrefix { get; } = "virtual-parameter-";

        // The ids of the parameters that the set-up wizard finds among its own.
        public const string ClockInputId = "ClockInput";
        public const string ReloadWizardId = "reload_wizard";
        public const string LaneLineRateId = "LaneLineRate";
        public const string RefClockId = "RefClock";
        public const string Jesd204bValidId = "Jesd_params_valid";

        /// <summary>
        /// Overwritten by each constructor call, so Instance returns the most recently built chip,
        /// or null before any has been built.
        /// </summary>
        private static StandardCaptureChip _singleton = null;

        public static StandardCaptureChip Instance
        {
            get { return _singleton; }
        }

        /// <summary>
        /// Static like Instance, so both flags are shared by all instances, and every new
        /// StandardCaptureChipEx resets both to false.
        /// </summary>
        public static bool ADS7Connected { get; set; }

        public static bool ADS8Connected { get; set; }

        public StandardCaptureChipEx(IAnalyzerFactory factory, IRegisterController regCtrl) : base(factory, regCtrl)
        {
            _singleton = this;
            ADS7Connected = false;
            ADS8Connected = false;
        }

        /// <summary>
        /// Every CreateVirtualParameter overload adds the new parameter to InternalParameters
        /// before returning it. The overloads differ only in the widget type and validator passed
        /// to the VirtualParameter constructor.
        /// </summary>
        public VirtualParameter<T> CreateVirtualParameter<T>(string name, string uid, T def)
            where T : IEquatable<T>
        {
            VirtualParameter<T> virtualParam = new VirtualParameter<T>(name, uid, def);
            InternalParameters.Add(virtualParam);
            return virtualParam;
        }

        public VirtualParameter<T> CreateVirtualParameter<T>(string name, string uid, T def, Widgets widgetType)
            where T : IEquatable<T>
        {
            VirtualParameter<T> virtualParam = new VirtualParameter<T>(name, uid, def, widgetType);
            InternalParameters.Add(virtualParam);
            return virtualParam;
        }

        public VirtualParameter<T> CreateVirtualParameter<T>(string name, string uid, T def, IValidator<T> validator)
            where T : IEquatable<T>
        {
            VirtualParameter<T> virtualParam = new VirtualParameter<T>(name, uid, def, validator);
            InternalParameters.Add(virtualParam);
            return virtualParam;
        }

        public VirtualParameter<T> CreateVirtualParameter<T>(string name, string uid, T def, IValidator<T> validator, Widgets widgetType)
            where T : IEquatable<T>
        {
            VirtualParameter<T> virtualParam = new VirtualParameter<T>(name, uid, def, validator, widgetType);
            InternalParameters.Add(virtualParam);
            return virtualParam;
        }

        /// <summary>
        /// Builds a fresh VirtualRangeValidator from min, max and inc; SetValidatorRange can later
        /// change its limits through the returned parameter.
        /// </summary>
        public VirtualParameter<T> CreateVirtualParameterRange<T>(string name, string uid, T def, T min, T max, T inc)
            where T : IEquatable<T>, IComparable<T>
        {
            var validator = new VirtualRangeValidator<T>(min, max, inc);
            VirtualParameter<T> param = new VirtualParameter<T>(name, uid, def, validator);
            InternalParameters.Add(param);
            return param;
        }

        public VirtualParameter<T> CreateVirtualParameterRange<T>(string name, string uid, T def, T min, T max, T inc, Widgets widgetType)
            where T : IEquatable<T>, IComparable<T>
        {
            var validator = new VirtualRangeValidator<T>(min, max, inc);
            VirtualParameter<T> param = new VirtualParameter<T>(name, uid, def, validator, widgetType);
            InternalParameters.Add(param);
            return param;
        }

        /// <summary>
        /// Same construction as DecimationTableValidatorProvider.GetValidator, but with
        /// caller-supplied elements and the new parameter registered on the chip.
        /// </summary>
        public VirtualParameter<T> CreateVirtualParameterEnum<T>(string name, string uid, T def, IEnumerable<EnumerationElement<T>> enums)
            where T : IEquatable<T>, IComparable<T>
        {
            var validator = new VirtualEnumerationValidator<T>(enums);
            VirtualParameter<T> param = new VirtualParameter<T>(name, uid, def, validator);
            InternalParameters.Add(param);
            return param;
        }

        public VirtualParameter<T> CreateVirtualParameterEnum<T>(string name, string uid, T def, IEnumerable<EnumerationElement<T>> enums, Widgets widgetType)
            where T : IEquatable<T>, IComparable<T>
        {
            var validator = new VirtualEnumerationValidator<T>(enums);
            VirtualParameter<T> param = new VirtualParameter<T>(name, uid, def, validator, widgetType);
            InternalParameters.Add(param);
            return param;
        }

        /// <summary>
        /// The new parameter is passed as the source and target as the target of a forward-only
        /// binding, so the converter copies values from the virtual parameter toward target.
        /// </summary>
        public VirtualParameter<T> CreateSourceVirtualParameter<T>(string name, string uid, T def, IDeviceParameter target)
            where T : IEquatable<T>
        {
            var result = CreateVirtualParameter<T>(name, uid, def);
            CreateForwardBinding<T>(target, result);
            return result;
        }

        public VirtualParameter<T> CreateSourceVirtualParameter<T>(string name, string uid, T def, IDeviceParameter target, Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction)
            where T : IEquatable<T>
        {
            var result = CreateVirtualParameter<T>(name, uid, def);
            CreateForwardBinding(target, result, fwdAction);
            return result;
        }

        /// <summary>
        /// Mirror of CreateSourceVirtualParameter: here the new parameter is the binding target,
        /// and source feeds it.
        /// </summary>
        public VirtualParameter<T> CreateTargetVirtualParameter<T>(string name, string uid, T def, IDeviceParameter source)
            where T : IEquatable<T>
        {
            var param = CreateVirtualParameter<T>(name, uid, def);
            CreateForwardBinding<T>(param, source);
            return param;
        }

        public VirtualParameter<T> CreateTargetVirtualParameter<T>(string name, string uid, T def, IDeviceParameter source, Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction)
            where T : IEquatable<T>
        {
            var param = CreateVirtualParameter<T>(name, uid, def);
            CreateForwardBinding(param, source, fwdAction);
            return param;
        }

        /// <summary>
        /// Both the forward and the reverse action copy the first value of type T from provider to
        /// consumer, so values flow either way without conversion.
        /// </summary>
        public void CreateBinding<T>(IDeviceParameter target, IDeviceParameter source) where T : IEquatable<T>
        {
            InternalParameterBindings.CreateBinding(target, source, new ActionConverter(
                (src, tgt) =>
                {
                    tgt.SetFirst<T>(src.GetFirst<T>());
                },
                (src, tgt) =>
                {
                    tgt.SetFirst<T>(src.GetFirst<T>());
                }));
        }

        public void CreateBinding(IDeviceParameter target, IDeviceParameter source,
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction,
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> revAction)
        {
            InternalParameterBindings.CreateBinding(target, source, new ActionConverter(fwdAction, revAction));
        }

        /// <summary>
        /// Same copy as CreateBinding&lt;T&gt;, but only a forward action is given to
        /// ActionConverter, so nothing flows back.
        /// </summary>
        public void CreateForwardBinding<T>(IDeviceParameter target, IDeviceParameter source) where T : IEquatable<T>
        {
            InternalParameterBindings.CreateBinding(target, source, new ActionConverter(
                (src, tgt) =>
                {
                    tgt.SetFirst<T>(src.GetFirst<T>());
                }));
        }

        public void CreateForwardBinding(IDeviceParameter target, IDeviceParameter source, Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction)
        {
            InternalParameterBindings.CreateBinding(target, source, new ActionConverter(fwdAction));
        }


        /// <summary>
        /// Reads the first ST value from source, passes it through action and writes the TT result
        /// to target. For example, with a Func&lt;int, decimal&gt; of r =&gt; r * 2m, an int 3 on
        /// the source becomes 6m on the target.
        /// </summary>
        public void CreateForwardBinding<TT, ST>(IDeviceParameter target, IDeviceParameter source, Func<ST, TT> action) where TT : IEquatable<TT> where ST : IEquatable<ST>
        {
            InternalParameterBindings.CreateBinding(target, source, new ActionConverter(
                (src, tgt) =>
                {
                    tgt.SetFirst<TT>(action.Invoke(src.GetFirst<ST>()));
                }));
        }
    }
    #endregion
}
