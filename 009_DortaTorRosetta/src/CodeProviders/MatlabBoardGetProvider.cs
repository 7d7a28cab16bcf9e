/*
 * Emits MATLAB that copies a one-element range of platform.Boards into an array and takes its
 * first element with MATLAB's one-based index. The board type is not used.
 */
using DortaTor.Rosetta.Core;
using System;
using System.Text;

namespace DortaTor.Rosetta.CodeProviders
{
    public class MatlabBoardGetProvider : IBoardGetCodeProvider
    {
        public virtual void GetBoard(StringBuilder builder, Type boardType) {
            builder.AppendLine("CsboardArray = ToArray(GetRange(platform.Boards, 0, 1));");
            builder.AppendLine("board = CsboardArray(1);");
        }

    }
}
