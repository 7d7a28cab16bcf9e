namespace DortaTor.Csa.UI.Management
{
    /// <summary>
    /// A view that exposes the data context of its content.
    /// </summary>
    public interface IDataContextAwareView
    {
        /// <summary>
        /// Gets the data context.
        /// </summary>
        object DataContext { get; }
    }
}
