/*
 * Contract for writing code for a board type into a StringBuilder.
 */
using System;

namespace DortaTor.Rosetta.CodeProviders
{
    public interface IBoardGetCodeProvider
    {
        void GetBoard(System.Text.StringBuilder builder, Type boardType);
    }

}
