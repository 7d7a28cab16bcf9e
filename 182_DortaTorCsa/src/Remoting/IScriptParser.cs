using System.Collections.Generic;

namespace DortaTor.Csa.Remoting
{
    /// <summary>
    /// Used by the remoting mechanism to parse a user request.
    /// A user request consists of a context, a ';' separated script, and a data section terminated by ';'.
    /// The data are typically delimited by the parser and passed to a serializable script.
    /// </summary>
    public interface IScriptParser
    {
        /// <summary>
        /// Names accepted by TryParse and listed by Help.
        /// </summary>
        IEnumerable<string> TransactionNames { get; }

        HelpResponseItem Help(string transactionName);

        /// <summary>
        /// Parses a user request for a script that is 'contextSegment' using the 'scriptSegement'.
        /// A script consists of one or more transaction names and if relevant a data section is also returned. 
        /// </summary>
        bool TryParse(string command, out string transactionName, out string transactionComponentName, out string transactionData, out string transactionPath);
    }
}
