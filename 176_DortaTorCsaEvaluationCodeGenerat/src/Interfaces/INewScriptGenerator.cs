/*
 * Produces the text of a new script from no input.
 */
namespace DortaTor.Csa.Evaluation.CodeGeneration.Interfaces
{
    public interface INewScriptGenerator
    {
        string GenerateNewScript();
    }
}
