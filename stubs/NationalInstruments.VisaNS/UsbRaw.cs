// Plain stand-in for NationalInstruments.VisaNS.UsbRaw (NI-VISA): a raw USB session. No device can
// be reached here, so opening a resource fails with VisaException (resource not found), except the
// one unit that NIVISA_STANDIN_UNIT names (ResourceManager): its vendor requests (control transfers)
// answer with what was written under the same request, value and index; it has no bulk pipes.
using System;
using System.Collections.Generic;

namespace NationalInstruments.VisaNS
{
    public class UsbRaw : IDisposable
    {
        public UsbRaw(string resourceName)
            : this(resourceName, AccessModes.NoLock, 0, true)
        {
        }

        public UsbRaw(string resourceName, AccessModes accessMode, int openTimeout, bool useDefaultSettings)
        {
            if (resourceName != null && resourceName == ResourceManager.StandInUnit)
            {
                ResourceName = resourceName;
                return;
            }
            throw new VisaException(VisaStatusCode.ErrorResourceNotFound,
                "The VISA resource '" + resourceName + "' was not found: no device is reachable.");
        }

        public string ResourceName { get; private set; }

        public int Timeout { get; set; }

        public short BulkInPipe { get; set; }

        public short BulkOutPipe { get; set; }

        public byte[] ControlIn(short requestType, short request, short value, short index, short length)
        {
            byte[] written;
            byte[] data = new byte[length];
            lock (Requests)
                if (Requests.TryGetValue(Tuple.Create(request, value, index), out written))
                    Array.Copy(written, data, Math.Min(written.Length, data.Length));
            return data;
        }

        /// <summary>A request without data carries its value, which a read of the request and index gives back.</summary>
        public void ControlOut(short requestType, short request, short value, short index)
        {
            ControlOut(requestType, request, 0, index, BitConverter.GetBytes(value));
        }

        public void ControlOut(short requestType, short request, short value, short index, byte[] data)
        {
            if (ResourceName == null) throw NotConnected();
            lock (Requests)
                Requests[Tuple.Create(request, value, index)] = (byte[])data.Clone();
        }

        public void Write(byte[] buffer)
        {
            throw NotConnected();
        }

        public IAsyncResult BeginWrite(byte[] buffer, int offset, int count)
        {
            throw NotConnected();
        }

        public void EndWrite(IAsyncResult result)
        {
            throw NotConnected();
        }

        public byte[] ReadByteArray()
        {
            throw NotConnected();
        }

        public byte[] ReadByteArray(int count)
        {
            throw NotConnected();
        }

        public void Dispose()
        {
        }

        /// <summary>What the stand-in unit was sent, by request, value and index (shared by its sessions).</summary>
        private static readonly Dictionary<Tuple<short, short, short>, byte[]> Requests = new Dictionary<Tuple<short, short, short>, byte[]>();

        private static VisaException NotConnected()
        {
            return new VisaException(VisaStatusCode.ErrorConnectionLost, "The USB session is not connected.");
        }
    }

    public enum AccessModes
    {
        NoLock = 0,
    }
}
