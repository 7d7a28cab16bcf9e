/*
 * Implements the IXNEBEX2 firmware interface by sending USB control transfers through the parent
 * device's usb object. Reads go through ControlIn with request type 0xC0, and writes and Reset go
 * through ControlOut with 0x40. The build time, the serial number and memory reads differ only in
 * request and index values. No state is kept apart from the parent reference, so the members can
 * be called in any order.
 */
using System;
using System.Linq;
using System.Text;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX2
{
    /// <summary>
    /// Control Firmware interface for IXNEBEX2
    /// </summary>
    class IXNEBEX2Firmware : HardwareFirmware
    {
        IXNEBEX2Device parent;
        public IXNEBEX2Firmware(IXNEBEX2Device parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Get the build date time of the firmware
        /// </summary>
        public override DateTime BuildDateTime
        {
            get
            {
                try
                {
                    DateTime date;
                    DateTime time;

                    byte[] data = this.parent.usb.ControlIn(0xC0, 4, 0, 0, 8);

                    string s = System.Text.Encoding.ASCII.GetString(data);

                    date = DateTime.Parse(s);

                    byte[] data2 = this.parent.usb.ControlIn(0xC0, 4, 0, 1, 8);

                    string s2 = System.Text.Encoding.ASCII.GetString(data2);

                    time = DateTime.Parse(s2);

                    // The date part comes from the first string (index 0) and the clock part from
                    // the second (index 1). A transfer or parse failure in either step is rethrown
                    // below as one Exception, with the original as its inner exception.
                    return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
                }
                catch (Exception e)
                {
                    throw new Exception("The firmware revision could not be read from the IXNEBEX2", e);
                }
            }
        }
        public override byte[] Read(int address)
        {
            this.parent.usb.Timeout = (int)5000;
            // The address is cast to short, so only its low 16 bits reach the request. Each read
            // returns a block of 64 bytes.
            return this.parent.usb.ControlIn(0xC0, 0xF0, 0, (short)address, 64);
        }
        public override void Write(int address, byte[] data)
        {
            this.parent.usb.Timeout = (int)5000;
            this.parent.usb.ControlOut(0x40, 0xF0, 0, (short)address, data);
        }

        public void Reset()
        {
            // Sends 0x01 and then 0x00 with the same request, so the last value written is zero.
            this.parent.usb.ControlOut(0x40, 0xA0, -6656, 0, new byte[] { 0x01 });
            this.parent.usb.ControlOut(0x40, 0xA0, -6656, 0, new byte[] { 0x00 });
        }

        public override string SerialNumber
        {
            get
            {
                byte[] data = this.parent.usb.ControlIn(0xC0, 4, 0, 4, 64);

                // All 64 bytes are decoded as they are, with no trimming, so any padding bytes
                // stay in the returned string.
                return Encoding.ASCII.GetString(data); 
            }
        }
    }
}
