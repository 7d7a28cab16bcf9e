namespace DortaTor.Vector.Common
{
    /// <summary>
    /// Search for the vector generator plug-ins installed beside the program.
    /// </summary>
    public interface IFindVectorGeneratorPlugins
    {
        /// <summary>
        /// Locate the generator plug-ins in the installed IXNEBEX folder.
        /// </summary>
        IVectorGeneratorInterface[] FindPlugins();

        /// <summary>
        /// Locate the generator plug-ins in the given folder.
        /// </summary>
        IVectorGeneratorInterface[] FindPlugins(string SearchPath);
    }
}
