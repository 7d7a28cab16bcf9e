namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// Wizard component extensibility. Allows providing a few custom annotations via CustomTag when that was not possible.
    /// </summary>
    public interface IHasCustomTag
    {
        /// <summary>
        /// Optional free-form annotation; null means no tag is set.
        /// </summary>
        string? CustomTag { get; set; }
    }
}
