using System;
using SysNum = System.Numerics;

using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Sets a boolean parameter
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetBoolParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a boolean parameter")]
    public class SetBoolParameterTransaction : SetParameterTransactionBase<bool>
    {
    }

    /// <summary>
    /// Sets a byte parameter
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetByteParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a byte parameter")]
    public class SetByteParameterTransaction : SetParameterTransactionBase<byte>
    {
    }

    /// <summary>
    /// Sets a int parameter
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetIntParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets an integer parameter")]
    public class SetIntParameterTransaction : SetParameterTransactionBase<int>
    {
    }

    /// <summary>
    /// Sets a SysNum.BigInteger parameter
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetBigIntParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a BigInteger parameter")]
    public class SetBigIntParameterTransaction : SetParameterTransactionBase<SysNum.BigInteger>
    {
    }

    /// <summary>
    /// Sets a double parameter
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetDoubleParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a double parameter")]
    public class SetDoubleParameterTransaction : SetParameterTransactionBase<double>
    {
    }

    /// <summary>
    /// Sets a float parameter
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetFloatParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a float parameter")]
    public class SetFloatParameterTransaction : SetParameterTransactionBase<float>
    {
    }

    /// <summary>
    /// Sets a decimal parameter
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetDecimalParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a decimal parameter")]
    public class SetDecimalParameterTransaction : SetParameterTransactionBase<decimal>
    {
    }

    /// <summary>
    /// Sets a string parameter
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetStringParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a string parameter")]
    public class SetStringParameterTransaction : SetParameterTransactionBase<string>
    {
    }

    /// <summary>
    /// Sets a UnknownType parameter
    /// </summary>
    [Transaction(IsScriptable = false, ScriptedName = "SetUnknownTypeParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a parameter with an unexpected type, this cannot be reliably resolved and reused")]
    public class SetUnknownTypeParameterTransaction<T> : SetParameterTransactionBase<T>
        where T : IEquatable<T>
    {
    }
}
