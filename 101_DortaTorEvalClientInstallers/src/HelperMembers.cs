/*
 * Supplies the default component directory, which is the folder of the assembly defining
 * PlatformBuilder and is computed once then cached, plus a path check that the installers and
 * manager run before using any directory.
 */
using System;
using System.IO;
using System.Reflection;

namespace DortaTor.EvalClient.Installers
{
    static class HelperMembers
    {
        static string defaultDirectoryPath;

        public static string DefaultDirectoryPath
        {
            get
            {
                if (defaultDirectoryPath == null)
                {
                    defaultDirectoryPath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(PlatformBuilder)).Location);
                }

                return defaultDirectoryPath;
            }
        }

        public static void AssertDirectoryFound(this string directoryPath)
        {
            // This check comes first, so null, empty or blank paths raise ArgumentException rather
            // than DirectoryNotFoundException.
            if (string.IsNullOrWhiteSpace(directoryPath))
            {
                throw new ArgumentException("Directory path cannot be null, empty, or whitespace.", nameof(directoryPath));
            }

            if (!Directory.Exists(directoryPath))
            {
                throw new DirectoryNotFoundException("Directory path must point to an existing directory on disk.");
            }
        }
    }
}
