namespace Board.LegacyQevModules
{
    /// <summary>
    /// Interface to the file system
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// Ensures that a directory exists and creates it if not
        /// </summary>
        /// <param name="path">path to directory</param>
        void EnsureDirectoryExists(string path);

        /// <summary>
        /// Deletes a directory if it exists. Does not throw an exception if it does not exist.
        /// </summary>
        /// <param name="path">path to directory</param>
        void DeleteDirectory(string path);

        /// <summary>
        /// Reads the entire contents of a text file to a string
        /// </summary>
        /// <param name="path">path to file</param>
        /// <returns>contents of file as string</returns>
        string ReadFile(string path);

        /// <summary>
        /// Deletes a file if it exists, does not throw an exception if it does not exist.
        /// </summary>
        /// <param name="path">path to file</param>
        void DeleteFile(string path);
    }
}
