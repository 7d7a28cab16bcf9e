// Plain stand-in for CyUSB.USBDevice, CyUSB.CyUSBDevice and CyUSB.CyControlEndPoint (Cypress SuiteUSB .NET
// library). The only device is the one that USBDeviceList's setting asks for. Its control endpoint answers the
// vendor requests 0xB2 to 0xBA of an SPI/I2C interface board: a write (0xB2) keeps its bytes per target, the
// SPI chip select or I2C slave address that Index and Value name; a write-read (0xB3) sends the command of the
// read that follows, which is not kept; a read (0xB4) answers from the target's last write, past as many bytes as
// a write-read just before it sent (zeros where nothing was written). The status polls (0xB5, 0xB6) say the transfer is done; reset,
// power, LED and reset-toggle (0xB7 to 0xBA) succeed. Any other request fails; the driver's own endpoint and
// device resets are not reached.
using System;
using System.Collections.Generic;

namespace CyUSB
{
    public abstract class USBDevice
    {
        internal USBDevice(string path, ushort vendorId, ushort productId)
        {
            this.Path = path;
            this.VendorID = vendorId;
            this.ProductID = productId;
        }

        public string Path { get; private set; }

        public ushort VendorID { get; private set; }

        public ushort ProductID { get; private set; }
    }

    public class CyUSBDevice : USBDevice
    {
        internal CyUSBDevice(string path, ushort vendorId, ushort productId)
            : base(path, vendorId, productId)
        {
            this.ControlEndPt = new CyControlEndPoint();
        }

        public CyControlEndPoint ControlEndPt { get; private set; }

        /// <summary>
        /// Resets the device through the driver; without one this fails.
        /// </summary>
        public bool Reset()
        {
            return false;
        }
    }

    public class CyControlEndPoint
    {
        /// <summary>Windows error ERROR_DEVICE_NOT_CONNECTED.</summary>
        private const uint DeviceNotConnected = 0x48F;

        /// <summary>The vendor requests of the interface board, and its status "transfer done".</summary>
        private const byte RequestWrite = 0xB2, RequestWriteRead = 0xB3, RequestRead = 0xB4, CheckWrite = 0xB5,
            CheckRead = 0xB6, RequestReset = 0xB7, RequestPower = 0xB8, RequestLed = 0xB9, RequestResetToggle = 0xBA;

        private const byte TransferDone = 1;

        /// <summary>The last write to each target (Index and Value), and where the next read starts in it.</summary>
        private readonly Dictionary<int, byte[]> written = new Dictionary<int, byte[]>();
        private int readFrom;

        internal CyControlEndPoint()
        {
        }

        public byte Target { get; set; }

        public byte ReqType { get; set; }

        public byte ReqCode { get; set; }

        public ushort Value { get; set; }

        public ushort Index { get; set; }

        public uint LastError { get; private set; }

        public bool Write(ref byte[] buf, ref int len)
        {
            switch (this.ReqCode)
            {
                case RequestWrite:
                    byte[] data = new byte[len];
                    Array.Copy(buf, data, len);
                    this.written[this.Addressed()] = data;
                    this.readFrom = 0;
                    return true;
                case RequestWriteRead:
                    this.readFrom = len;
                    return true;
                case RequestReset:
                case RequestPower:
                case RequestLed:
                case RequestResetToggle:
                    return true;
                default:
                    return this.Fail(ref len);
            }
        }

        public bool Read(ref byte[] buf, ref int len)
        {
            switch (this.ReqCode)
            {
                case RequestRead:
                    byte[] data;
                    Array.Clear(buf, 0, len);
                    if (this.written.TryGetValue(this.Addressed(), out data) && data.Length > this.readFrom)
                    {
                        Array.Copy(data, this.readFrom, buf, 0, Math.Min(len, data.Length - this.readFrom));
                    }

                    this.readFrom = 0;
                    return true;
                case CheckWrite:
                case CheckRead:
                    buf[0] = TransferDone;
                    return true;
                default:
                    return this.Fail(ref len);
            }
        }

        public bool Abort()
        {
            return false;
        }

        public bool Reset()
        {
            return false;
        }

        private int Addressed()
        {
            return (this.Index << 16) | this.Value;
        }

        private bool Fail(ref int len)
        {
            len = 0;
            this.LastError = DeviceNotConnected;
            return false;
        }
    }
}
