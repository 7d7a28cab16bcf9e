/*
 * Works out a forced board ID once, when the class is initialized: first from a
 * "/ForceDetect=<id>" command-line argument, otherwise from the ForceDetect app setting.
 * ForceDetect is true whenever that ID is non-empty, and DeviceController then uses it in place of
 * the detected daughter board name.
 */
namespace DortaTor.IXNEBEX.HardwareControl
{
    using System;
    using System.Configuration;
    using System.Linq;

    using DortaTor.Csa;

    public static class StartUpOverrides
    {
        public const string ForceDetectArg = "ForceDetect";

        private static string DoGetForceDetectBoardId()
        {
            var overrideArg = $"/{ForceDetectArg}=";
            // Skip(1) drops the program path; the first matching argument with text after '='
            // wins.
            var forcedPartNumber = Environment.GetCommandLineArgs().Skip(1).Where(x => x.StartsWithOrdinal(overrideArg, true) && x.Length > overrideArg.Length).Select(x => x.Substring(overrideArg.Length)).FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(forcedPartNumber))
            {
                return forcedPartNumber;
            }

            forcedPartNumber = ConfigurationManager.AppSettings[ForceDetectArg];

            // A missing setting becomes the empty string, so ForceDetect is false.
            return string.IsNullOrEmpty(forcedPartNumber) ? string.Empty : forcedPartNumber;
        }

        public static bool ForceDetect => !string.IsNullOrEmpty(ForceDetectBoardId);

        public static string ForceDetectBoardId { get; } = DoGetForceDetectBoardId();
    }
}
