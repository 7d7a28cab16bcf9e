namespace DortaTor.Rosetta.CodeBuilderTypes {
    public class CodeSnippet {
        public string Code { get; set; } = "";
        public string BriefComment { get; set; } = "";
        public string LongDescription { get; set; } = "";
        /// <summary>
        /// Null texts become empty strings; append is accepted but not stored. A title stands in
        /// for a missing comment, and an explanation for a missing description.
        /// </summary>
        public CodeSnippet(string code, CodeSnippetType codeSnippetType = CodeSnippetType.Unknown, int indents = 0, bool append = true,
                           string comment = null, string longDescription = null, string title = null, string explanation = null)
        {
            this.Code = code ?? "";
            this.BriefComment = comment ?? title ?? "";
            this.LongDescription = longDescription ?? explanation ?? "";
            SnippetType = codeSnippetType;
            Indents = indents;
        }

        public int Indents { get; set; }

        public CodeSnippetType SnippetType { get; set; }

        public object ReflectionObject { get; set; }
    }
}
