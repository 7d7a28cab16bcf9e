/*
 * Declares the enums for channels, control bits, application modes, IF modes and clock delay
 * modes, and the interface through which other code reaches a chip pair's register controller,
 * parameters, sample and output frequencies, and its JESD and DDC controls. The interface also
 * offers factories for virtual parameters: plain, ranged, enumerated, or bound to another device
 * parameter.
 */
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System;

namespace Chip.AD9694 {
    public enum Channel { AC, BD }
    /// <summary>
    /// SysRef is set to 5, so the value 4 is skipped after the first four members, which take 0 to
    /// 3.
    /// </summary>
    public enum ControlBit { TieLow, OverRange, SignalMonitor, FastDetect, SysRef = 5 }
    /// <summary>
    /// The values leave gaps: 3 to 6 have no name. NSR is 7, the number the FFT analyzer checks to
    /// choose its NSR band analysis.
    /// </summary>
    public enum ChipAppMode { FullBandwidth = 0, DDC0 = 1, DDC01 = 2, NSR = 7, VDR = 8,
        // The names that the DDC power-down, the JESD204B control and the wizard give the modes: no DDC (full bandwidth
        // receive) and the last DDC mode.
        Off = FullBandwidth, RX = FullBandwidth, Trans = FullBandwidth, DDC1 = DDC01 }
    public enum IFMode { Variable, ZeroHz, Fs4, Test }
    /// <summary>
    /// The values 1 and 5 have no name.
    /// </summary>
    public enum ClockDelayMode { NoDelay = 0, SuperFineDelay = 2, SuperFineDelay2 = 3, FineDelay = 4, BothDelay = 6 }

    public interface IChipControl {
        Support.PluginExtensions.IDeviceExChip Chip { get; }
        Pairing Pair { get; }
        string PairName { get; }
        Support.PluginExtensions.DeviceRegisterController Controller { get; }
        ChipParameters Parameters { get; }
        int ChipId { get; }
        ChipAppMode AppMode { get; }
        decimal Fout { get; }
        decimal Fs { get; }
        decimal Fs4 { get; }
        JesdControl Jesd { get; }
        DdcControl Ddc0 { get; }
        DdcControl Ddc1 { get; }
        bool ShowDdcDetails { get; }
        void UpdateFrequencies();
        Support.PluginExtensions.VirtualParameterEx<T> CreateGlobalParam<T>(string name, T def) where T : IEquatable<T>, IComparable<T>;
        Support.PluginExtensions.VirtualParameterEx<T> CreateParam<T>(string name, T def) where T : IEquatable<T>, IComparable<T>;
        Support.PluginExtensions.VirtualParameterEx<T> CreateParamRange<T>(string name, T def, T max, T min, T inc) where T : IEquatable<T>, IComparable<T>;
        Support.PluginExtensions.VirtualParameterEx<T> CreateParamEnum<T>(string name, T def, params EnumerationElement<T>[] options) where T : IEquatable<T>, IComparable<T>;
        /// <summary>
        /// The returned parameter follows bindParam: fwd turns the bound value of type ST into TT,
        /// and rev turns a value set on this parameter back into ST.
        /// </summary>
        Support.PluginExtensions.VirtualParameterEx<TT> CreateBindParam<TT, ST>(string name, TT def, IDeviceParameter<ST> bindParam, Func<ST, TT> fwd, Func<TT, ST> rev) where TT : IEquatable<TT>, IComparable<TT> where ST : IEquatable<ST>, IComparable<ST>;
        Support.PluginExtensions.VirtualParameterEx<TT> CreateBindParamEnum<TT, ST>(string name, TT def, IDeviceParameter<ST> bindParam, Func<ST, TT> fwd, Func<TT, ST> rev, params EnumerationElement<TT>[] options) where TT : IEquatable<TT>, IComparable<TT> where ST : IEquatable<ST>, IComparable<ST>;
    }
}
