namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Controller resource provider interface
    /// </summary>
    public interface IControllerResourceProvider
    {
        /// <summary>
        /// Tries to get resource interface.
        /// </summary>
        /// <typeparam name="T">Interface type</typeparam>
        /// <param name="target">The target.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        bool TryGetResourceInterface<T>(out T target) where T : class;
    }
}
