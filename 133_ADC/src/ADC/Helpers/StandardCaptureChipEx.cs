/*
 * Extends the capture chip so it can create virtual parameters, register them with the chip, and
 * wire them to other device parameters through converter bindings. Each factory builds a
 * VirtualParameter, optionally with a range or enumeration validator and a widget type, adds it to
 * InternalParameters and returns it. The Source and Target helpers build on those factories by
 * also creating a one-way binding, with the new virtual parameter as the source or the target. The
 * constructor publishes the newest instance through the static Instance and resets the static ADS7
 * and ADS8 connection flags.
 */
using System;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.UI;

namespace ADC.Helpers;

public class StandardCaptureChipEx : StandardCaptureChip
{
    public StandardCaptureChipEx(IAnalyzerFactory factory, IRegisterController regCtrl) : base(factory, regCtrl)
    {
        // Each construction replaces the shared instance, so Instance always refers to the chip
        // built last.
        _singleton = this;
        ADS7Connected = false;
        ADS8Connected = false;
    }

    private static StandardCaptureChip _singleton = null;
    public static string VirtualParameterPrefix { get; } = "virtual-parameter-";

    public static bool ADS7Connected { get; set; }
    public static bool ADS8Connected { get; set; }

    /// <summary>
    /// Returns null until the first StandardCaptureChipEx has been constructed.
    /// </summary>
    public static StandardCaptureChip Instance
    {
        get => _singleton;
    }

    /// <summary>
    /// Any exception from the indexer is swallowed, and a parameter of a different data type also
    /// fails the cast. Both cases return null, so callers must check the result.
    /// </summary>
    private IDeviceParameter<T> SafeFindParameter<T>(string uid)
    {
        IDeviceParameter<T> temp = null;
        try
        {
            temp = Parameters[uid] as IDeviceParameter<T>;
        }
        catch
        {
        }

        return temp;
    }

    /// <summary>
    /// The parameter is added to InternalParameters before it is returned, so the chip holds it
    /// even if the caller drops the reference.
    /// </summary>
    public VirtualParameter<T> CreateVirtualParameter<T>(string name, string uid, T def)
        where T : global::System.IEquatable<T>
    {
        VirtualParameter<T> parameter = new VirtualParameter<T>(name, uid, def);
        InternalParameters.Add(parameter);
        return parameter;
    }

    public VirtualParameter<T> CreateVirtualParameter<T>(string name, string uid, T def, Widgets widgetType)
        where T : global::System.IEquatable<T>
    {
        VirtualParameter<T> parameter = new VirtualParameter<T>(name, uid, def, widgetType);
        InternalParameters.Add(parameter);
        return parameter;
    }

    public VirtualParameter<T> CreateVirtualParameter<T>(string name, string uid, T def, IValidator<T> validator)
        where T : global::System.IEquatable<T>
    {
        VirtualParameter<T> parameter = new VirtualParameter<T>(name, uid, def, validator);
        InternalParameters.Add(parameter);
        return parameter;
    }

    public VirtualParameter<T> CreateVirtualParameter<T>(string name, string uid, T def, IValidator<T> validator,
        Widgets widgetType) where T : global::System.IEquatable<T>
    {
        VirtualParameter<T> parameter = new VirtualParameter<T>(name, uid, def, validator, widgetType);
        InternalParameters.Add(parameter);
        return parameter;
    }

    /// <summary>
    /// The validator gets min, max and inc together, and SetValidatorRange can later change min and
    /// max on this same validator.
    /// </summary>
    public VirtualParameter<T> CreateVirtualParameterRange<T>(string name, string uid, T def, T min, T max, T inc)
        where T : global::System.IEquatable<T>, global::System.IComparable<T>
    {
        VirtualRangeValidator<T> validator = new VirtualRangeValidator<T>(min, max, inc);
        VirtualParameter<T> parameter = new VirtualParameter<T>(name, uid, def, validator);
        InternalParameters.Add(parameter);
        return parameter;
    }

    public VirtualParameter<T> CreateVirtualParameterRange<T>(string name, string uid, T def, T min, T max, T inc,
        Widgets widgetType) where T : global::System.IEquatable<T>, global::System.IComparable<T>
    {
        VirtualRangeValidator<T> validator = new VirtualRangeValidator<T>(min, max, inc);
        VirtualParameter<T> parameter = new VirtualParameter<T>(name, uid, def, validator, widgetType);
        InternalParameters.Add(parameter);
        return parameter;
    }

    /// <summary>
    /// The enumeration elements become the only values the validator accepts for this parameter.
    /// </summary>
    public VirtualParameter<T> CreateVirtualParameterEnum<T>(string name, string uid, T def,
        IEnumerable<EnumerationElement<T>> enums)
        where T : global::System.IEquatable<T>, global::System.IComparable<T>
    {
        VirtualEnumerationValidator<T> validator = new VirtualEnumerationValidator<T>(enums);
        VirtualParameter<T> parameter = new VirtualParameter<T>(name, uid, def, validator);
        InternalParameters.Add(parameter);
        return parameter;
    }

