/*
 * Describes one parameter of a macro command: its position, name, type and value.
 */
using System;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Interfaces
{
    public interface IMacroParameter
    {
        int Position { get; }
        string Name { get; }
        Type Type { get; }
        object Value { get; }
    }
}
