namespace DortaTor.Csa.VectorGenerator.Interfaces
{
    /// <summary>
    /// A marker interface to denote an overridable parameter
    /// </summary>
    public interface IOverridableParameter
    {
        /// <summary>
        /// Gets or sets a value indicating whether or not the parameter has been overriden
        /// </summary>
        bool IsOverriden { get; set; }
    }
}
