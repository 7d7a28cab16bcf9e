namespace DortaTor.EvalClient
{
    // Directory Descriptor Interface
    public interface IDirectoryDescriptor
    {
        bool Empty { get; }

        void Create();
        string[] GetFiles(); // returns full paths of files
        string[] GetDirectories(); // returns full paths of directories
        string[] GetLatestFilesOnly(); // returns full paths of files that appear to be the latest version
        string[] ListDirectory(); // returns a list of files and directories

        /// <summary>
        /// Returns the full path of the newest version of the named file.
        /// </summary>
        string GetLatestFileVersion(string fileNameWithoutVersion); // returns the filename of a specified file's latest version

        void Delete();
        void DeleteRecursive();
    }
}
