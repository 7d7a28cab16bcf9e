using System;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Firmware updater includes all necessary information to updated the firmware (required version and where to find it)
    /// and how to update it
    /// </summary>
    public interface IFirmwareUpdater
    {
        /// <summary>
        /// Indicates if the firmware for this updater is not at the minimum level
        /// </summary>
        bool UpdateRequired { get; }

        /// <summary>
        /// The oldest date that is supported in the current version of main controller firmware
        /// </summary>
        DateTime MinFirmwareDate { get; }


        /// <summary>
        /// The oldest version that is supported in the current version of main controller firmware
        /// </summary>
        Version MinFirmwareVersion { get; }

        /// <summary>
        /// The fully qualified path to where main controller firmware is located
        /// </summary>
        string FirmwareFileName { get; }

        /// <summary>
        /// Updates the controller firmware, returning 0 if successful or an exeption if cannot update
        /// </summary>
        /// <returns></returns>
        int UpdateFirmware(string firmawreFileName, bool checkResetFirst, bool resetWhenDone);
    }
}
