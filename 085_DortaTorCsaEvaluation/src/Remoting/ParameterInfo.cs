/*
 * Immutable description of one scripted parameter. The constructor sets every value once, and the
 * private setters keep them fixed afterwards.
 */
using System;
using System.Reflection;

namespace DortaTor.Csa.Evaluation.Remoting
{
    internal class ParameterInfo
    {
        internal ParameterInfo(int index, string name, string typeName, string description, string runtimePrefix = null, string defaultValue = null)
        {
            Index = index;
            Name = name;
            TypeName = typeName;
            RuntimePrefix = runtimePrefix;
            Description = description;
            DefaultValue = defaultValue;
        }
        internal int Index { get; private set; }
        internal string Name { get; private set; }
        internal string TypeName { get; private set; }
        /// <summary>
        /// This is null for string parameters. ProcessProperties sets it to "'d" only on the int
        /// entry it creates for a Verilog-format property.
        /// </summary>
        internal string RuntimePrefix { get; private set; }
        internal string Description { get; private set; }
        internal string DefaultValue { get; private set; }
    }

}
