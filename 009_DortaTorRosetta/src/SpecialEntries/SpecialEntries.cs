/*
 * Log entries that carry only text, each built over its own root execution context on a null
 * transport.
 */
using DortaTor.Hermes;
using DortaTor.Hermes.Transports;
using DortaTor.Peitho;
using DortaTor.Rosetta.Core;

namespace DortaTor.Rosetta.SpecialEntries
{
    public class SpecialEntryBase : LogEntry, ILogEntry
    {
        /// <summary>
        /// The base constructor gives every special entry a fresh context, so none of them needs a
        /// real connection.
        /// </summary>
        public SpecialEntryBase() : base(new RootExecutionContext(new HermesNullTransport(new HermesClient(new HermesBufferManager(1024, 1073741824, 60)), 60)), 0) { }
    }

    public class CommentLogEntry : SpecialEntryBase, ICommentLogEntry
    {
        public string CommentText { get; }

        public CommentLogEntry(string commentText) : base()
        {
            CommentText = commentText;
        }
    }

    /// <summary>
    /// Print and await-input entries differ from a comment entry only in the interface they expose.
    /// </summary>
    public class PrintLogEntry : CommentLogEntry, IPrintLogEntry
    {
        public PrintLogEntry(string commentText) : base(commentText) { }
    }

    public class AwaitInputLogEntry : CommentLogEntry, IAwaitInputLogEntry
    {
        public AwaitInputLogEntry(string commentText) : base(commentText) { }
    }
}
