using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Generators
{
    /// <inheritdoc />
    /// <summary>
    /// Represents a code generator that creates ACE hex register lines from a macro.
    /// </summary>
    public class AceHexGenerator : ICodeGenerator
    {
        /// <inheritdoc />
        public string OutputDescription => "ACE Hex";

        /// <inheritdoc />
        public string DisplayName => "ACE Hex";

        /// <inheritdoc />
        public string Generate(IMacro macro)
        {
            var writer = new StringWriter();
            foreach (IMacroCommand cmd in macro.ReadOnlyIMacros)
            {
                // A context such as "\a\b" becomes "a.b": backslashes turn to dots and leading
                // dots are dropped.
                var path = cmd.Context.Replace('\\', '.').TrimStart('.');
                if (cmd.IsComment)
                {
                    writer.WriteLine("# {0}", cmd.Comment);
                }
                else
                {
                    // Match ReadRegister(A,B); OR RawReadRegister(A, B); with optional comment
                    Match match = Regex.Match(cmd.Command, @"(Raw)?(Read|Write)Register\(([^\)]+)\);( *//(.+))?", RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        int valueErrors = 0;
                        // Each argument is parsed as a number and written as upper-case hex, e.g.
                        // 255 becomes "FF".
                        var values = match.Groups[3].Value.Split(',').Select(v =>
                        {
                            long val = 0;
                            // The macro tool records named arguments ("Address = 0x20"): the value follows the '='.
                            v = v.Substring(v.IndexOf('=') + 1);
                            if (v.TryParseNumber(ref val))
                            {
                                return val.ToString("X");
                            }
                            else
                            {
                                valueErrors++;
                                return $"Invalid({v.Trim()})";
                            }
                        }).ToArray();
                        if (valueErrors == 0)
                        {
                            // This matching is case-insensitive, and "Read" in any casing
                            // maps to R; otherwise the line is written as W.
                            var line = $"{path}\t{(string.Equals(match.Groups[2].Value, "Read", StringComparison.OrdinalIgnoreCase) ? "R" : "W")}\t{string.Join("\t", values)}\t";
                            if (!string.IsNullOrEmpty(match.Groups[5].Value))
                            {
                                line += "#" + match.Groups[5].Value;
                            }
                            writer.WriteLine(line);
                        }
                        else
                        {
                            // Output disabled line with warning that not all values were valid numbers
                            var line = $"# ERR: {path}\t{(string.Equals(match.Groups[2].Value, "Read", StringComparison.OrdinalIgnoreCase) ? "R" : "W")}\t{string.Join("\t", values)}\t";
                            if (!string.IsNullOrEmpty(match.Groups[5].Value))
                            {
                                line += "#" + match.Groups[5].Value;
                            }
                            writer.WriteLine(line);
                        }
                    }
                }
            }
            return writer.ToString();
        }
    }
}
