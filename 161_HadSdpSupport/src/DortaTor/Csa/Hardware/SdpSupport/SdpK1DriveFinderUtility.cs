namespace DortaTor.Csa.Hardware.SdpSupport
{
    using DortaTor.Csa;
    using DortaTor.Csa.Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// This utility class is used to search for SDPK1 drives on the connected PC.
    /// </summary>
    public class SdpK1DriveFinderUtility
    {
        /// <summary>
        /// This is the collection of all the attached SDPK1 drives that have been
        /// detected on the pc.
        /// </summary>
        public List<SdpDriveInfo> DetectedSDPK1s { get; private set; } = new List<SdpDriveInfo>();

        /// <summary>
        /// Gets a flag indicating the current find operation has detected
        /// at least one SDPK1 drive.  This value is reset before each search.
        /// </summary>
        public bool HasFoundAvailableDrives => DetectedSDPK1s.Any();

        /// <summary>
        /// This method will scan all the attached disk drives looking for SDPK1 drives. When an SDPK1 is found
        /// it will populate the <see cref="DetectedSDPK1s" /> collection with all
        /// the indentified drives.  The results of the method are most conveniently queried from 
        /// the <see cref="DetectedSDPK1s" /> collection and <see cref="HasFoundAvailableDrives" /> properties.
        /// </summary>
        public void SearchForSDPK1Drives()
        {
            // Clearing first means a failed or empty scan leaves no drives from an earlier search,
            // so HasFoundAvailableDrives reflects only this call.
            DetectedSDPK1s.Clear();
            var drives = DriveInfo.GetDrives();
            // Both removable and fixed drives are checked, since the board may be reported as
            // either type.
            foreach (var drive in drives.Where(d => d.DriveType == DriveType.Removable || d.DriveType == DriveType.Fixed))
            {
                // Any exception from one drive (not ready, access denied, unreadable file) skips
                // only that drive and the scan goes on with the next.
                try
                {
                    // Look for the details file in the drive root.
                    var driveDetailsFile = drive.RootDirectory.GetFiles("Details.txt", SearchOption.TopDirectoryOnly).FirstOrDefault();
                    if (driveDetailsFile == null)
                    {
                        TraceLogger.WriteLine(string.Format("Details.txt file not found for drive {0}!", drive.RootDirectory));
                        continue;
                    }

                    var fileContents = File.ReadAllLines(driveDetailsFile.FullName);
                    if (!fileContents.Any())
                    {
                        TraceLogger.WriteLine(string.Format("Invalid Details.txt file for drive {0}! Details.txt must not be empty.", drive.RootDirectory));
                        continue;
                    }

                    // Only lines whose ID starts with 0604 are accepted; any other Unique ID line
                    // leaves the drive out of the results.
                    var uniqueIdLine = fileContents.FirstOrDefault(line => line.StartsWith("Unique ID: 0604", StringComparison.OrdinalIgnoreCase));
                    if (string.IsNullOrEmpty(uniqueIdLine))
                    {
                        TraceLogger.WriteLine(string.Format("Invalid Details.txt file for drive {0}! UniqueId line not found.", drive.RootDirectory));
                        continue;
                    }

                    // Index 1 is the text after the first colon, and any later colon cuts the ID
                    // short. The prefix match above guarantees at least one colon.
                    var uniqueId = uniqueIdLine.Split(':')[1].Trim(' ');

                    if (!string.IsNullOrWhiteSpace(uniqueId))
                    {
                        // The SdpDriveInfo constructor reads Details.txt again and parses the ID,
                        // so a short or non-hex ID throws here and the catch below drops the
                        // drive.
                        DetectedSDPK1s.Add(new SdpDriveInfo(drive.RootDirectory.FullName, uniqueId));
                    }
                }
                catch (Exception)
                {
                    // Ignore issues on attempting to find the info - just go ahead and move on
                    continue;
                }
            }
        }
    }
}
