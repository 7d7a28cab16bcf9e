/*
 * Snippet fixed to the utility-function kind. Code, indents, comment and description pass straight
 * to the base, and applyIndentToEachLine lands in the base's append flag.
 */
namespace DortaTor.Rosetta.CodeBuilderTypes {
    public class HelperFunctionCodeSnippet : CodeSnippet {
        public HelperFunctionCodeSnippet(string code, int indents = 0, bool applyIndentToEachLine = true,
                                         string briefComment = null, string longDescription = null) : base(code, CodeSnippetType.UtilityFunction, indents,
                                         applyIndentToEachLine, briefComment, longDescription)
        {
        }
    }
}
