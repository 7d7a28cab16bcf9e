namespace DortaTor.Csa.Evaluation.Enumerations
{
    /// <summary>
    /// The type of action a built-in drilldown can have, e.g., navigate to a specific memory map or register
    /// </summary>
    public enum DrilldownActionEnum
    {
        /// <summary>
        ///No action will be taken
        /// </summary>
        None,

        /// <summary>
        /// Will navigate to a register
        /// </summary>
        Navigate
    }
}
