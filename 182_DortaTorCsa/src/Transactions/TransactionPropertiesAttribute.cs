using System;

namespace DortaTor.Csa.Transactions
{
    /// <summary>
    /// Used to annotate transaction properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class TransactionPropertiesAttribute : Attribute
    {
        /// <summary>
        /// Properties are scriptable unless they opt out.
        /// </summary>
        private bool isScriptable = true;

        /// <summary>
        /// Properties with no explicit order get int.MaxValue and so sort after all ordered ones.
        /// </summary>
        private int scriptOrder = int.MaxValue;

        /// <summary>
        /// Gets or sets a value indicating whether this property is scriptable.
        /// </summary>
        public bool IsScriptable
        {
            get
            {
                return this.isScriptable;
            }

            set
            {
                this.isScriptable = value;
            }
        }

        /// <summary>
        /// Gets or sets the scripting order of the property.
        /// </summary>
        public int ScriptOrder
        {
            get
            {
                return this.scriptOrder;
            }

            set
            {
                this.scriptOrder = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to script out property as base 16 (only use for int/long/etc) 
        /// </summary>
        public bool ScriptBase16 { get; set; }

        /// <summary>
        /// Gets or sets the help text related to the property.
        /// </summary>
        public string HelpText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the property can be formatted in Verilog notation.
        /// </summary>
        public bool AllowVerilogFormat { get; set; }

        public string DefaultValue { get; set; }
    }
}
