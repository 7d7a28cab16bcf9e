/*
 * Contract for turning a macro into generated code text.
 */
namespace DortaTor.Csa.Evaluation.CodeGeneration.Interfaces
{
    public interface ICodeGenerator
    {
        string OutputDescription { get; }

        string DisplayName { get; }

        string Generate(IMacro macro);
    }
}
