/*
 * Converts the register read and write commands of a macro into tab-separated hex lines, in macro
 * order. A comment command becomes a line starting with "# ". A command matching
 * (Raw)?(Read|Write)Register(...); gets each argument parsed as a number and written in uppercase
 * hex after an R or W, and any trailing // comment follows after a #. Commands that do not match,
 * and matching commands with any argument that fails to parse, produce no line, and no context
 * path is written.
 */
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
    /// Represents a code generator that creates hex register lines from a macro.
    /// </summary>
    public class HexGenerator : ICodeGenerator
    {
        /// <inheritdoc />
        public string OutputDescription => "Hex";

        /// <inheritdoc />
        public string DisplayName => "Hex";

        /// <inheritdoc />
        public string Generate(IMacro macro)
        {
            var writer = new StringWriter();
            foreach (IMacroCommand cmd in macro.ReadOnlyIMacros)
            {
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
                        // Group 3 holds everything between the parentheses, split on commas, so
                        // "ReadRegister(A, B);" yields the pieces "A" and " B".
                        var values = match.Groups[3].Value.Split(',').Select(v =>
                        {
                            long val = 0;
                            // The macro tool records named arguments ("Address = 0x20"): the value follows the '='.
                            v = v.Substring(v.IndexOf('=') + 1);
                            if (v.TryParseNumber(ref val))
                            {
                                // A value parsed as 32 is written as 20, with no prefix or
                                // padding.
                                return val.ToString("X");
                            }
                            else
                            {
                                valueErrors++;
                                return $"ERR: Bad format detected! Could not convert {v} to Hex command.";
                            }
                        }).ToArray();
                        // This check must come after ToArray, because Select is lazy and
                        // valueErrors only counts once the array has forced every argument through
                        // the parse; a nonzero count drops the whole line.
                        if (valueErrors == 0)
                        {
                            // The matched word "Read" in any casing yields R; otherwise W.
                            var line = $"{(string.Equals(match.Groups[2].Value, "Read", StringComparison.OrdinalIgnoreCase) ? "R" : "W")} \t{string.Join("\t", values)}\t";
                            // Group 5 is the text after // in a trailing comment, so "// addr"
                            // appends "# addr" after the final tab.
                            if (!string.IsNullOrEmpty(match.Groups[5].Value))
                            {
                                line += "#" + match.Groups[5].Value;
                            }
                            writer.WriteLine(line);
                        }
                    }
                }
            }
            // A macro with no comments and no matching register commands yields an empty string.
            return writer.ToString();
        }
    }
}
