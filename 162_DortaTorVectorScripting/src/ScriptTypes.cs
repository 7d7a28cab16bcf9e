/*
 * Translates between ScriptParameterType flags, CLR full type names and short script type names
 * using three parallel tables, where index i in each table describes the same type. Lookups match
 * a table entry as a prefix of the name and turn a trailing "[]" into the Array flag. A name that
 * matches no entry becomes Custom, and the reverse lookup gives "custom" for it.
 */
using System;

namespace DortaTor.Vector.Scripting
{
    internal class ScriptTypes
    {
        /// <summary>
        /// The order must stay aligned with progNames and scriptNames; GetScriptName also relies on
        /// each base type appearing only once.
        /// </summary>
        private static ScriptParameterType[] values =
        {
            ScriptParameterType.Void,
            ScriptParameterType.Bool,
            ScriptParameterType.Byte,
            ScriptParameterType.Char,
            ScriptParameterType.Double,
            ScriptParameterType.Float,
            ScriptParameterType.Int,
            ScriptParameterType.Long,
            ScriptParameterType.Short,
            ScriptParameterType.UInt,
            ScriptParameterType.ULong,
            ScriptParameterType.UShort,
            ScriptParameterType.String
        };

        private static string[] progNames =
        {
            "System.Void",
            "System.Boolean",
            "System.Byte",
            "System.Char",
            "System.Double",
            "System.Single",
            "System.Int32",
            "System.Int64",
            "System.Int16",
            "System.UInt32",
            "System.UInt64",
            "System.UInt16",
            "System.String",
        };

        private static string[] scriptNames =
        {
            "void",
            "bool",
            "byte",
            "char",
            "double",
            "float",
            "int",
            "long",
            "short",
            "uint",
            "ulong",
            "ushort",
            "string"
        };

        /// <summary>
        /// For example, "int[]" matches "int" at index 6 and gives Int|Array. Matching is by prefix
        /// in table order, so "intx" also gives Int.
        /// </summary>
        internal static ScriptParameterType GetScriptTypeFromScript(string script_name)
        {
            // array_ is either the Array flag or Void, and it is ORed onto whichever type is
            // found.
            ScriptParameterType array_ = script_name.EndsWith("[]", System.StringComparison.Ordinal)
                ? ScriptParameterType.Array
                : ScriptParameterType.Void;

            for (int i = 0; i < ScriptTypes.scriptNames.Length; ++i)
            {
                if (script_name.StartsWith(scriptNames[i], System.StringComparison.Ordinal))
                {
                    return ScriptTypes.values[i] | array_;
                }
            }
            return ScriptParameterType.Custom | array_;
        }

        /// <summary>
        /// For example, typeof(ulong[]).FullName is "System.UInt64[]", which matches index 10 and
        /// gives ULong|Array; System.DateTime matches no entry and gives Custom.
        /// </summary>
        internal static ScriptParameterType GetScriptTypeFromProgram(string prog_name)
        {
            ScriptParameterType array_ = prog_name.EndsWith("[]", System.StringComparison.Ordinal)
                ? ScriptParameterType.Array
                : ScriptParameterType.Void;

            for (int i = 0; i < ScriptTypes.progNames.Length; ++i)
            {
                if (prog_name.StartsWith(ScriptTypes.progNames[i], System.StringComparison.Ordinal))
                {
                    return ScriptTypes.values[i] | array_;
                }
            }
            return ScriptParameterType.Custom | array_;
        }

        internal static ScriptParameterType GetScriptType(Type type)
        {
            return ScriptTypes.GetScriptTypeFromProgram(type.FullName);
        }

        /// <summary>
        /// The reverse lookup removes the Array flag and then compares for exact equality; for
        /// example, Short|Array gives "short[]", and a type not in values gives "custom".
        /// </summary>
        internal static string GetScriptName(ScriptParameterType type)
        {
            string array_;
            if ((type & ScriptParameterType.Array) != 0)
            {
                type ^= ScriptParameterType.Array;
                array_ = "[]";
            }
            else
            {
                array_ = string.Empty;
            }

            for (int i = 0; i < ScriptTypes.values.Length; ++i)
            {
                if (ScriptTypes.values[i] == type)
                {
                    return ScriptTypes.scriptNames[i] + array_;
                }
            }
            return "custom" + array_;
        }
    }
}
