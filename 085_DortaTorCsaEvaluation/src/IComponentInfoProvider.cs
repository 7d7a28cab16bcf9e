/*
 * Gives access to an object's IComponentInfo through its Info property.
 */
namespace DortaTor.Csa.Evaluation
{
    public interface IComponentInfoProvider
    {
        IComponentInfo Info { get; }
    }
}
