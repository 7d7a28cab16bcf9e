/*
 * Reads firmware facts from the device with USB control requests and reads or writes firmware
 * memory in blocks, all through the parent device's usb object. BuildDateTime, SerialNumber and
 * Write hold the usb lock around their requests; Read takes no lock. A memory address is split
 * across wValue and wIndex, and the low byte of wIndex selects the operation: 0x01 to write, 0x02
 * to read and also to reset.
 */
using System;
using System.Text;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.USB;
using System.Threading;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
    class IXNEBEX3Firmware : HardwareFirmware
    {
        IXNEBEX3Device parent;

        public IXNEBEX3Firmware(IXNEBEX3Device parent)
        {
            this.parent = parent;
        }

        public override DateTime BuildDateTime
        {
            get
            {
                // locked is set only after Lock returns, so the finally block unlocks only when
                // the lock was taken.
                bool locked = false;
                try
                {
                    parent.usb.Lock();
                    locked = true;

                    //LOCATION 0 (high order address bytes): read *.BIN DATE word (e.g. Mmm dd yyyy)
                    DateTime dDate;
                    DateTime dTime;
                    // Request 4 with wIndex 0 returns 12 ASCII bytes of date text, and wIndex 1
                    // returns the time text.
                    byte[] data = parent.usb.ControlIn(0xC0, 4, 0x0000, 0x0000, 12);
                    string str = Encoding.ASCII.GetString(data);
                    dDate = DateTime.Parse(str, System.Globalization.CultureInfo.InvariantCulture);

                    //LOCATION 1 (low order address bytes): read *.BIN TIME word (e.g. hh:mm:ss)
                    byte[] data_time = parent.usb.ControlIn(0xC0, 4, 0x0000, 0x0001, 12);
                    string str2 = Encoding.ASCII.GetString(data_time);
                    dTime = DateTime.Parse(str2, System.Globalization.CultureInfo.InvariantCulture);

                    // Takes the year, month and day from the first string and the hour, minute and
                    // second from the second.
                    return new DateTime(dDate.Year, dDate.Month, dDate.Day, dTime.Hour, dTime.Minute, dTime.Second);
                }
                catch (Exception ex)
                {
                    // Any failure, including DateTime.Parse rejecting the text, becomes this
                    // exception with the cause as its inner exception.
                    throw new Exception("The firmware revision could not be read from the IXNEBEX3", ex);
                }
                finally
                {
                    if (locked)
                        parent.usb.Unlock();
                }
            }
        }

        public override byte[] Read(int address)
        {
            parent.usb.Timeout = 5000;
            // For example, address 0x12345 gives wValue 0x2345 and wIndex 0x0102, and 64 bytes are
            // requested.
            return parent.usb.ControlIn(0xC0, 0xF0, (ushort)address, (ushort)(((address >> 16) << 8) | 0x02), 64);
        }

        public override void Write(int address, byte[] data)
        {
            parent.usb.Timeout = 5000;

            parent.usb.Lock();
            try
            {
                // Only an address on a 64 KiB boundary, such as 0x20000, first sends its three
                // address bytes. Bit 0 of a one-byte status is then polled every 100 ms until it
                // clears.
                if (address % 0x10000 == 0)
                {
                    parent.usb.ControlOut(0x40, 0xF0, (ushort)0xBEEF, (ushort)0xABCD, new byte[] { (byte)(address >> 16), (byte)(address >> 8), (byte)(address) });
                    while ((parent.usb.ControlIn(0xC0, 0xF0, 0x0000, 0x0001, 1)[0] & 0x01) > 0)
                        Thread.Sleep(100);
                }
                // The data goes out on the bulk pipe, a request with zero value and index follows,
                // and the status bit is polled again before unlocking.
                parent.usb.ControlOut(0x40, 0xF0, (ushort)address, (ushort)(((address >> 16) << 8) | 0x01));

                parent.usb.Write(data);
                parent.usb.ControlOut(0x40, 0xF0, (ushort)0x0000, (ushort)0x0000);
                while ((parent.usb.ControlIn(0xC0, 0xF0, 0x0000, 0x0001, 1)[0] & 0x01) > 0)
                    Thread.Sleep(100);
            }
            finally
            {
                parent.usb.Unlock();
            }
        }

        public void Reset()
        {
            try
            {
                // Any exception from the request is discarded.
                parent.usb.ControlOut(0x40, 0xF0, (ushort)0x0000, (ushort)0x0002);
            }
            catch (Exception ex1)
            {
            }
        }

        public override string SerialNumber
        {
            get 
            {
                parent.usb.Lock();
                byte[] serialBytes;
                try
                {
                    // Request 6 with type 0x80 is the standard GET_DESCRIPTOR, and wValue 0x0303
                    // asks for string descriptor 3. Its first byte gives the total length, which
                    // the second read requests.
                    byte[] serialLength = parent.usb.ControlIn(0x80, 6, 0x0303, 0x0000, 2);
                    serialBytes = parent.usb.ControlIn(0x80, 6, 0x0303, 0x0000, serialLength[0]);
                }
                finally
                {
                    parent.usb.Unlock();
                }
                // The 2-byte descriptor header decodes as one UTF-16 char and is dropped, so a
                // 10-byte descriptor gives 4 characters.
                return System.Text.Encoding.Unicode.GetString(serialBytes).Substring(1);
            }
        }
    }
}
