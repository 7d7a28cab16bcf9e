/*
 * MATLAB token set: no declaration or constructor keyword, nothing opens a block and end closes
 * it, strings take single quotes and ~ negates.
 */
using System;

namespace DortaTor.Rosetta.CodeProviders {
    public sealed class MatlabSnippetProvider : SnippetProvider {
        public override string _suffix => ";";

        public override string _not => "~";

        public override string _and => "&&";

        public override string _new => "";

        public override string _openBlock => "";

        public override string _closeBlock => "end";

        public override string _stringDelimiter => "'";

        public override string _declaration => "";

        public override string _modulesDirectory => "CLIENT_DIRECTORY";

        public override string _indent => "\t";

        public override Func<string, string> _global => _globalImpl;
        /// <summary>
        /// Declares the name global, then repeats it to start the following assignment, e.g. x
        /// gives "global x; x".
        /// </summary>
        private string _globalImpl(string v) => "global " + v + "; " + v;

        public override Func<long, string> _sleep_ms => sleep_msImpl;
        /// <summary>
        /// Milliseconds become seconds by floating division, e.g. 1500 gives pause(1.5).
        /// </summary>
        private string sleep_msImpl(long ms) => $"pause({ms/1000.0})";

        public override Func<string, string, string> _hwAddressProvider => _hwAddressProviderImpl;
        /// <summary>
        /// Builds a MATLAB character-array concatenation, e.g. ip and port give [ip ':' port].
        /// </summary>
        private string _hwAddressProviderImpl(string ipAddress, string port) => "[" + ipAddress + " ':' " + port + "]";

        public override string _print => "disp";
    }
}
