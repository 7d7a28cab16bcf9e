/*
 * Reads a parameter through the base get-parameter logic and then turns its raw value into the
 * display name of the matching entry in the parameter's enumeration validator. That name is what
 * GetResult returns. The generic class holds all the logic, and each closed subclass only binds a
 * value type to its own scripted name.
 */
using System;
using System.Linq;

using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Control
{
    public class GetEnumParameterTransaction<T> : GetParameterTransactionBase<T>
        where T : IEquatable<T>
    {
        /// <summary>
        /// Set only by DoInvoke; it stays null until the transaction has run successfully.
        /// </summary>
        private string enumValue;

        public string EnumValue
        {
            get
            {
                lock (this.LockObject)
                {
                    return this.enumValue;
                }
            }

            private set
            {
                lock (this.LockObject)
                {
                    this.enumValue = value;
                }
            }
        }

        public override IResponseItem GetResult()
        {
            return new SingleValueResultItem(this.EnumValue);
        }

        protected override void DoInvoke()
        {
            // Must run first because the lookup below compares against the Result it fills in.
            base.DoInvoke();
            // The validator has to be an EnumerationValidator of exactly T. A parameter with
            // another kind of validator, or none, fails here instead of returning a raw value.
            if (!(this.Parameter.Validator is EnumerationValidator<T> enumValidator))
            {
                throw new InvalidOperationException($"Parameter {this.ParameterId} does not have enumerated values");
            }

            // Matching uses IEquatable<T>.Equals on each element's Value, and the first match in
            // Elements order wins. For example, if Result is 2 and the elements are {1:"Low",
            // 2:"High"}, EnumValue becomes "High".
            var enumeration = enumValidator.Elements.FirstOrDefault(e => e.Value.Equals(this.Result));
            // FirstOrDefault returns null when no element matches, so a stored value outside the
            // enumeration throws here.
            if (enumeration == null)
            {
                throw new InvalidOperationException($"Parameter {this.ParameterId} has a value ({this.Result}) that's not valid according to the enumerated values");
            }

            this.EnumValue = enumeration.DisplayName;
        }
    }

    /// <summary>
    /// Closed over int like GetIntEnumParameterTransaction below; the two behave the same and
    /// differ only in scripted name.
    /// </summary>
    [Transaction(
         IsScriptable = true,
         ScriptedName = "GetEnumParameter",
         UpdatesHardware = false,
         UpdatesDevice = false,
         UpdatesSoftware = false,
         HelpText = "Gets the enum display value for an integer parameter")]
    public class GetEnumParameterTransaction : GetEnumParameterTransaction<int>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetBoolEnumParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets the enum display value for a boolean parameter")]
    public class GetBoolEnumParameterTransaction : GetEnumParameterTransaction<bool>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetByteEnumParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets the enum display value for a byte parameter")]
    public class GetByteEnumParameterTransaction : GetEnumParameterTransaction<byte>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetIntEnumParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets the enum display value for an integer parameter")]
    public class GetIntEnumParameterTransaction : GetEnumParameterTransaction<int>
    {
    }

    /// <summary>
    /// Closed over System.Numerics.BigInteger, which meets the IEquatable&lt;T&gt; constraint.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetBigIntEnumParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets the enum display value for a BigInteger parameter")]
    public class GetBigIntEnumParameterTransaction : GetEnumParameterTransaction<System.Numerics.BigInteger>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetDoubleEnumParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets the enum display value for a double parameter")]
    public class GetDoubleEnumParameterTransaction : GetEnumParameterTransaction<double>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetFloatEnumParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets the enum display value for a float parameter")]
    public class GetFloatEnumParameterTransaction : GetEnumParameterTransaction<float>
    {
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetDecimalEnumParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets the enum display value for a decimal parameter")]
    public class GetDecimalEnumParameterTransaction : GetEnumParameterTransaction<decimal>
    {
    }

    /// <summary>
    /// With string as T, the comparison against enumerated values uses string equality, which is
    /// ordinal and case-sensitive.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "GetStringEnumParameter",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = false,
        HelpText = "Gets the enum display value for a string parameter")]
    public class GetStringEnumParameterTransaction : GetEnumParameterTransaction<string>
    {
    }
}
