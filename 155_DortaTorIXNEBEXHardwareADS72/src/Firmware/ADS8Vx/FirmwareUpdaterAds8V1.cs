using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8.USB;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Firmware.ADS8Vx
{
    public class FirmwareUpdaterAds8V1
    {
        private CSA_USB csaUsb;
        /// <summary>
        /// This is static so the reset state survives across updater instances. It is keyed by
        /// device serial number.
        /// </summary>
        private static Dictionary<String, bool> resetRequiredList = new Dictionary<String, bool>();

        public FirmwareUpdaterAds8V1(CSA_USB csaUsb)
        {
            this.csaUsb = csaUsb;
        }

        // FX3 Functions
        internal virtual int UpdateFX3Flash(Stream stream, bool checkResetFirst, bool resetWhenDone, BackgroundWorker bgw)
        {
            String serialNumber = null;

            if (checkResetFirst == true)
            {
                serialNumber = csaUsb.SerialNumber;
                if (resetRequiredList.ContainsKey(serialNumber) == false)
                {
                    resetRequiredList.Add(serialNumber, true);
                }
                if (resetRequiredList[serialNumber] == true)
                {
                    resetRequiredList[serialNumber] = false;
                    this.Reset(bgw);
                    return 1;
                }
            }

            try
            {
                if (this.UpdateFX3Flash(stream, bgw) != 0)
                {
                    return -1;
                }
                if (resetWhenDone == true)
                {
                    if (checkResetFirst == true)
                    {
                        resetRequiredList[serialNumber] = true;
                    }
                    if (bgw != null)
                    {
                        bgw.ReportProgress(100, "Firmware update successful. Reseting device...");
                    }
                    csaUsb.ResetBoard();
                    // Gives the device time to restart before the caller talks to it again.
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
            if (bgw != null)
            {
                bgw.ReportProgress(0, "Reseting device prior to FW update...");
            }
            csaUsb.ResetBoard();
        }

        /// <summary>
        /// Returns 0 on success and -1 on any failure, including a failed packet. The USB lock is
        /// released only if it was taken.
        /// </summary>
        internal virtual int UpdateFX3Flash(Stream stream, BackgroundWorker bgw)
        {
            int result;
            bool state = false;
            byte[][] programBuffer;
            int progAddr;
            UInt32[] programMessage = null;

            try
            {
                Monitor.Enter(this);

                // Lock
                state = csaUsb.Lock(true);

                int startReportProgess = 0;
                int reportProgess = startReportProgess;
                if (bgw != null)
                {
                    bgw.ReportProgress(startReportProgess, "Updating flash on ADS8.");
                }

                FirmwareUpdaterAds8V1.LoadFX3File(stream, out programBuffer, (int)(csaUsb.PROGRAM_MAX_PACKETS), (int)(csaUsb.MAX_PROGRAM_PACKET_SIZE));

                //Send out program data
                progAddr = 0;
                Byte[] returnValue;

                bool boolXferSuccess = false;
                int retryIndex = 0;

                programMessage = this.csaUsb.createHeader();

                for (int offset = 0; offset <= programBuffer.Length - 1; offset++)
                {

                    //report progress to bgw
                    if (bgw != null)
                    {
                        Double done = ((double)(offset + 1) / programBuffer.Length) * 100;
                        done = startReportProgess + done;
                        // Progress is reported only after it has advanced by more than 5 percent,
                        // to limit the number of events.
                        if ((int)done > reportProgess + 5)
                        {
                            reportProgess = (int)Math.Min(done, 100);
                            bgw.ReportProgress(reportProgess, "Writing flash block " + (offset + 1));
                        }
                    }


                    // Each packet gets at most two attempts. The flag and counter are reset after
                    // each success so the next packet gets two fresh attempts.
                    while (!boolXferSuccess && retryIndex != 2)
                    {
                        programMessage[0] = 0xCB000003u;    // new protocol signature
                        programMessage[1] = 0;              // signature option = 0 first transfer of the new protocol
                        programMessage[2] = 1;              // we want to see the return value
                        // The length counts two header words (address and last flag) plus the
                        // payload. Note that the payload length is in bytes, not words.
                        programMessage[3] = (uint)(2 + programBuffer[offset].Length);   // size of the transfer to expect from device. 2 UINT32 (data address and last packet byte) plus the data length
                        programMessage[4] = (uint)progAddr; // data start address should be 4 bytes aligned
                        if (offset == programBuffer.Length - 1)
                            programMessage[5] = (uint)(1);  // this is the last packet 
                        else
                            programMessage[5] = (uint)(0);  // there is more data to follow

                        // copy the programming data into this message
                        for (int idx = 0; idx < programBuffer[offset].Length; idx += 4)
                        {
                            // Payload words start at index 6, after the six header words. This
                            // relies on each packet being a multiple of 4 bytes long.
                            programMessage[idx / 4 + 6] = BitConverter.ToUInt32(programBuffer[offset], idx);
                        }

                        // Since we need to recover from an error due to a bad xfer
                        // we need to wrap this call so that we can implement the retries
                        csaUsb.xferTo(programMessage);

                        // Get response on function call.
                        csaUsb.xferFrom(1, out returnValue);
                        boolXferSuccess = returnValue.All(x => x == 0);
                        retryIndex++;
                    }
                    if (boolXferSuccess)
                    {
                        // The flash address advances by the padded packet length, so padding bytes
                        // take up flash space.
                        progAddr += programBuffer[offset].Length;
                         boolXferSuccess = false;
                        retryIndex = 0;
                    }
                    else
                    {
                        throw new Exception("After two attempts, the FX3 failed to program the flash.");
                    }
                }

                result = 0;

            }
            catch (Exception)
            {
                result = -1;
            }
            finally
            {
                if (state == true)
                {
                    csaUsb.Unlock();
                }
                Monitor.Exit(this);
            }

            return (result);
        }

        /// <summary>
        /// Splits the stream into packets of pktSize bytes and pads each to a multiple of 4 bytes.
        /// Reading stops after the first short read, even if the stream is not at its end. Errors
        /// are passed on to the caller.
        /// </summary>
        internal static void LoadFX3File(Stream stream, out byte[][] programBuffer, int maxPkts, int pktSize)
        {
            int totalLength;
            int progIndex;

            // Receive the file
            byte[] receiveBuffer = new byte[pktSize];
            programBuffer = new Byte[maxPkts][];

            try
            {
                totalLength = 0;
                progIndex = 0;

                int length;
                //Begin get program packets (pktSize)
                do
                {
                    length = (int)stream.Read(receiveBuffer, 0, pktSize);

                    //if we are at end of file, break
                    if (length == 0)
                    {
                        //Read no bytes so end of file, stop reading
                        break;
                    }

                    //The FX3 requires a 4-byte aligned boundary transfer length
                    if ((length % 4) != 0)
                    {
                        // Pads to a 4-byte multiple, for example 1021 becomes 1024. The extra
                        // bytes are whatever the previous read left in the buffer, or zero on the
                        // first read.
                        length = length + (4 - (length % 4));
                    }

                    programBuffer[progIndex] = new Byte[length];
                    Array.Copy(receiveBuffer, programBuffer[progIndex], length);

                    // This check runs after the write at progIndex, so an index equal to maxPkts
                    // throws on the write before this message is ever reached.
                    if (progIndex >= maxPkts)
                    {
                        throw new InvalidDataException("hex file address outside " + ((maxPkts * pktSize) / (1024 * 1024)) + "MB limit");
                    }

                    //accumulate total bytes read and advance packet index
                    totalLength += (int)length;
                    progIndex++;
                //loop until length is less than the max packet size (pktSize)
                } while (length == pktSize);

                //reset array size to the actual number of packets read
                Array.Resize(ref programBuffer, progIndex);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
