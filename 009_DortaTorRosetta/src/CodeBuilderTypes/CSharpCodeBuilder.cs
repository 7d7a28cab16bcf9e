/*
 * Procedure-call code builder for C# output. It keeps a typed reference to its C# grafeas and
 * fixes the ordering of four snippet kinds, leaving every other kind to the base ordering.
 */
namespace DortaTor.Rosetta.CodeBuilderTypes
{
    using DortaTor.Rosetta.Grafoi;

    public class CSharpCodeBuilder : ProcedureCallCodeBuilder
    {
        public CSharpGrafeas cSharpGrafeas { get; set; }

        public CSharpCodeBuilder(CSharpGrafeas grafeas) : base(grafeas)
        {
            cSharpGrafeas = grafeas;
        }

        /// <summary>
        /// The closing snippets get descending ranks: method closeout 0, utility functions -99,
        /// main class closeout -100 and namespace closeout -1000. Their order among themselves is
        /// therefore fixed, while their place among other kinds follows the base ranks.
        /// </summary>
        public override int GetCodeSnippetTypeOrdering(CodeSnippetType codeSnippetType)
        {
            switch (codeSnippetType)
            {
                case CodeSnippetType.MainMethodCloseout:
                    return 0;

                case CodeSnippetType.UtilityFunction:
                    return -99;

                case CodeSnippetType.MainClassCloseout:
                    return -100;

                case CodeSnippetType.NamespaceCloseout:
                    return -1000;
            }

            return base.GetCodeSnippetTypeOrdering(codeSnippetType);
        }
    }
}
