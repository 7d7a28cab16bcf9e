namespace DortaTor.Csa.Plugins.Extensions
{
    /// <summary>
    /// Used for extensions that have no processor
    /// </summary>
    public class EmptyExtensionProcessor : IExtensionProcessor
    {
        /// <remarks>
        /// Ignored
        /// </remarks>
        public void ProcessExtension( Extension extension )
        {
            // This is left blank
        }
        /// <remarks>
        /// Ignored
        /// </remarks>
        public void RemoveExtension( Extension extension )
        {
            // This is left blank
        }
    }
}
