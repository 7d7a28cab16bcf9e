namespace Hardware.IIOSupport.Utility
{
    using System;
    using System.IO;
    using DortaTor.Csa.Logging;

    /// <summary>
    /// Loads firmware onto a board that takes it as a file copied to its USB mass-storage drive.
    /// </summary>
    internal class FirmwareUtility
    {
        /// <summary>
        /// Copies the firmware file to the root of the drive; false (and a log line) on failure.
        /// </summary>
        public bool TryCopyFileToDrive(string filePath, string drive)
        {
            try
            {
                File.Copy(filePath, Path.Combine(drive, Path.GetFileName(filePath)), true);
                return true;
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine($"Failed to copy firmware {filePath} to {drive}: {e.Message}");
                return false;
            }
        }
    }
}
