namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// Where a wizard step parameter is found: among the parameters of the wizard's own device.
    /// </summary>
    public enum WizardParameterContext
    {
        GeneralDevice
    }
}
