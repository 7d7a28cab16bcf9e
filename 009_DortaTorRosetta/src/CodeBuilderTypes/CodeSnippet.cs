namespace DortaTor.Rosetta.CodeBuilderTypes {
    public class CodeSnippet {
        public string Code { get; set; } = "";
        public string BriefComment { get; set; } = "";
        public string LongDescription { get; set; } = "";
        /// <summary>
        /// Null texts become empty strings; applyIndentToEachLine is accepted but not stored.
        /// </summary>
        public CodeSnippet(string code, CodeSnippetType codeSnippetType = CodeSnippetType.Unknown, int indents = 0, bool applyIndentToEachLine = true,
                           string briefComment = null, string longDescription = null)
        {
            this.Code = code ?? "";
            this.BriefComment = briefComment ?? "";
            this.LongDescription = longDescription ?? "";
            SnippetType = codeSnippetType;
            Indents = indents;
        }

        public int Indents { get; set; }

        public CodeSnippetType SnippetType { get; set; }

        public object ReflectionObject { get; set; }
    }
}
