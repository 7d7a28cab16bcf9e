/*
 * Read-only description of a component: its id, name, description and install state.
 */
namespace DortaTor.Csa.Evaluation
{
    public interface IComponentInfo
    {
        string ComponentId {get;}
        string Description {get;}
        bool IsInstalled {get;}
        string Name {get;}
    }
}
