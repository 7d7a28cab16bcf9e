/*
 * Emits one Python line that lists platform.Boards and takes its first item as board. The board
 * type is not used.
 */
using System;
using System.Text;
using DortaTor.Rosetta.Core;

namespace DortaTor.Rosetta.CodeProviders
{
    public class PythonBoardGetProvider : IBoardGetCodeProvider
    {
        public virtual void GetBoard(StringBuilder builder, Type boardType) {
            builder.AppendLine("board = list(platform.Boards)[0]");
        }
    }
}
