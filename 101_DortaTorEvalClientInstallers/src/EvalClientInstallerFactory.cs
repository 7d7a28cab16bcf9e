using System;

using Castle.MicroKernel.Registration;
using Castle.Windsor.Installer;

namespace DortaTor.EvalClient.Installers
{
    /// <summary>
    /// An installer factory for creating DortaTor EVAL Client component installers.
    /// </summary>
    public class EvalClientInstallerFactory : InstallerFactory
    {
        readonly string directoryPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="EvalClientInstallerFactory"/> class with a specific component directory.
        /// </summary>
        /// <param name="directoryPath">The path to the component directory.</param>
        public EvalClientInstallerFactory(string directoryPath)
        {
            // The directory is checked here so a bad path fails at construction rather than later
            // during assembly scanning.
            directoryPath.AssertDirectoryFound();

            this.directoryPath = directoryPath;
        }

        /// <summary>
        /// Creates or acquires the specified installer type.
        /// </summary>
        /// <param name="installerType">A type of a class implementing <see cref="IWindsorInstaller"/></param>
        /// <returns>A new instance of the specified installer type</returns>
        public override IWindsorInstaller CreateInstance(Type installerType)
        {
            // The component installer needs the directory path, which the default parameterless
            // creation could not supply; all other installer types use default creation.
            if (installerType.Equals(typeof(EvalClientComponentInstaller)))
            {
                return new EvalClientComponentInstaller(directoryPath);
            }

            return base.CreateInstance(installerType);
        }
    }
}
