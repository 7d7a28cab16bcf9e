namespace DortaTor.Csa.UI.Navigation
{
    using System.Diagnostics.CodeAnalysis;

    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI.Navigation.Interfaces;

    /// <summary>
    /// Converts object paths to workview ids.
    /// </summary>
    public class ObjectPathToIdConverter : IPathToIdConverter
    {
        #region Fields

        /// <summary>
        /// The object tree.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private ObjectStore objectStore;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectPathToIdConverter"/> class.
        /// </summary>
        /// <param name="objectStore">
        /// The object tree.
        /// </param>
        public ObjectPathToIdConverter(ObjectStore objectStore)
        {
            this.objectStore = objectStore;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets the workview id associated with the specified path.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// An empty string.
        /// </returns>
        public string GetId(string path)
        {
            return string.Empty;
        }

        #endregion
    }
}
