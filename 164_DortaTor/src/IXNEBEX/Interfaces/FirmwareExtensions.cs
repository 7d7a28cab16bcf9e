/*
 * Finds a firmware file on disk by name. Both public extension methods route to the private
 * search. The updater variant null-checks the updater and uses its FirmwareFileName; the device
 * variant ignores the device. The search first tries a Firmware folder next to the entry assembly.
 * It then searches recursively under a common application data folder that depends on the build
 * configuration, and takes the first path that contains a fixed marker text. It returns null when
 * nothing matches.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.Interfaces
{
    public static class FirmwareExtensions
    {
        public static string FindFirmwarePath(this IFirmwareUpdater updater)
        {
            updater.AssertNotNull(nameof(updater));

            return FindFirmwarePath(updater.FirmwareFileName);
        }

        public static string FindFirmwarePath(this IControllerDevice device, string fileName)
        {
            return FindFirmwarePath(fileName);
        }

        private static string FindFirmwarePath(string fileName)
        {
            string searchLocation;

            // Check the directory where binaries are, i.e. (ACE Installation)/400xxx/bin/Firmware/<firmware_file>
            var applicationLocation = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            var potentialFirmwarePath = System.IO.Path.Combine(applicationLocation, "Firmware", fileName);
            if (System.IO.File.Exists(potentialFirmwarePath))
            {
                return potentialFirmwarePath;
            }

            string build;
            // The build configuration picks the subfolder, so debug, internal and release builds
            // each search a different tree.
            switch (RuntimeEnvironment.Build)
            {
                case BuildConfiguration.Debug:
                    build = "ACE (development)";
                    break;
                case BuildConfiguration.ReleaseInternal:
                    build = "ACE (internal)";
                    break;
                default:
                    build = "ACE";
                    break;
            }

            searchLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DortaTor", $@"{build}");
            // If that folder does not exist, Directory.GetFiles throws DirectoryNotFoundException
            // instead of returning an empty result.
            var filePaths = System.IO.Directory.GetFiles(searchLocation, fileName, SearchOption.AllDirectories);
            // Only hits whose path contains the marker count; when several match, the first in
            // GetFiles order wins.
            var firmwarePath = filePaths.FirstOrDefault(s => s.Contains(@"Board.CsaControllers", true));
            if (firmwarePath != null)
            {
                return firmwarePath;
            }

            return null;
        }
    }
}
