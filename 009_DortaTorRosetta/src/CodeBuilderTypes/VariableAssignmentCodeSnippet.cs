/*
 * Variable-assignment snippet that records the assigned Type in ReflectionObject. Otherwise it
 * passes code, indents and texts unchanged to the base snippet.
 */
using System;

namespace DortaTor.Rosetta.CodeBuilderTypes {
    public class VariableAssignmentCodeSnippet : CodeSnippet {
        public VariableAssignmentCodeSnippet(Type type, string code, int indents = 0, bool applyIndentToEachLine = true,
                                             string briefComment = null, string longDescription = null) : base(code, CodeSnippetType.VariableAssignment, indents,
                                             applyIndentToEachLine, briefComment, longDescription) { ReflectionObject = type; }
    }
}
