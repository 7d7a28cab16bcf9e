/*
 * Contract for objects that carry a settable name and description.
 */
namespace DortaTor.Csa.Analysis.Interfaces
{
    public interface IDescriptive
    {
        string Name { get; set; }
        string Description { get; set; }

    }
}
