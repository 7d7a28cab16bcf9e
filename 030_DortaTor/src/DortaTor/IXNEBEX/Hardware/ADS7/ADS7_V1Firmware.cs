/*
 * Reads and writes a block of SPI flash on the ADS7, and reports its firmware build time and USB
 * serial number. Everything goes over the parent device's usb link as SDP commands. Read and Write
 * wrap flash commands in SPI transfers: a command byte, a 24-bit big-endian address when needed,
 * then payload. Write runs a fixed sequence: write enable, busy poll, sector erase, busy poll,
 * then page programs of up to 256 bytes, each preceded by a write enable and followed by a busy
 * poll. Every SPI transfer passes the same 17-word argument block.
 */
using System;
using System.Linq;
using System.Text;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.USB.CSA_USB;
using System.Windows.Forms;
using NationalInstruments;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    class ADS7_V1Firmware : HardwareFirmware
    {
        /// <summary>
        /// Device whose usb link and RestartDevice carry every operation here; set once in the
        /// constructor.
        /// </summary>
        ADS7Device parent;

        public ADS7_V1Firmware(ADS7Device parent)
        {
            this.parent = parent;
        }

        public override DateTime BuildDateTime
        {
            get
            {
                try
                {
                    // Requests a 32-byte reply. Bytes 8..18 hold an 11-character ASCII date and
                    // bytes 20..27 an 8-character time, which are joined with a space and parsed
                    // using the invariant culture.
                    byte[] ret = this.parent.usb.SDPCommand(DortaTor.IXNEBEX.USB.CSA_USB.sdp_Command.RALDAREN_SDP_CMD_GET_FW_VERSION, 0, 32, true);
                    byte major1 = ret[0];
                    byte major2 = ret[1];
                    byte minor1 = ret[2];
                    byte minor2 = ret[3];
                    byte patch1 = ret[4];
                    byte patch2 = ret[5];
                    byte repo_flags = ret[6];
                    byte svninfo = ret[7];
                    byte[] date = new byte[11];
                    for (int i = 0; i < 11; i++)
                        date[i] = ret[8 + i];
                    byte[] time = new byte[8];
                    for (int i = 0; i < 8; i++)
                        time[i] = ret[20 + i];
                    byte res1 = ret[28];
                    byte res2 = ret[29];
                    byte res3 = ret[30];
                    byte res4 = ret[31];
                    String dateString = Encoding.ASCII.GetString(date);
                    String timeString = Encoding.ASCII.GetString(time);
                    String dateTimeString = dateString + " " + timeString;
                    return DateTime.Parse(dateTimeString, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    // Any failure (a reply shorter than 28 bytes, a USB error, or text
                    // DateTime.Parse rejects) surfaces as this one exception, with the cause kept
                    // as the inner exception.
                    throw new Exception("The firmware revision could not be read from the ADS7", ex);
                }
            }
        }

        /// <summary>
        /// Only the low 24 bits of address are sent, because each byte cast keeps 8 bits. For
        /// example, 0x012345 becomes 0x01, 0x23, 0x45. The frame is 512 bytes: a 4-byte header,
        /// then zeros that clock data back.
        /// </summary>
        public override byte[] Read(int address)
        {                        
            byte[] message = new byte[512];
            message[0] = 0x3;
            message[1] = (byte)(address >> 16);
            message[2] = (byte)(address >> 8);
            message[3] = (byte)(address >> 0);

            // Indexes 6..8 and 11..15 stay zero. Every transfer in this file builds this same
            // block, so a change to the SPI settings must be repeated at each copy.
            uint[] args = new uint[17];
            args[ 0] = 33000000;
            args[1] = 0x02;
            args[2] = 0x8;
            args[3] = 0x00;
            args[4] = 0x00;
            args[5] = 0x00;
            args[9] = 0x00;
            args[10] = 0x00;
            args[16] = 0x01;

            message = parent.usb.SDPCommand(sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)message.Length, (uint)message.Length, true, (uint)args.Length, args, message);

            // The first four reply bytes line up with the header being sent and are dropped. A
            // 512-byte reply therefore yields 508 data bytes.
            byte[] ret = new byte[message.Length - 4];
            for (int i = 0; i < ret.Length; i++)
                ret[i] = message[i + 4];
            return ret;
        }
        /// <summary>
        /// Erases at address before programming, so any old contents there are lost even if data is
        /// short. At most 4096 bytes are programmed, and bytes past index 4095 are ignored. Each
        /// step waits on the status poll before the next command is sent.
        /// </summary>
        public override void Write(int address, byte[] data)
        {
            //write enable
            byte[] message = new byte[] { 0x06 };

            uint[] args = new uint[17];
            args[0] = 33000000;
            args[1] = 0x02;
            args[2] = 0x8;
            args[3] = 0x00;
            args[4] = 0x00;
            args[5] = 0x00;
            args[9] = 0x00;
            args[10] = 0x00;
            args[16] = 0x01;

            message = parent.usb.SDPCommand(sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)message.Length, (uint)message.Length, true, (uint)args.Length, args, message);

            //wait for write completion
            do
            {
                // The second byte is a dummy that clocks the status byte back into message[1]. The
                // loop repeats while bit 0 is set and has no limit or timeout, so a device that
                // keeps the bit set blocks this call.
                message = new byte[] { 0x05, 0x00 };

                args = new uint[17];
                args[0] = 33000000;
                args[1] = 0x02;
                args[2] = 0x8;
                args[3] = 0x00;
                args[4] = 0x00;
                args[5] = 0x00;
                args[9] = 0x00;
                args[10] = 0x00;
                args[16] = 0x01;

                message = parent.usb.SDPCommand(sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)message.Length, (uint)message.Length, true, (uint)args.Length, args, message);
            } while ((message[1] & 0x01) == 0x01);

            //sector erase
            message = new byte[]{ 0x20, (byte)(address >> 16), (byte)(address >> 8),(byte)(address >> 0)};

            args = new uint[17];
            args[0] = 33000000;
            args[1] = 0x02;
            args[2] = 0x8;
            args[3] = 0x00;
            args[4] = 0x00;
            args[5] = 0x00;
            args[9] = 0x00;
            args[10] = 0x00;
            args[16] = 0x01;

            message = parent.usb.SDPCommand(sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)message.Length, (uint)message.Length, true, (uint)args.Length, args, message);

            //wait for sector erase completion
            do
            {
                message = new byte[] { 0x05, 0x00 };

                args = new uint[17];
                args[0] = 33000000;
                args[1] = 0x02;
                args[2] = 0x8;
                args[3] = 0x00;
                args[4] = 0x00;
                args[5] = 0x00;
                args[9] = 0x00;
                args[10] = 0x00;
                args[16] = 0x01;

                message = parent.usb.SDPCommand(sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)message.Length, (uint)message.Length, true, (uint)args.Length, args, message);
            } while ((message[1] & 0x01) == 0x01);

            //write enable
            message = new byte[] { 0x06 };

            args = new uint[17];
            args[0] = 33000000;
            args[1] = 0x02;
            args[2] = 0x8;
            args[3] = 0x00;
            args[4] = 0x00;
            args[5] = 0x00;
            args[9] = 0x00;
            args[10] = 0x00;
            args[16] = 0x01;

            message = parent.usb.SDPCommand(sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)message.Length, (uint)message.Length, true, (uint)args.Length, args, message);

            //wait for write completion
            do
            {
                message = new byte[] { 0x05, 0x00 };

                args = new uint[17];
                args[0] = 33000000;
                args[1] = 0x02;
                args[2] = 0x8;
                args[3] = 0x00;
                args[4] = 0x00;
                args[5] = 0x00;
                args[9] = 0x00;
                args[10] = 0x00;
                args[16] = 0x01;

                message = parent.usb.SDPCommand(sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)message.Length, (uint)message.Length, true, (uint)args.Length, args, message);
            } while ((message[1] & 0x01) == 0x01);

            // Chunks are 256 bytes. For 600 bytes of data: i=0 and i=256 each write 256 bytes,
            // i=512 writes 88, and at i=768 the loop breaks because 768 >= 600. If data is empty,
            // no page is written.
            for (int i = 0; i < 4096; i += 256)
            {
                if (i >= data.Length)
                    break;
                //write enable
                message = new byte[] { 0x06 };

                args = new uint[17];
                args[0] = 33000000;
                args[1] = 0x02;
                args[2] = 0x8;
                args[3] = 0x00;
                args[4] = 0x00;
                args[5] = 0x00;
                args[9] = 0x00;
                args[10] = 0x00;
                args[16] = 0x01;

                message = parent.usb.SDPCommand(sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)message.Length, (uint)message.Length, true, (uint)args.Length, args, message);

                //write cycle
                message = new byte[Math.Min(4 + 256, 4 + data.Length - i)];
                message[0] = 0x2;
                // The chunk address is address+i, truncated to 24 bits like the others.
                message[1] = (byte)((address + i) >> 16);
                message[2] = (byte)((address + i) >> 8);
                message[3] = (byte)((address + i) >> 0);
                for (int j = 4; j < message.Length; j++)
                    message[j] = data[i + j - 4];

                args = new uint[17];
                args[0] = 33000000;
                args[1] = 0x02;
                args[2] = 0x8;
                args[3] = 0x00;
                args[4] = 0x00;
                args[5] = 0x00;
                args[9] = 0x00;
                args[10] = 0x00;
                args[16] = 0x01;

                message = parent.usb.SDPCommand(sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)message.Length, (uint)message.Length, true, (uint)args.Length, args, message);

                //wait for write completion
                do
                {
                    message = new byte[] { 0x05, 0x00 };

                    args = new uint[17];
                    args[0] = 33000000;
                    args[1] = 0x02;
                    args[2] = 0x8;
                    args[3] = 0x00;
                    args[4] = 0x00;
                    args[5] = 0x00;
                    args[9] = 0x00;
                    args[10] = 0x00;
                    args[16] = 0x01;

                    message = parent.usb.SDPCommand(sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)message.Length, (uint)message.Length, true, (uint)args.Length, args, message);
                } while ((message[1] & 0x01) == 0x01);

            }

            //wait for write completion
            do
            {
                message = new byte[] { 0x05, 0x00 };

                args = new uint[17];
                args[0] = 33000000;
                args[1] = 0x02;
                args[2] = 0x8;
                args[3] = 0x00;
                args[4] = 0x00;
                args[5] = 0x00;
                args[9] = 0x00;
                args[10] = 0x00;
                args[16] = 0x01;

                message = parent.usb.SDPCommand(sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)message.Length, (uint)message.Length, true, (uint)args.Length, args, message);
            } while ((message[1] & 0x01) == 0x01);
        }
        /// <summary>
        /// Any exception from RestartDevice is swallowed, so callers get no sign that a restart
        /// failed.
        /// </summary>
        public void Reset()
        {
            try
            {
                parent.RestartDevice();
            }
            catch (Exception)
            { }
        }

        public override String SerialNumber
        {
            get
            {
                // Read straight from the USB link on each access; nothing is cached here.
                return parent.usb.SerialNumber;
            }
        }
    }
}
