/*
 * A log entry that carries comment text.
 */
using DortaTor.Rosetta.Core;

namespace DortaTor.Rosetta.SpecialEntries
{

    public interface ICommentLogEntry : ILogEntry
    {
        string CommentText { get; }
    }

}
