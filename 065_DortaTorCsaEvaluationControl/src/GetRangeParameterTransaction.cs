/*
 * Generic base plus four scriptable transactions that read parameters whose values are
 * InputRange<T>. The base adds IComparable<T> to the inherited IEquatable<T> constraint, so every
 * range type used here has to support both. Unlike the plain get-parameter transactions, these
 * declare UpdatesSoftware = true, and their help text describes (name, PageNumber) arguments.
 */
#define CODE_ANALYSIS

using System;
using System.Diagnostics.CodeAnalysis;

using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Adds no members; it exists only to tighten the type constraint for the range variants.
    /// </summary>
    public class GetRangeParameterTransactionBase<T> : GetParameterTransactionBase<T>
        where T : IComparable<T>, IEquatable<T>
    {
    }

    [Transaction(
         IsScriptable = true,
         ScriptedName = "GetDoubleRangeParameter",
         UpdatesHardware = false,
         UpdatesDevice = false,
         UpdatesSoftware = true,
         HelpText = "GetDoubleRangeParameter in format (name, PageNumber) e.g. (rangeName, 1)")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes has very little implementation only difference is the name and type used.")]
    public class GetDoubleRangeParameterTransaction : GetRangeParameterTransactionBase<InputRange<double>>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetFloatRangeParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "GetFloatRangeParameter in format (name, PageNumber) e.g. (rangeName, 1)")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes has very little implementation only difference is the name and type used.")]
    public class GetFloatRangeParameterTransaction : GetRangeParameterTransactionBase<InputRange<float>>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetDecimalRangeParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "GetDecimalRangeParameter in format (name, PageNumber) e.g. (rangeName, 1)")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes has very little implementation only difference is the name and type used.")]
    public class GetDecimalRangeParameterTransaction : GetRangeParameterTransactionBase<InputRange<decimal>>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetIntegerRangeParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "GetIntegerRangeParameter in format (name, PageNumber) e.g. (rangeName, 1)")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes has very little implementation only difference is the name and type used.")]
    public class GetIntegerRangeParameterTransaction : GetRangeParameterTransactionBase<InputRange<int>>
    {
    }
}
