/*
 * Base for client-connection code providers. Subclasses write the connection code and the closeout
 * code, and list the assemblies and namespaces the generated code needs. They emit target-language
 * text through the snippet provider held here and the two helpers below.
 */
using DortaTor.Rosetta.Core;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace DortaTor.Rosetta.CodeProviders {
    public abstract class ClientConnectionCodeProviderBase : IClientConnectionCodeProvider {
        protected SnippetProvider _snippetProvider { get; }

        protected ClientConnectionCodeProviderBase(SnippetProvider snippetProvider) {
            this._snippetProvider = snippetProvider;
        }

        /// <summary>
        /// Wraps the text in the language's string delimiter without escaping, e.g. abc becomes
        /// "abc" in C# and 'abc' in Python or MATLAB.
        /// </summary>
        protected string delimit(string str) =>
            this._snippetProvider._stringDelimiter + str + this._snippetProvider._stringDelimiter;

        /// <summary>
        /// Adds the statement suffix before the newline. Python's empty suffix leaves the line
        /// bare.
        /// </summary>
        protected void writeLine(StringBuilder builder, string str) =>
            builder.AppendLine(str + this._snippetProvider._suffix);

        public abstract void WriteClientConnectionCode(StringBuilder builder);

        public abstract IEnumerable<Assembly> GetAssemblies();

        public abstract IEnumerable<string> GetNamespaces();

        public abstract void WriteCloseoutCode(StringBuilder builder);
    }
}
