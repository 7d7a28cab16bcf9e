/*
 * Programs the flash of an ADS7_V2 device from an Intel HEX text stream and verifies it by reading
 * it back. It works like the V1 updater, with one difference: a privileged flag chooses
 * WritePrivilieged over the normal Write for every block, while verification always uses the
 * normal Read. The entry point may reset the board once per serial number and return 1 before any
 * parsing. Otherwise it parses, writes, verifies and optionally resets, reporting progress on an
 * optional BackgroundWorker.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System;
using System.Threading;
using DortaTor.IXNEBEX.Hardware.ADS72.Devices.Device_ADS7;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Firmware.ADS7Vx
{
    public class FirmwareUpdaterAds7V2
    {
        private Ads7SeriesDeviceAds7V2 device;
        /// <summary>
        /// Static and separate from the V1 updater's table; every V2 updater in the process shares
        /// these flags, keyed by the firmware serial number.
        /// </summary>
        static private Dictionary<string, bool> resetRequiredList = new Dictionary<string, bool>();

        public FirmwareUpdaterAds7V2(Ads7SeriesDeviceAds7V2 device)
        {
            this.device = device;
        }

        /// <summary>
        /// Returns 1 after a reset-only pass and 0 after a full write and verify; privileged is
        /// passed straight through to the block writer.
        /// </summary>
        internal virtual int UpdateFirmware(Stream stream, bool checkResetFirst, bool resetWhenDone, bool privileged, BackgroundWorker bgw)
        {
            string serialNumber = null;
            if (checkResetFirst)
            {
                serialNumber = ((ADS7_V2Firmware) device.Firmware).SerialNumber;
                if (!resetRequiredList.ContainsKey(serialNumber)) resetRequiredList.Add(serialNumber, true);
                // A serial number seen for the first time is registered as true, so the first
                // checked call resets the board and returns 1, and the second call programs it.
                if (resetRequiredList[serialNumber])
                {
                    resetRequiredList[serialNumber] = false;
                    Reset(bgw);
                    return 1;
                }
            }

            try
            {
                UpdateFirmware(stream, privileged, bgw);
                if (resetWhenDone)
                {
                    // Setting the flag back to true means the following checked update of this
                    // board again begins with a reset; serialNumber is only set when
                    // checkResetFirst is true.
                    if (checkResetFirst) resetRequiredList[serialNumber] = true;
                    if (bgw != null) bgw.ReportProgress(100, "Firmware update successful. Reseting device...");
                    ((ADS7_V2Firmware) device.Firmware).Reset();
                    // Waits 3000 ms on the calling thread after the reset command, then returns 0.
                    Thread.Sleep(3000);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return 0;
        }

        private void Reset(BackgroundWorker bgw)
        {
            if (bgw != null) bgw.ReportProgress(0, "Reseting device prior to FW update...");
            ((ADS7_V2Firmware) device.Firmware).Reset();
        }

        /// <summary>
        /// Parses the whole stream into memory before any flash write, so a malformed line throws
        /// before the device is touched.
        /// </summary>
        private void UpdateFirmware(Stream stream, bool privileged, BackgroundWorker bgw)
        {
            SortedList<long, byte[]> dataList = new SortedList<long, byte[]>();
            int blockSize = 0x1000;
            uint maxAddress = 0;

            try
            {
                using (TextReader file = new StreamReader(stream))
                {
                    uint higherBits = 0;
                    string line = "";
                    while ((line = file.ReadLine()) != null)
                    {
                        // Fixed Intel HEX columns: byte count at 1-2, 16-bit address at 3-6,
                        // record type at 7-8, and data pairs from column 9.
                        int byteCount = Convert.ToInt16(line.Substring(1, 2), 16);
                        uint lowerShort = Convert.ToUInt16(line.Substring(3, 4), 16);
                        int recordType = Convert.ToInt16(line.Substring(7, 2), 16);

                        switch (recordType)
                        {
                            case 0:
                                for (int i = 0; i < byteCount; ++i)
                                {
                                    // Block start is the absolute address with the low 12 bits
                                    // cleared. Example: higherBits 0x00020000, address 0x0FFF and
                                    // i 1 give 0x21000, which starts a new block at offset 0.
                                    long blockNum = ((higherBits | lowerShort) + i) & ~(blockSize - 1);
                                    // Bytes in a touched block that no record fills stay 0 and are
                                    // written as such.
                                    if (!dataList.ContainsKey(blockNum)) dataList[blockNum] = new byte[blockSize];
                                    dataList[blockNum][((higherBits | lowerShort) + i) & (blockSize - 1)] = (byte)Convert.ToInt16(line.Substring(9 + (i << 1), 2), 16);
                                    if ((higherBits | lowerShort) + i > maxAddress)
                                        maxAddress = (uint)((higherBits | lowerShort) + i);
                                }
                                break;
                            case 4:
                                // Type 4 supplies the upper 16 address bits used by later type 0
                                // records until the next type 4 record.
                                higherBits = (uint)(Convert.ToInt16(line.Substring(9, 4), 16) << 16);
                                break;
                            // Type 5 is ignored, as is any type without a case, such as the
                            // end-of-file record.
                            case 5:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            try
            {
                #region Download firmware
                //Download to flash
                double percent = 0;
                int oldPercent = 0;
                // Writing and verifying each count one section per block. With 4 blocks the total
                // is 8, and the first write reports 12, since 1/8 is 12.5.
                int nTotalSections = dataList.Keys.Count * 2;
                int nProcessedSections = 0;
                foreach (KeyValuePair<long, byte[]> item in dataList)
                {
                    // Privileged writes need the concrete ADS7_V2Firmware type; the ordinary path
                    // goes through the device's Firmware property.
                    if (privileged)
                    {
                        ((ADS7_V2Firmware) device.Firmware).WritePrivilieged((int) item.Key, item.Value);
                    }
                    else
                    {
                        device.Firmware.Write((int) item.Key, item.Value);
                    }
                    if (bgw != null)
                    {
                        nProcessedSections++;
                        percent = (((double)nProcessedSections) / ((double)nTotalSections)) * 100;
                        // Progress is reported only when its whole-number part increases, capped
                        // at 100.
                        if ((int)percent > oldPercent)
                        {
                            oldPercent = (int)Math.Min(percent, 100);
                            bgw.ReportProgress(oldPercent, "Writing flash block " + nProcessedSections);
                        }
                    }
                }

                //Verify Flash
                foreach (KeyValuePair<long, byte[]> item in dataList)
                {
                    var addr = (int)item.Key;
                    var data = item.Value;
                    // Reads proceed in chunks whose length Read decides; n grows by the bytes
                    // compared until the 0x1000-byte block is covered.
                    for (var n = 0; n < blockSize;)
                    {
                        var ramData = device.Firmware.Read(addr + n);
                        var m = 0;
                        for (; m < ramData.Length; ++m)
                        {
                            // Ignores any read bytes beyond the end of the expected block.
                            if (m + n >= data.Length) break;
                            // A mismatch throws at once with the absolute address addr + n + m,
                            // leaving later blocks unchecked.
                            if (ramData[m] != data[n + m])
                            {
                                throw new Exception("Flash Verification Failure at " + (addr + n + m).ToString());
                            }
                        }
                        n += m;
                    }
                    if (bgw != null)
                    {
                        nProcessedSections++;
                        percent = (((double)nProcessedSections) / ((double)nTotalSections)) * 100;
                        if ((int)percent > oldPercent)
                        {
                            oldPercent = (int)Math.Min(percent, 100);
                            bgw.ReportProgress(oldPercent, "Writing flash block " + nProcessedSections);
                        }
                    }
                }

                #endregion  
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
