namespace Board.LegacyQevModules
{
    /// <summary>
    /// A list of methods and properties related to Legacy Quik Evaluation components.
    /// </summary>
    public interface IQuikEvalFunctionality
    {
        /// <summary>
        /// Gets a value in milliseconds representing the mutex timeout.
        /// </summary>
        int MutexTimeoutMs { get; }

        /// <summary>
        /// Finds a Quik Eval module by classId.
        /// </summary>
        /// <param name="classId">The id of the module.</param>
        /// <returns>The installation location of the module.</returns>
        string FindModule(string classId);

        /// <summary>
        /// Gets the installer location and save path for the classId.
        /// </summary>
        /// <param name="classId">The class id of the module.</param>
        /// <returns>Location of the installer and where it should be saved.</returns>
        DownloadSourceAndDestination GetInstallerUrlAndPath(string classId);

        /// <summary>
        /// Gets the installer location and save path for the classId.
        /// </summary>
        /// <param name="classId">The class id of the module.</param>
        /// <param name="qevName">Name of the Qev</param>
        /// <returns>Location of the installer and where it should be saved.</returns>
        DownloadSourceAndDestination GetInstallerUrlAndPath(string classId, string qevName);

        /// <summary>
        /// Gets the new version's installer location and save path for the classId.
        /// </summary>
        /// <param name="classId">The class id of the module.</param>
        /// <param name="versionText">The content of the new version file.</param>
        /// <returns>Location of the new version's installer and where it should be saved.</returns>
        DownloadSourceAndDestination GetNewVersionUrlAndPath(string classId, string versionText);

        /// <summary>
        /// Gets the location of the txt file used to determine what versions are currently available.
        /// </summary>
        /// <param name="classId">Class Id of the module</param>
        /// <returns>The version file location and where it should be saved.</returns>
        DownloadSourceAndDestination GetVersionFileUrlAndPath(string classId);

        /// <summary>
        /// Returns the type of updater associated with a module.
        /// </summary>
        /// <param name="classId">The class id of the module.</param>
        /// <returns>The type of updater needed to update that module.</returns>
        UpdaterType GetUpdaterType(string classId);

        /// <summary>
        /// Finds the updater for a module (if the updater exists), given the module's path.
        /// </summary>
        /// <param name="modulePath">The path to the module.</param>
        /// <returns>The path of the module's updater if it exists, otherwise null.</returns>
        string MuFindUpdater(string modulePath);

        /// <summary>
        /// Determines if a new version of the module is available.
        /// </summary>
        /// <param name="modulePath">Path to the module.</param>
        /// <param name="versionText">The text of the version file.</param>
        /// <returns>True if a new version is available, otherwise false.</returns>
        bool NewVersionAvailable(string modulePath, string versionText);
    }
}
