namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// The order in which the steps of a wizard can be navigated.
    /// </summary>
    public enum WizardNavigationSequence
    {
        /// <summary>
        /// Steps can be visited in any order
        /// </summary>
        Random = 1,

        /// <summary>
        /// Steps are visited one after another
        /// </summary>
        Ordered = 2,
        Sequential = Ordered
    }
}
