/*
 * The same settable name and description pair, as a separate contract.
 */
namespace DortaTor.Csa.Analysis.Interfaces
{
    public interface IScriptable
    {
        string Name { get; set; }
        string Description { get; set; }
    }
}
