using System;
using System.Linq;

using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

using SysNum = System.Numerics;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Generic SetEnumParameterTransaction object
    /// </summary>
    /// <typeparam name="T">IEquatable</typeparam>
    public class SetEnumParameterTransaction<T> : SetParameterTransactionBase<T>
            where T : IEquatable<T>
    {
        private string enumValue;

        /// <summary>
        /// Gets or sets the 'Data'
        /// </summary>
        [TransactionProperties(IsScriptable = false)]
        public override T Data
        {
            get
            {
                return base.Data;
            }

            set
            {
                base.Data = value;
            }
        }

        /// <summary>
        /// Gets or sets the enum value - the text representation of the enum
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "The name of the enum value.")]
        public string EnumValue
        {
            get
            {
                lock (LockObject)
                {
                    return this.enumValue;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.enumValue = value;
                }
            }
        }

        /// <inheritdoc />
        protected override void DoInvoke()
        {
            // The parameter must be resolved first, because the validator and ParameterId read
            // below come from it.
            this.ResolveParameter();

            // Only parameters whose validator is an EnumerationValidator of the same T can be set
            // by name. Any other validator throws before Data is changed.
            var enumValidator = this.Parameter.Validator as EnumerationValidator<T>;
            if (enumValidator == null)
            {
                throw new InvalidOperationException("Parameter " + this.ParameterId + " does not have enumerated values");
            }

            if (string.IsNullOrEmpty(this.EnumValue))
            {
                throw new InvalidOperationException("EnumValue is required");
            }

            // Case-insensitive ordinal match on the display name, where the first match wins. So
            // display names that differ only by case can never select the later element.
            var element = enumValidator.Elements.FirstOrDefault(e => e.DisplayName.EqualsOrdinal(this.EnumValue, true));
            if (element == null)
            {
                throw new InvalidOperationException("EnumValue \"" + this.EnumValue + "\" is not valid for parameter " + this.ParameterId);
            }

            // The matched element's value is placed in Data before the base invoke, which then
            // applies it like a plain set. Data is not scriptable, so scripts always pass the
            // name.
            this.Data = element.Value;
            base.DoInvoke();
        }

        /// <inheritdoc />
        protected override void InitializeClone(Transaction clone)
        {
            // EnumValue must be copied here, because a clone without it would throw "EnumValue is
            // required" on invoke.
            base.InitializeClone(clone);
            ((SetEnumParameterTransaction<T>)clone).EnumValue = this.EnumValue;
        }
    }

    /// <summary>
    /// Non-generic SetEnumParameterTransaction
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetEnumParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets an integer parameter using an enumeration name")]
    public class SetEnumParameterTransaction : SetEnumParameterTransaction<int>
    {
    }

    /// <summary>
    /// Sets a boolean enumerated parameter with an enum name
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetBoolEnumParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a boolean parameter using an enumeration name")]
    public class SetBoolEnumParameterTransaction : SetEnumParameterTransaction<bool>
    {
    }

    /// <summary>
    /// Sets a byte enumerated parameter with an enum name
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetByteEnumParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a byte parameter using an enumeration name")]
    public class SetByteEnumParameterTransaction : SetEnumParameterTransaction<byte>
    {
    }

    /// <summary>
    /// Sets a int enumerated parameter with an enum name
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetIntEnumParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a integer parameter using an enumeration name")]
    public class SetIntEnumParameterTransaction : SetEnumParameterTransaction<int>
    {
    }

    /// <summary>
    /// Sets a SysNum.BigInteger enumerated parameter with an enum name
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetBigIntEnumParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a BigInteger parameter using an enumeration name")]
    public class SetBigIntEnumParameterTransaction : SetEnumParameterTransaction<SysNum.BigInteger>
    {
    }

    /// <summary>
    /// Sets a double enumerated parameter with an enum name
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetDoubleEnumParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a double parameter using an enumeration name")]
    public class SetDoubleEnumParameterTransaction : SetEnumParameterTransaction<double>
    {
    }

    /// <summary>
    /// Sets a float enumerated parameter with an enum name
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetFloatEnumParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a float parameter using an enumeration name")]
    public class SetFloatEnumParameterTransaction : SetEnumParameterTransaction<float>
    {
    }

    /// <summary>
    /// Sets a decimal enumerated parameter with an enum name
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetDecimalEnumParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a decimal parameter using an enumeration name")]
    public class SetDecimalEnumParameterTransaction : SetEnumParameterTransaction<decimal>
    {
    }

    /// <summary>
    /// Sets a string enumerated parameter with an enum name
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetStringEnumParameter", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Sets a string parameter using an enumeration name")]
    public class SetStringEnumParameterTransaction : SetEnumParameterTransaction<string>
    {
    }
}
