/*
 * Comment snippet with empty code. Its text goes to BriefComment, or to LongDescription when
 * isLongComment is set, and the other field is left empty.
 */
namespace DortaTor.Rosetta.CodeBuilderTypes {
    public class PlainTextCommentCodeSnippet : CodeSnippet {
        public PlainTextCommentCodeSnippet(string text, bool isLongComment = false, int indentsIfInline = 0, bool applyIndentToEachLine = true) :
            base("", CodeSnippetType.Comment, indentsIfInline, applyIndentToEachLine, isLongComment ? "" : text, isLongComment ? text : "")
        {
        }
    }
}
