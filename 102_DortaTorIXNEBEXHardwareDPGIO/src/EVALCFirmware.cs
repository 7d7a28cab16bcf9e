using System;
using System.Text;

using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.DPGIO
{
    /// <summary>
    /// Interface between GUI and the underlying hardware. Implements
    /// the firmware specific commands.
    /// </summary>
    internal class EVALCFirmware : HardwareFirmware
    {
        /// <summary>
        /// Owning device; its usb member carries every control transfer this class issues.
        /// </summary>
        private DPGIODevice parent;

        public EVALCFirmware(DPGIODevice parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Return the build date and time of the firmware.
        /// </summary>
        public override DateTime BuildDateTime
        {
            // Date and time come from two separate 8-byte ASCII reads that differ only in the
            // index value (0 for date, 1 for time). Only year, month and day of the first and
            // hour, minute and second of the second are combined.
            get
            {
                try
                {
                    DateTime date, time;
                    // Read Build date from the EVAL-C
                    byte[] buf = parent.usb.ControlIn(0xC0, 0x04, 0x0000, 0x0000, 8);
                    // Stored in the EVAL as an array of ASCII bytes, so convert them to a string
                    String strDate = Encoding.ASCII.GetString(buf);
                    // Convert the time string as a DateTime value
                    date = DateTime.Parse(strDate);

                    // Read Build time from the EVAL-C
                    buf = parent.usb.ControlIn(0xC0, 0x04, 0x0000, 0x0001, 8);
                    // Stored in the EVAL as an array of ASCII bytes, so convert them to a string
                    String strTime = Encoding.ASCII.GetString(buf);
                    // Convert the time string as a DateTime value
                    time = DateTime.Parse(strTime);

                    // Return the build time
                    return new DateTime(date.Year, date.Month, date.Day, time.Hour ,time.Minute, time.Second);
                }
                catch (Exception e)
                {
                    // Any transfer or parse failure is wrapped, so callers see one exception type
                    // with the cause kept as InnerException.
                    throw new Exception("The firmware revision could not be read from the EVALC", e);
                }
            }
        }

        /// <summary>
        /// Reads data.
        /// </summary>
        /// <param name="address">The address to read.</param>
        override public byte[] Read(int address)
        {
            // The timeout is set on the shared usb object before each transfer, so it also applies
            // to later transfers by other callers.
            parent.usb.Timeout = 5000;
            // The address is truncated to 16 bits for the index field; values above 32767 wrap to
            // negative shorts. Each read returns up to 64 bytes.
            return parent.usb.ControlIn(0xC0, 0xF0, 0x0000, (short)address, 64);
        }

        /// <summary>
        /// Writes data.
        /// </summary>
        /// <param name="address">The address to write</param>
        /// <param name="data">The value to write to the register.</param>
        override public void Write(int address, byte[] data)
        {
            parent.usb.Timeout = 5000;
            parent.usb.ControlOut(0x40, 0xF0, 0x0000, (short)address, data); 
        }

        /// <summary>
        /// Both writes go to value 0xE600: 1 first, then 0. The order matters, because the board is
        /// held in reset by the first write and released by the second.
        /// </summary>
        public void Reset()
        {
            // First request port to suspend itself
            parent.usb.ControlOut(0x40, 0xA0, unchecked((short)0xE600), 0x00, new byte[]{0x01});
            // Then request restart port to restart after a few seconds
            parent.usb.ControlOut(0x40, 0xA0, unchecked((short)0xE600), 0x00, new byte[]{0x00});
        }


        public override string SerialNumber
        {
            get
            {
                // The 64-byte buffer is decoded whole, so any unused trailing bytes remain in the
                // returned string.
                byte[] buf = parent.usb.ControlIn(0xC0, 0x04, 0x0000, 0x0004, 64);
                return Encoding.ASCII.GetString(buf);
            }
        }
    }
}
