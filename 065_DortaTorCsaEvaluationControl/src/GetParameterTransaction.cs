/*
 * Closed get-parameter transactions, one per supported value type, each exposed to scripts under
 * its own name. None adds members; all behaviour comes from GetParameterTransactionBase<T>, and
 * the attributes only set the scripted name, help text, and flags declaring that no hardware,
 * device or software update occurs.
 */
using System;
using System.Numerics;

using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// The scripted name picks the value type, so a script has to call the variant that matches the
    /// parameter's stored type.
    /// </summary>
    [Transaction(
         IsScriptable = true,
         ScriptedName = "GetBoolParameter",
         UpdatesHardware = false,
         UpdatesDevice = false,
         UpdatesSoftware = false,
         HelpText = "Gets a boolean parameter")]
    public class GetBoolParameterTransaction : GetParameterTransactionBase<bool>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetByteParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets a byte parameter")]
    public class GetByteParameterTransaction : GetParameterTransactionBase<byte>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetIntParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets a integer parameter")]
    public class GetIntParameterTransaction : GetParameterTransactionBase<int>
    {
    }

    /// <summary>
    /// Uses System.Numerics.BigInteger for parameters whose values may exceed the range of the
    /// fixed-size integer types.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetBigIntParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets a BigInteger parameter")]
    public class GetBigIntParameterTransaction : GetParameterTransactionBase<BigInteger>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetDoubleParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets a double parameter")]
    public class GetDoubleParameterTransaction : GetParameterTransactionBase<double>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetFloatParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets a float parameter")]
    public class GetFloatParameterTransaction : GetParameterTransactionBase<float>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetDecimalParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets a decimal parameter")]
    public class GetDecimalParameterTransaction : GetParameterTransactionBase<decimal>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetStringParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets a string parameter")]
    public class GetStringParameterTransaction : GetParameterTransactionBase<string>
    {
    }

    /// <summary>
    /// Open generic variant that is not scriptable. Code can close it over any IEquatable&lt;T&gt;
    /// type the named variants do not cover, but scripts cannot refer to it by name.
    /// </summary>
    [Transaction(
        IsScriptable = false,
        ScriptedName = "GetUnknownTypeParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets a parameter with an unexpected type, this cannot be reliably resolved and reused")]
    public class GetUnknownTypeParameterTransaction<T> : GetParameterTransactionBase<T>
        where T : IEquatable<T>
    {
    }
}
