/*
 * Snippet of the method-invocation kind that keeps the MethodInfo it was built for in
 * ReflectionObject. Code, indents and texts go to the base snippet unchanged.
 */
using System.Reflection;

namespace DortaTor.Rosetta.CodeBuilderTypes {
    public class MethodInvocationCodeSnippet : CodeSnippet {
        public MethodInvocationCodeSnippet(MethodInfo method, string code, int indents = 0, bool applyIndentToEachLine = true,
                                           string briefComment = null, string longDescription = null) : base(code, CodeSnippetType.MethodInvocation, indents,
                                           applyIndentToEachLine, briefComment, longDescription) { ReflectionObject = method; }
    }
}
