/*
 * Python token set: no statement suffix, a colon opens a block and nothing closes it, strings take
 * single quotes, and not and and are words.
 */
using System;

namespace DortaTor.Rosetta.CodeProviders {
    public sealed class PythonSnippetProvider : SnippetProvider {
        public override string _suffix => "";

        public override string _not => "not ";

        public override string _and => "and";

        public override string _new => "";

        public override string _openBlock => ":";

        public override string _closeBlock => "";

        public override string _stringDelimiter => "'";

        public override string _declaration => "";

        public override string _modulesDirectory => "CLIENT_DIRECTORY";

        public override string _indent => "\t";

        public override Func<string, string> _global => _globalImpl;
        /// <summary>
        /// Emits "global x; x", so the name is declared global before its use on the same line.
        /// </summary>
        private string _globalImpl(string v) => "global " + v + "; " + v;

        public override Func<long, string> _sleep_ms => sleep_msImpl;
        /// <summary>
        /// Milliseconds become seconds, e.g. 250 gives time.sleep(0.25). The generated script needs
        /// the time module imported.
        /// </summary>
        private string sleep_msImpl(long ms) => $"time.sleep({ms/1000.0})";

        public override Func<string, string, string> _hwAddressProvider => _hwAddressProviderImpl;
        /// <summary>
        /// Builds a Python string concatenation, ip + ':' + port, which needs port to be a string
        /// expression at run time.
        /// </summary>
        private string _hwAddressProviderImpl(string ipAddress, string port) => ipAddress + " + ':' + " + port;

        public override string _print => "print";
    }
}
