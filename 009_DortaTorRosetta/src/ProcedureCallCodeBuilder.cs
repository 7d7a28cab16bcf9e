using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DortaTor.Rosetta.Grafoi;
using DortaTor.Rosetta.CodeBuilderTypes;

namespace DortaTor.Rosetta
{
    /// <summary>
    /// Collects test runner and other code bits in one place along the way.
    /// </summary>
    public class ProcedureCallCodeBuilder : BaseProcedureCallCodeBuilder, IAssociateHelperFunctionToCodeBuilder
    {
        public ProcedureCallCodeBuilder(GrafeasBase grafeas)
        {
            Grafeas = grafeas;
        }

        public GrafeasBase Grafeas { get; set; }

        /// <summary>
        /// Code to add to the final generated function call code
        /// </summary>
        /// <remarks>
        /// New lines will automatically be inserted in between each
        /// code snippet</remarks>
        public List<CodeSnippet> CodeSnippets { get; set; } = new List<CodeSnippet>();

        public void AddCodeSnippet(HelperFunctionCodeSnippet codeSnippet)
        {
            // Helper function snippets are added only if Contains finds no equal one, so several
            // components asking for the same helper give one copy; the other overloads always
            // append.
            if (!CodeSnippets.Contains(codeSnippet))
            {
                // The cast picks the CodeSnippet overload; without it this call would bind to this
                // method again and recurse without end.
                AddCodeSnippet((CodeSnippet)codeSnippet);
            }
        }

        /// <summary>
        /// Add code snippet
        /// </summary>
        public void AddCodeSnippet(CodeSnippet codeSnippet)
        {
            CodeSnippets.Add(codeSnippet);
        }

        /// <summary>
        /// Add code snippet
        /// </summary>
        public void AddCodeSnippet(params CodeSnippet[] codeSnippets)
        {
            // Snippets are appended in the order given.
            foreach (var codeSnippet in codeSnippets)
            {
                AddCodeSnippet(codeSnippet);
            }
        }

        /// <summary>
        /// Converts from the code snippet type ordering constant to an integer
        /// </summary>
        /// <remarks>
        /// Increasing integers means the smaller the enum value, the higher up
        /// in output beginning modules are placed, the larger the enum value,
        /// the later closing scopes are placed
        /// </remarks>
        public virtual int GetCodeSnippetTypeOrdering(CodeSnippetType codeSnippetType)
        {
            // ToString sorts by the negated value, so higher numbers come first: Import and its
            // peers at 100, utilities at 99, ordinary code at 1, then closeouts from 0 down to
            // -1000, so inner scopes close before outer ones.
            switch (codeSnippetType)
            {
                case CodeSnippetType.Import:
                case CodeSnippetType.CustomIncludeSection:
                case CodeSnippetType.DocumentationHeader:
                    return 100;
                case CodeSnippetType.UtilityFunction:
                    return 99;
                case CodeSnippetType.MainMethodCloseout:
                    return 0;
                case CodeSnippetType.MainClassCloseout:
                    return -100;
                case CodeSnippetType.NamespaceCloseout:
                    return -1000;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Writes a code snippet with context-sensitive characteristics to a
        /// StringBuilder
        /// </summary>
        /// <param name="builder">A StringBuilder to write to</param>
        /// <param name="codeSnippet">A code snippet to write</param>
        /// <param name="leadingIndents">Whether to include leading indents
        /// from the context</param>
        public virtual void WriteCodeSnippet(StringBuilder builder,
            CodeSnippet codeSnippet, bool leadingIndents)
        {
            // Null or empty snippets write nothing, not even a blank line.
            if (string.IsNullOrEmpty(codeSnippet.Code))
                return;

            if (leadingIndents && codeSnippet.Indents > 0)
            {
                // Splits only on Environment.NewLine; text with other line breaks is indented at
                // its start only.
                foreach (var line in codeSnippet.Code.Split(new[] { Environment.NewLine }, StringSplitOptions.None))
                {
                    builder.AppendLine(Grafeas.Indenter.Indent(codeSnippet.Indents) + line);
                }
            }
            else
            {
                // Written verbatim with no indent when indents are off or Indents is zero or
                // below.
                builder.AppendLine(codeSnippet.Code);
            }
        }

        /// <summary>
        /// Converts the contents of this class to the full code.
        /// </summary>
        /// <returns>Source code as a string.</returns>
        public override string ToString()
        {
            // Default output includes leading indents.
            return ToString(true);
        }

        /// <summary>
        /// Converts the contents of this class to the full code.
        /// </summary>
        /// <returns>Source code as a string.</returns>
        public string ToString(bool leadingIndents)
        {
            var codeSnippets = this.CodeSnippets.OrderBy(x =>
            {
                x.Code?.Trim();
                // OrderBy is stable, so snippets of the same ordering keep their insertion order.
                return -GetCodeSnippetTypeOrdering(x.SnippetType);
            }).ToList();

            StringBuilder builder = new StringBuilder();
            foreach (var codeSnippet in codeSnippets)
            {
                WriteCodeSnippet(builder, codeSnippet, leadingIndents);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Creates a new CodeBuilder containining both sets of source code in
        /// the existing two.
        /// </summary>
        /// <param name="a">First source code builder.</param>
        /// <param name="b">Second source code builder.</param>
        /// <returns>New builder.</returns>
        public static ProcedureCallCodeBuilder Merge(ProcedureCallCodeBuilder a, ProcedureCallCodeBuilder b)
        {
            // The merged builder takes a's Grafeas and drops b's; Distinct keeps the first
            // occurrence, so duplicates keep a's position. The snippet objects are shared, only
            // the list is new.
            return new ProcedureCallCodeBuilder(a.Grafeas)
            {
                CodeSnippets = a.CodeSnippets
                    .Concat(b.CodeSnippets)
                    .Distinct(new CodeBuilderTypes.CodeSnippetComparer())    // NB: if a line exists in both a and b, it's only kept the once
                    .ToList(),
            };
        }
    }
}
