/*
 * Builds a code module from a task; the generic form returns the CodeModule subtype M.
 */
namespace DortaTor.Rosetta.Core
{
    public interface IProceduralGrafeas
    {

        CodeModule BuildModule(ICodeTask task);

    }

    public interface IProceduralGrafeas<M> : IProceduralGrafeas
        where M : CodeModule
    {
        new M BuildModule(ICodeTask task);
    }

}
