namespace DortaTor.Csa.Hardware.SdpSupport
{
    using DortaTor.Csa;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// This POCO class is used to record information about a discovered SDPK1 drive.
    /// </summary>
    public class SdpDriveInfo
    {
        /// <summary>
        /// This is the C'tor for the object.
        /// </summary>
        /// <param name="rootDrive">This is the root path on the system that maps to the SDPK1 drive</param>
        /// <param name="identifier">This is the identifier read from the drive's Details.txt file</param>
        public SdpDriveInfo(string rootDrive, string identifier)
        {
            RootDrive = rootDrive;
            Identifier = identifier;
            // This runs last because AcquireUniqueId looks up RootDrive, which must already be
            // set.
            UniqueID = AcquireUniqueId();
        }

        /// <summary>
        /// This method processes the information recorded on the SDPK1 drive's Details.txt file
        /// to extract the strings that are used to create the SDPK1s unique hardware identifier
        /// string.
        /// </summary>
        /// <returns>Returns a unique hardware identifier derived from the SDPK1 combined with one of its SHARCs.</returns>
        private string AcquireUniqueId()
        {
            // The drive is found again by an ordinal match on its root path. If that drive or its
            // Details.txt has disappeared, a NullReferenceException is thrown here.
            var detailsFile = DriveInfo.GetDrives().FirstOrDefault(drv => drv.RootDirectory.FullName.EqualsOrdinal(RootDrive)).RootDirectory.GetFiles("Details.txt", SearchOption.TopDirectoryOnly).FirstOrDefault();
            var contents = File.ReadAllLines(detailsFile.FullName);
            if (!contents.Any())
            {
                throw new InvalidOperationException("Invalid Details.txt file!");
            }

            // First throws InvalidOperationException if no Unique ID line exists, which is
            // stricter than the prefix check in the finder.
            var lineOfInterest = contents.First(line => line.StartsWith("Unique ID:", System.StringComparison.OrdinalIgnoreCase));
            var hwcodeFromDetails = lineOfInterest.Split(':')[1].Trim(' ');
            // The ID needs at least 40 characters. Characters 8 to 23 and 24 to 39 are taken as
            // two 64-bit hex values, and anything before or after them is ignored.
            var section2 = hwcodeFromDetails.Substring(8, 16);
            var section3 = hwcodeFromDetails.Substring(24, 16);

            // XOR folds the two halves into one value. For example, 00000000000000FF ^
            // 000000000000000F gives 0xF0, which is returned as "240". A non-hex character throws
            // FormatException.
            ulong hwCode = ulong.Parse(section2, NumberStyles.HexNumber) ^ ulong.Parse(section3, NumberStyles.HexNumber);
            return hwCode.ToString();
        }

        /// <summary>
        /// This is the root path on the system that maps to the SDPK1 drive.
        /// </summary>
        public string RootDrive { get; }

        /// <summary>
        /// This is the identifier assigned to the drive as a string.  It is only guaranteed to uniquely identify the
        /// drive when combined with another driver identifier pair.
        /// </summary>
        public string Identifier { get; }

        /// <summary>
        /// This is the combined unique identifier for the SDPK1 SHARC pair.  Only a SDPK1 / SHARC pair from the same
        /// SDPK1 will share this identifier.
        /// </summary>
        public string UniqueID { get; private set; }
    }
}
