using System;
using System.Diagnostics.CodeAnalysis;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Set Value transaction for a Range parameter
    /// </summary>
    public abstract class SetRangeParameterTransactionBase<T> : SetParameterTransactionBase<T> where T : IComparable<T>, IEquatable<T>
    {
    }

    /// <summary>
    /// Double Range
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "SetDoubleRangeParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "SetDoubleRangeParameter in format (name, InputRange(min, max, double), PageNumber) e.g. (range1, InputRange(0, 10, double), 1)")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes has very little implementation only difference is the name and type used.")]
    public class SetDoubleRangeParameterTransaction : SetRangeParameterTransactionBase<InputRange<double>>
    {
    }

    /// <summary>
    /// Float Range
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "SetFloatRangeParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "SetFloatRangeParameter in format (name, InputRange(min, max, double), PageNumber) e.g. (range1, InputRange(0, 10, double), 1)")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes has very little implementation only difference is the name and type used.")]
    public class SetFloatRangeParameterTransaction : SetRangeParameterTransactionBase<InputRange<float>>
    {
    }

    /// <summary>
    /// Decimal Range
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "SetDecimalRangeParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "SetDecimalRangeParameter in format (name, InputRange(min, max, decimal), PageNumber) e.g. (range1, InputRange(0, 10, decimal), 1)")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes has very little implementation only difference is the name and type used.")]
    public class SetDecimalRangeParameterTransaction : SetRangeParameterTransactionBase<InputRange<decimal>>
    {
    }


    /// <summary>
    /// Integer Range
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "SetIntegerRangeParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "SetIntegerRangeParameter in format (name, InputRange(min, max, decimal), PageNumber) e.g. (range1, InputRange(0, 10, decimal), 1)")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes has very little implementation only difference is the name and type used.")]
    public class SetIntegerRangeParameterTransaction : SetRangeParameterTransactionBase<InputRange<int>>
    {
    }
}
