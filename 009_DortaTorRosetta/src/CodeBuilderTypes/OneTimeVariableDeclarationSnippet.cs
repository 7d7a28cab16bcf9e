/*
 * Variable-assignment snippet that also carries a unique variable name. CodeSnippetComparer
 * ignores that name, so two of these with the same code and indents compare equal even when their
 * names differ.
 */
namespace DortaTor.Rosetta.CodeBuilderTypes {
    public class OneTimeVariableDeclarationSnippet : CodeSnippet {
        public string UniqueVariableName { get; }

        public OneTimeVariableDeclarationSnippet(string code, string uniqueVariableName, int indents = 0, bool applyIndentToEachLine = true,
                                                 string briefComment = null, string longDescription = null) : base(code, CodeSnippetType.VariableAssignment,
                                                 indents, applyIndentToEachLine, briefComment, longDescription)
        {
            this.UniqueVariableName = uniqueVariableName;
        }
    }
}
