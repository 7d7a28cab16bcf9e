/*
 * Abstract table of target-language tokens and small text generators. Code providers combine these
 * into statements, so one generating routine can emit C#, MATLAB or Python depending on the
 * subclass it is given.
 */
using System;

namespace DortaTor.Rosetta.CodeProviders {
    public abstract class SnippetProvider {
        public abstract string _suffix { get; }
        public abstract string _not { get; }
        public abstract string _and { get; }

        public abstract string _new { get; }
        public abstract string _openBlock { get; }
        public abstract string _closeBlock { get; }

        public abstract string _stringDelimiter { get; }

        public abstract string _declaration { get; }

        public abstract string _modulesDirectory { get; }

        public abstract string _indent { get; }

        /// <summary>
        /// Maps a variable name to text that declares it in global scope and leaves the name ready
        /// for an assignment to follow.
        /// </summary>
        public abstract Func<string, string> _global { get; }

        public abstract string _print { get; }

        public abstract Func<long, string> _sleep_ms { get; }

        /// <summary>
        /// Maps IP and port expression texts to one expression that joins them with a colon.
        /// </summary>
        public abstract Func<string, string, string> _hwAddressProvider { get; }
    }
}