    public VirtualParameter<T> CreateVirtualParameterEnum<T>(string name, string uid, T def,
        IEnumerable<EnumerationElement<T>> enums, Widgets widgetType)
        where T : global::System.IEquatable<T>, global::System.IComparable<T>
    {
        VirtualEnumerationValidator<T> validator = new VirtualEnumerationValidator<T>(enums);
        VirtualParameter<T> parameter = new VirtualParameter<T>(name, uid, def, validator, widgetType);
        InternalParameters.Add(parameter);
        return parameter;
    }

    /// <summary>
    /// The new virtual parameter is passed as the binding source and the given parameter as the
    /// target. Its value is copied forward as type T, so T must match the target's data type.
    /// </summary>
    public VirtualParameter<T> CreateSourceVirtualParameter<T>(string name, string uid, T def,
        IDeviceParameter target) where T : global::System.IEquatable<T>
    {
        VirtualParameter<T> param = CreateVirtualParameter(name, uid, def);
        CreateForwardBinding<T>(target, param);
        return param;
    }

    public VirtualParameter<T> CreateSourceVirtualParameter<T>(string name, string uid, T def,
        IDeviceParameter target, Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction)
        where T : global::System.IEquatable<T>
    {
        VirtualParameter<T> param = CreateVirtualParameter(name, uid, def);
        CreateForwardBinding(target, param, fwdAction);
        return param;
    }

    /// <summary>
    /// The roles are the reverse of CreateSourceVirtualParameter: the given parameter feeds the new
    /// virtual parameter, and nothing flows back.
    /// </summary>
    public VirtualParameter<T> CreateTargetVirtualParameter<T>(string name, string uid, T def,
        IDeviceParameter source) where T : global::System.IEquatable<T>
    {
        VirtualParameter<T> param = CreateVirtualParameter(name, uid, def);
        CreateForwardBinding<T>(param, source);
        return param;
    }

    public VirtualParameter<T> CreateTargetVirtualParameter<T>(string name, string uid, T def,
        IDeviceParameter source, Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction)
        where T : global::System.IEquatable<T>
    {
        VirtualParameter<T> param = CreateVirtualParameter(name, uid, def);
        CreateForwardBinding(param, source, fwdAction);
        return param;
    }

    /// <summary>
    /// Creates a two-way binding between the source and target
    /// Used when trying to create .Net parity between a CSA datatype and a normal datatype.
    /// </summary>
    public void CreateBinding<T>(IDeviceParameter target, IDeviceParameter source) where T : global::System.IEquatable<T>
    {
        InternalParameterBindings.CreateBinding(target, source, new ActionConverter(
            (src, tgt) => { tgt.SetFirst<T>(src.GetFirst<T>()); },
            (src, tgt) => { tgt.SetFirst<T>(src.GetFirst<T>()); }));
    }

    /// <summary>
    /// Either action does all of its conversion in one direction: fwdAction for source to target
    /// and revAction for target to source.
    /// </summary>
    public void CreateBinding(IDeviceParameter target,
        IDeviceParameter source, Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction,
        Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> revAction)
    {
        InternalParameterBindings.CreateBinding(target, source, new ActionConverter(fwdAction, revAction));
    }

    /// <summary>
    /// The reverse action is null, which makes the binding one-way: changes on the target do not
    /// flow back to the source.
    /// </summary>
    public void CreateForwardBinding<T>(IDeviceParameter target, IDeviceParameter source)
        where T : global::System.IEquatable<T>
    {
        InternalParameterBindings.CreateBinding(target, source, new ActionConverter(
            (src, tgt) => { tgt.SetFirst<T>(src.GetFirst<T>()); },
            null));
    }

    public void CreateForwardBinding(
        IDeviceParameter target, IDeviceParameter source,
        Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction)
    {
        InternalParameterBindings.CreateBinding(target, source, new ActionConverter(fwdAction, null));
    }

    /// <summary>
    /// Reads the source's first value as ST, converts it with action and writes the result to the
    /// target as TT. For example, CreateForwardBinding&lt;decimal, int&gt;(target, source,
    /// ParameterCalculations.ConvertParameterToChipDecRatio) writes 8 to the target when the source
    /// holds 3.
    /// </summary>
    public void CreateForwardBinding<TT, ST>(IDeviceParameter target,
        IDeviceParameter source, Func<ST, TT> action)
        where TT : global::System.IEquatable<TT>
        where ST : global::System.IEquatable<ST>
    {
        InternalParameterBindings.CreateBinding(target, source, new ActionConverter(
            (src, tgt) => { tgt.SetFirst<TT>(action(src.GetFirst<ST>())); }, null));
    }
}
