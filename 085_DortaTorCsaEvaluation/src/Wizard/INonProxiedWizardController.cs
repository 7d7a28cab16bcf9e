namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// A wizard controller that guards its own device access, so the wizard does not wrap it in a
    /// <see cref="WizardControllerAccessProxy"/>.
    /// </summary>
    public interface INonProxiedWizardController : IWizardController
    {
    }
}
