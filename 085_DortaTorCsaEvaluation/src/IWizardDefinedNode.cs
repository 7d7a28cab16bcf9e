/*
 * A node identified by a name and the id of its wizard.
 */
namespace DortaTor.Csa.Evaluation
{
    public interface IWizardDefinedNode
    {
        string Name { get; }
        string WizardId { get; }
    }
}
