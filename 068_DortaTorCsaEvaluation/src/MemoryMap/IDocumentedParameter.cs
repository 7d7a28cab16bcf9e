namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Indicates that a document exists associated with the parameter.
    /// </summary>
    public interface IDocumentedParameter
    {
        /// <summary>
        /// Gets or sets the documentation text associated with the parameter.
        /// </summary>
        string Documentation { get; set; }
    }
}
