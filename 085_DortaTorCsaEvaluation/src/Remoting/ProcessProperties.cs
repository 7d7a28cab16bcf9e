/*
 * Turns a property's scripting attribute into parameter descriptions for generated API code and
 * checks how their default values are ordered. GenerateParameterInfo gives one string entry per
 * property, plus an int entry first when Verilog format is allowed. CheckValidPropertyOrder checks
 * that no parameter without a default comes after one that has a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Remoting
{
    internal static class ProcessProperties
    {
        internal static string ProcessName(string name)
        {
            // Lowercases only the first character, so "ClockRate" becomes "clockRate". The name
            // must be non-empty, because Substring(0, 1) needs at least one character.
            return name.Substring(0, 1).ToLower() + (name.Length > 1 ? name.Substring(1) : string.Empty);
        }

        internal static IEnumerable<ParameterInfo> GenerateParameterInfo(TransactionPropertiesAttribute prop, string name, int index)
        {
            var res = new List<ParameterInfo>();
            var description = string.IsNullOrEmpty(prop.HelpText) ? string.Empty : prop.HelpText.Trim();
            // Ends the help text with a period and two spaces so a format sentence can follow. For
            // example, "Sets rate" becomes "Sets rate.  ".
            description += description.EndsWith(".") ? string.Empty : ".";
            description += description.Length > 0 ? "  " : string.Empty;
            if( prop.AllowVerilogFormat)
            {
                // The int entry is added before the format sentence is appended, so its
                // description has no format note. It shares its index with the string entry below.
                res.Add(new ParameterInfo(index, name, "int", description, "'d", prop.DefaultValue));
            }
            if( prop.ScriptBase16 || prop.AllowVerilogFormat)
            {
                description += prop.ScriptBase16 && prop.AllowVerilogFormat ? "Can be in either hex or Verilog format." : prop.ScriptBase16 ? "Can be in hex format.": prop.AllowVerilogFormat ? "Can be in Verilog format.": string.Empty;
            }
            res.Add(new ParameterInfo(index, name, "string", description, null, prop.DefaultValue));
            return res;
        }

        internal static bool CheckValidPropertyOrder(IEnumerable<ParameterInfo> props)
        {
            // Sorts by index, skips the leading parameters that have no default, and requires a
            // default on every parameter after that. For indexes 0 (no default), 1 ("5") and 2 (no
            // default), index 2 fails, so the result is false.
            return props.OrderBy(p => p.Index).SkipWhile(p => p.DefaultValue == null).All(p => p.DefaultValue != null);
        }       

        
    }
}
