/*
 * Treats two snippets as equal when their code, snippet type and indent count match, ignoring
 * comments, descriptions, the reflection object and any subclass fields.
 */
using System.Collections.Generic;

namespace DortaTor.Rosetta.CodeBuilderTypes {
    public class CodeSnippetComparer : EqualityComparer<CodeSnippet> {
        public override bool Equals(CodeSnippet x, CodeSnippet y) {
            if (x == null && y == null)
                return true;
            if (x == null || y == null)
                return false;
            return x.Code == y.Code && x.SnippetType == y.SnippetType && x.Indents == y.Indents;
        }

        public override int GetHashCode(CodeSnippet obj) {
            if (obj == null)
                return 0;
            // The hash XORs the same three fields that Equals compares, so equal snippets always
            // get equal hashes.
            return obj.Code.GetHashCode() ^ obj.SnippetType.GetHashCode() ^ obj.Indents.GetHashCode();
        }
    }
}
