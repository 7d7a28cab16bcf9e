/*
 * C# token set: statements end in semicolons, blocks use braces, strings use double quotes,
 * declarations use var and printing uses Console.WriteLine.
 */
using System;

namespace DortaTor.Rosetta.CodeProviders {
    public sealed class CSharpSnippetProvider : SnippetProvider {
        public override string _suffix => ";";

        public override string _not => "!";

        public override string _and => "&&";

        public override string _new => "new ";

        public override string _openBlock => "{";

        public override string _closeBlock => "}";

        public override string _stringDelimiter => "\"";

        public override string _declaration => "var ";

        public override string _modulesDirectory => "";

        public override string _indent => "\t";

        public override Func<string, string> _global => _globalImpl;
        /// <summary>
        /// A global becomes an ordinary var declaration, e.g. x gives "var x".
        /// </summary>
        private string _globalImpl(string v) => "var " + v;

        public override Func<long, string> _sleep_ms => sleep_msImpl;
        /// <summary>
        /// The delay stays in milliseconds, e.g. 250 gives System.Threading.Thread.Sleep(250).
        /// </summary>
        private string sleep_msImpl(long ms) => $"System.Threading.Thread.Sleep({ms})";

        /// <summary>
        /// Joins the two expression texts into a C# concatenation, e.g. ip and port give ip + ':' +
        /// port.
        /// </summary>
        public override Func<string, string, string> _hwAddressProvider => (ipAddress, port) => ipAddress + " + ':' + " + port;

        public override string _print => "Console.WriteLine";
    }
}
