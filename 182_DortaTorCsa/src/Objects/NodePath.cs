namespace DortaTor.Csa.Objects
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Node path static class.
    /// </summary>
    public static class NodePath
    {
        /// <summary>
        /// The node name prefix.
        /// </summary>
        public const Char NamePrefix = '_';

        /// <summary>
        /// The path terminator string.
        /// </summary>
        public const Char PathTerminatorToken = ':';

        /// <summary>
        /// The root append string.
        /// </summary>
        public const String RootAppendToken = "::";

        /// <summary>
        /// The remoting path separator.
        /// </summary>
        public const Char RemotingPathSeparator = '\\';

        /// <summary>
        /// The node path separator string.
        /// </summary>
        public const Char PathSeparatorToken = '.';

        /// <summary>
        /// The root node name of system.
        /// </summary>
        public static readonly String RootNodeName = "Root";

        /// <summary>
        /// The name of the Scripts subsystem folder.
        /// </summary>
        public static readonly String ScriptsNodeName = "Scripts" + PathSeparatorToken;

        /// <summary>
        /// The name of the Macros subsystem folder.
        /// </summary>
        public static readonly String MacrosNodeName = "Macros" + PathSeparatorToken;

        /// <summary>
        /// The name of the Vector Generator subsystem folder.
        /// </summary>
        public static readonly String VectorGeneratorNodeName = "VectorGenerator" + PathSeparatorToken;

        /// <summary>
        /// The name of the Tools subsystem folders.
        /// </summary>
        public static readonly String[] ToolsNodeNames = new[] { ScriptsNodeName, MacrosNodeName, VectorGeneratorNodeName };

        /// <summary>
        /// The system path prefix declaration.
        /// </summary>
        public static readonly String SystemPrefix = $"{RootNodeName}{RootAppendToken}System{PathSeparatorToken}";

        /// <summary>
        /// The root path prefix declaration.
        /// </summary>
        public static readonly String RootPrefix = $"{RootNodeName}{RootAppendToken}";

        /// <summary>
        /// The remoting path prefix for Root node.
        /// </summary>
        private static readonly Regex RemotingPathPrefixRegex = new(@"^\@\\\bSystem\b\\");

        /// <summary>
        /// The remoting path regular expression.
        /// </summary>
        private static readonly Regex RemotingPathRegex = new(@"^\@(\\.*)|(\.\.\\)|(\.\\)");

        /// <summary>
        /// Returns the last element of a .Net node path.
        /// </summary>
        /// <param name="path">.Net node path.</param>
        /// <returns>The last element of the path.</returns>
        public static String Tail(String path)
        {
            // The separator is kept in the result, e.g. "Root::A.B.C" gives ".C". No separator, or
            // a separator only at index 0, gives an empty string.
            var index = path.LastIndexOf(PathSeparatorToken);

            return index > 0 ? path.Substring(index) : String.Empty;
        }

        /// <summary>
        /// Returns a .Net node path with the first element removed.
        /// </summary>
        /// <param name="path">.Net node path.</param>
        /// <returns>The new path.</returns>
        public static String TrimParent(String path)
        {
            // The leading separator is kept, e.g. "A.B.C" gives ".B.C". A path without a separator
            // gives an empty string.
            var index = path.IndexOf(PathSeparatorToken);

            return index > 0 ? path.Substring(index) : String.Empty;
        }

        /// <summary>
        /// Returns a redirected path given an old path and a redirection context.
        /// </summary>
        /// <param name="oldPath">The path of pre-redirected path.</param>
        /// <param name="redirectedContext">
        /// The context to use for the redirection.
        /// If <paramref name="redirectedContext"/> is <c>null</c> or whitespace, <paramref name="oldPath"/> is returned.
        /// </param>
        /// <returns>The new redirected path.</returns>
        public static string Redirect(string oldPath, string redirectedContext)
        {
            // A blank context returns oldPath unchanged. A blank oldPath with a context returns
            // the context unchanged.
            if (String.IsNullOrWhiteSpace(redirectedContext))
            {
                return oldPath;
            }

            if (String.IsNullOrWhiteSpace(oldPath))
            {
                return redirectedContext;
            }

            // Every occurrence of SystemPrefix is removed, not only a leading one, before the
            // paths are split on '.'.
            var oldParts = oldPath.Replace(SystemPrefix, String.Empty).Split('.');
            var redirectedParts = redirectedContext.Replace(SystemPrefix, String.Empty).Split('.');

            // The leading parts of the old path are overwritten by the context's parts. For
            // example, "Root::System.A.B.C" with context "Root::System.X.Y" gives X, Y, C.
            Array.Copy(redirectedParts, oldParts, Math.Min(oldParts.Length, redirectedParts.Length));

            // The result always starts with SystemPrefix, even when neither input did.
            return SystemPrefix + String.Join(PathSeparatorToken.ToString(), oldParts);
        }

        /// <summary>
        /// Convert the remoting path to internal representation.
        /// </summary>
        /// <param name="path">The remoting path representation.</param>
        /// <returns>The node path in the form of '.' separated path components started with Root :: ...</returns>
        public static String ConvertFromRemoting(String path)
        {
            // Only paths starting with "@\System\" are converted: "@\System\A\B" becomes
            // "Root::System.A.B". All other paths are returned unchanged.
            return
                RemotingPathPrefixRegex.IsMatch(path)
                    ? RootNodeName + RootAppendToken + path.TrimStart('@', RemotingPathSeparator).Replace(RemotingPathSeparator, PathSeparatorToken)
                    : path;
        }

        /// <summary>
        /// Checks if the path is representation of the path in remoting style.
        /// </summary>
        /// <param name="path">The path to test.</param>
        /// <returns><c>true</c> if the path is a remoting path; otherwise, <c>false</c></returns>
        public static Boolean IsRemotingPath(String path)
        {
            // Only the "@\" form is anchored at the start. A "..\" or ".\" anywhere in the path
            // also counts as remoting style.
            return RemotingPathRegex.IsMatch(path);
        }

        /// <summary>
        /// Evaluates if a path is in a recognized format (MIPI remoting format or rooted node path).
        /// </summary>
        /// <param name="path">The path to test.</param>
        /// <returns><c>true</c> if the string is not empty and recognized as a system path; otherwise, <c>false</c>.</returns>
        public static Boolean IsPath(String path)
        {
            // The rooted prefix "Root::" is compared ignoring case, while remoting paths go
            // through the regex.
            return !String.IsNullOrWhiteSpace(path) && (IsRemotingPath(path) || path.StartsWith(RootPrefix, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
