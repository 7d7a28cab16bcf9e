// Plain stand-in for CyUSB.USBDevice, CyUSB.CyUSBDevice and CyUSB.CyControlEndPoint (Cypress SuiteUSB .NET
// library). Devices come only from the driver, which is not reached here, so none is ever made; a control
// endpoint without a driver completes no transfer.
using System;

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
            return this.Fail(ref len);
        }

        public bool Read(ref byte[] buf, ref int len)
        {
            return this.Fail(ref len);
        }

        public bool Abort()
        {
            return false;
        }

        public bool Reset()
        {
            return false;
        }

        private bool Fail(ref int len)
        {
            len = 0;
            this.LastError = DeviceNotConnected;
            return false;
        }
    }
}
