using DortaTor.Csa.Evaluation.Extensions;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Remoting
{
    /// <summary>
    /// Generates source code to implement a documented static class with a method
    /// for each ACE transaction.
    /// </summary>
    internal class ApiGenerators
    {
        /// <summary>
        /// Generate the API methods
        /// </summary>
        /// <param name="info">The Ace Command Info</param>
        /// <param name="parms">List of Parameters</param>
        /// <returns>This will return an enumerator of an Api method as a string</returns>
        internal IEnumerable<string> GenerateApiMethods(TransactionInfo info, List<ParameterInfo> parms)
        {
            // Some commands have optional parameters that may not be specified. We must
            // generate all the overloads for such a command, where the optional fields maybe be
            // included or not. We must include a generated method for each valid overload.

            // For example, the command
            //
            //      setting BootStrapMode _Mode [_Timeout]
            //
            // have two overloads :
            //
            //      setting BootStrapMode _Mode _Timeout
            //      setting BootStrapMode _Mode
            //
            // We generate a method for each overload, and is necessary because
            // the runtime prefixes optional string are different depending on whether
            // they are present or not (if missing, the entire prefix must be removed.)
            var required = parms?
                .OrderBy(p => p.Index)
                .TakeWhile(p => p.DefaultValue == null)
                .ToList() ?? new List<ParameterInfo>();
            // The optional parameters start at the first parameter with a default. A later
            // parameter without a default ends up in this list and makes the check below throw.
            var optional = parms?
                .OrderBy(p => p.Index)
                .SkipWhile(p => p.DefaultValue == null)
                .ToList() ?? new List<ParameterInfo>();

            // If optional params were found after required params, that's a scripting error
            if (optional.Any(o => o.DefaultValue == null))
            {
                // Because this is an iterator method, the exception surfaces only when enumeration
                // begins, not when GenerateApiMethods is called.
                throw new InvalidOperationException($"Parameter order wrong in {info.ScriptedName}. No required parameters can come after optional parameters.");
            }

            // Create a cross production for the required parameters and given overloads
            // so that each overload is generated uniquely
            foreach (var reqOverload in required
                .GroupBy(p => p.Index)
                .Select(g => g.ToList())
                .CartesianProduct())
            {
                // Parameters that share an Index are alternative forms for that position, so each
                // combination picks one from every position. The list is materialized because it
                // is enumerated again for every optional overload below.
                var req = reqOverload.ToList();
                // Call the method with all required params
                foreach (var m in GenerateApiMethod(info, req, optional))
                {
                    // This overload leaves out every optional parameter and documents each one as
                    // defaulted.
                    yield return m;
                }

                // Call the method with optional params
                foreach (var opt in optional.Select(o => o.Index).Distinct().OrderBy(i => i))
                {
                    // Create a cross production for all optional parameters up to, and including,
                    // the current index. This prevented them from being output out of order.
                    foreach (var optOverload in optional
                        .Where(o => o.Index <= opt)
                        .GroupBy(p => p.Index)
                        .Select(g => g.ToList())
                        .CartesianProduct())
                    {
                        // Add required params
                        foreach (var m in GenerateApiMethod(
                            info,
                            req.Concat(optOverload),
                            optional.Where(o => o.Index > opt)))
                        {
                            // Each pass keeps the optionals up to opt and defaults the later ones,
                            // so optionals are only ever dropped from the end. For example, two
                            // alternatives at one required index, one at the other, and single
                            // optionals at two indices give 2 × 3 = 6 methods: none, the first,
                            // and both.
                            yield return m;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generate an overload of an Api method
        /// </summary>
        /// <param name="info">The Ace Command Info</param>
        /// <param name="parms">List of Parameters</param>
        /// <param name="optionalParams">List of optional arameters</param>
        /// <returns>This will return an enumerator of an Api method as a string</returns>
        private static IEnumerable<string> GenerateApiMethod(
            TransactionInfo info,
            IEnumerable<ParameterInfo> parms,
            IEnumerable<ParameterInfo> optionalParams)
        {
            // Only the optionals left out of this overload get a line naming the default that
            // applies.
            var extraHelp = optionalParams.Select(
                o => $"{CapName(o)} property will default to \"{o.DefaultValue}\".");

            // Output the XML header information for the method, followed by the method
            // declaration and body.
            return
                ApiMethodDocHeader(info, extraHelp, parms)
                .Concat(GenerateApiMethodBody(info, parms));
        }

        /// <summary>
        /// Generate the Api method doc header
        /// </summary>
        /// <param name="info">The Ace Command Info</param>
        /// <param name="parms">List of Parameters</param>
        /// <param name="additionalHelp">Additional help lines</param>
        private static IEnumerable<string> ApiMethodDocHeader(
            TransactionInfo info,
            IEnumerable<string> additionalHelp,
            IEnumerable<ParameterInfo> parms)
        {
            // The blank line separates this method from the previously generated member.
            yield return string.Empty;

            // Describe the command itself
            yield return $"/// <summary>";
            // The help text may span several lines, and each must carry its own /// prefix to stay
            // inside the doc comment.
            foreach (var fixHelp in info.TranAttribute.HelpText.FixPeriod().Split(NewLines, StringSplitOptions.None))
            {
                yield return $"/// {fixHelp}";
            }

            // Additional help is used for the optional parameter helper text
            foreach (var help in additionalHelp)
            {
                yield return $"/// {help.FixPeriod()}";
            }

            // Provide command-line equivalent help
            yield return $"/// <para>This method is equivalent to sending a \"RUN {info.ScriptedName}\" request using the ACE console client application.</para>";

            // Describe what the command updates, if anything
            var updates = new[]
                {
                    (info.TranAttribute.UpdatesSoftware ? "ACE's stored software value" : null),
                    (info.TranAttribute.UpdatesHardware ? "ACE's stored hardware value" : null),
                    (info.TranAttribute.UpdatesHardware ? "the connected device" : null)
                }
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList();

            // UpdatesHardware contributes two bullets, so with both flags set there are three
            // lines. With neither flag set, the para block is left out.
            if (updates.Any())
            {
                yield return $"/// <para>";
                foreach (var update in updates)
                {
                    yield return $"/// * This method updates {update}";
                }
                yield return $"/// </para>";
            }

            yield return $"/// </summary>";

            // Each parameter gets a doc param header
            if (parms != null)
            {
                foreach (var parm in parms)
                {
                    yield return $"/// <param name=\"{parm.Name}\">{parm.Description.FixPeriod()}</param>";
                }
            }

            yield return $"/// <returns>The server response</returns>";
            yield return $"/// <exception cref=\"System.Runtime.Remoting.RemotingException\">Thrown if communication with the server fails</exception>";
            yield return $"/// <exception cref=\"System.InvalidOperationException\">Thrown if the path cannot be set</exception>";
        }

        /// <summary>
        /// Generate the Api method body
        /// </summary>
        /// <param name="info">The Ace Command Info</param>
        /// <param name="parms">List of Parameters</param>
        /// <returns>This will return an enumerator of an Api method as a string</returns>
        private static IEnumerable<string> GenerateApiMethodBody(
            TransactionInfo info,
            IEnumerable<ParameterInfo> parms)
        {
            string methodParms = string.Empty;
            string runParms = string.Empty;
            if (parms != null)
            {
                // A parameter named timeout with TypeName int becomes "int timeout" here. Below it
                // becomes "Timeout={timeout}" when its RuntimePrefix is empty.
                methodParms = string.Join(
                    ", ",
                    parms.Select(p => p.TypeName + " " + p.Name));
                // The braces land inside the generated interpolated string, so the value is
                // inserted when the generated method runs, not now.
                runParms = string.Join(
                    ", ",
                    parms.Select(p => CapName(p) + "=" + p.RuntimePrefix + "{" + p.Name + "}"));
            }

            // Write out the directives before the method
            if (info.ObsoleteAttribute != null)
            {
                // bool.ToString gives "True" or "False", which C# does not accept as literals,
                // hence the lowercase.
                yield return $"[Obsolete({EscapeForCSharp(info.ObsoleteAttribute.Message)}, {info.ObsoleteAttribute.IsError.ToString().ToLowerInvariant()})]";
            }

            yield return $"public string {info.ScriptedName}({methodParms})";
            yield return @"{";
            // In this verbatim string $"" emits $", so the output is an interpolated string. With
            // no parameters, a trailing space follows the command name.
            yield return $@"    return this.Run($""{info.ScriptedName} {runParms}"");";
            yield return @"}";
        }

        /// <summary>
        /// Formats a parameter name as "Name" rather than "name" for help and
        /// interpolated string output.
        /// </summary>
        private static string CapName(ParameterInfo info)
        {
            // Only the first character changes, so "timeout" becomes "Timeout". An empty Name
            // makes First throw.
            return new string(
                info.Name
                    .Skip(1)
                    .Prepend(char.ToUpper(info.Name.First()))
                    .ToArray());
        }

        /// <summary>
        /// Escape a string so it conforms to C# rules for strings
        /// </summary>
        /// <param name="toEscape">The string with which to escape</param>
        /// <returns>A string with the character escape</returns>
        private static string EscapeForCSharp(string toEscape)
        {
            using (var writer = new StringWriter())
            {
                // The CodeDom generator writes the literal with its surrounding quotes and escape
                // sequences, so the result drops into the attribute unchanged.
                CSharpProvider.GenerateCodeFromExpression(new CodePrimitiveExpression(toEscape), writer, null);
                return writer.ToString();
            }
        }

        /// <summary>
        /// "\r\n" is listed first so a CRLF break splits once instead of leaving an empty line
        /// between the two parts.
        /// </summary>
        private static readonly string[] NewLines = new[] { "\r\n", "\r", "\n" };
        /// <summary>
        /// One provider is created and reused for every escaped message.
        /// </summary>
        private static readonly CodeDomProvider CSharpProvider = CodeDomProvider.CreateProvider("CSharp");
    }
}
