/*
 * Emits one C# line that takes the first board of platform.Boards and casts it with as to the
 * board type's simple name.
 */
using DortaTor.Rosetta.Core;
using System;
using System.Text;

namespace DortaTor.Rosetta.CodeProviders
{
    public class CSharpBoardGetProvider : IBoardGetCodeProvider
    {
        public void GetBoard(StringBuilder builder, Type boardType) {
            builder.AppendLine("var board = platform.Boards.ElementAt(0) as " + boardType.Name + ";");
        }
    }
}
