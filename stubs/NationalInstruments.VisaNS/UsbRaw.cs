// Plain stand-in for NationalInstruments.VisaNS.UsbRaw (NI-VISA): a raw USB session. No device can
// be reached here, so opening a resource fails with VisaException (resource not found).
using System;

namespace NationalInstruments.VisaNS
{
    public class UsbRaw : IDisposable
    {
        /// <summary>
        /// Every construction throws in this stub, whatever the name, so no instance exists and
        /// none of the members below is reached; NI-VISA's UsbRaw opens a session when the resource
        /// exists.
        /// </summary>
        public UsbRaw(string resourceName)
        {
            throw new VisaException(VisaStatusCode.ErrorResourceNotFound,
                "The VISA resource '" + resourceName + "' was not found: no device is reachable.");
        }

        public int Timeout { get; set; }

        public short BulkInPipe { get; set; }

        public short BulkOutPipe { get; set; }

        public byte[] ControlIn(short requestType, short request, short value, short index, short length) => throw NotConnected();

        public void ControlOut(short requestType, short request, short value, short index) => throw NotConnected();

        public void ControlOut(short requestType, short request, short value, short index, byte[] data) => throw NotConnected();

        public void Write(byte[] buffer) => throw NotConnected();

        public IAsyncResult BeginWrite(byte[] buffer, int offset, int count) => throw NotConnected();

        public void EndWrite(IAsyncResult result) => throw NotConnected();

        public byte[] ReadByteArray() => throw NotConnected();

        public byte[] ReadByteArray(int count) => throw NotConnected();

        public void Dispose()
        {
        }

        private static VisaException NotConnected()
        {
            return new VisaException(VisaStatusCode.ErrorConnectionLost, "The USB session is not connected.");
        }
    }
}
