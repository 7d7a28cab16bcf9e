using System;

namespace DortaTor.Csa.Interfaces
{
    /// <summary>
    /// Locates a service object and may refresh it automatically.
    /// </summary>
    public interface IServiceFinder : IDisposable
    {
        /// <summary>
        /// Occurs when the service object has been changed.
        /// </summary>
        event EventHandler ServiceChanged;

        /// <summary>
        /// Gets the found service or null if the service has not been found.
        /// </summary>
        object Service { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the finder will automatically refresh the service.
        /// </summary>
        bool AutoRefresh { get; set; }

        /// <summary>
        /// Refreshes the find service operation.
        /// </summary>
        void Refresh();
    }

    /// <summary>
    /// Typed form of the finder's Service property.
    /// </summary>
    public interface IServiceFinder<T> : IServiceFinder where T : class
    {
        new T Service { get; }
    }
}
