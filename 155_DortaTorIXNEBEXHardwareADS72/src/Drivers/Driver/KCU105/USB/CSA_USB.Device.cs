/*
 * Wraps one USB device, named by its path, for control, bulk and queued bulk-out transfers through
 * the CsaImports native layer. Most methods lock the device by path with DevLock to get a device
 * number, run one transfer on a pinned buffer, and unlock in a finally block. Bulk writes pack
 * bytes little-endian into uint arrays of at least 128 words, and control reads unpack them the
 * same way. BeginWrite and EndWrite share the pendingWrites queue, where each started transfer
 * keeps its buffer pinned until a wait shows it is done. A static CleanUpHandler, built once for
 * the type, binds the native device-event callback and forwards events to the handleEvents of the
 * first instance constructed.
 */
using System;
using System.Text;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105.USB.sdpApi1;
using System.Runtime.InteropServices;
using System.Threading;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.KCU105.USB
{
    public partial class CSA_USB : IDisposable 
    {
        private string DevPath = "";
        /// <summary>
        /// Wait limit passed to this instance's DevLock calls. The Timeout setter sends its value
        /// to the endpoints and leaves this field at 1000.
        /// </summary>
        private int timeout = 1000;

        /// <summary>
        /// CSR commands and DDR data each use one endpoint number for both directions, 0x01 and
        /// 0x02. BulkOutPipe and BulkInPipe can replace the CSR pair.
        /// </summary>
        private int csr_out_endpoint = 0x01;
        private int csr_in_endpoint = 0x01;
        private int ddr_out_endpoint = 0x02;
        private int ddr_in_endpoint = 0x02;

        /// <summary>
        /// Buffers of queued writes, pinned until their transfer is done.
        /// </summary>
        private System.Collections.Generic.Queue<GCHandle> pendingWrites = new System.Collections.Generic.Queue<GCHandle>();

        public CSA_USB(string DevicePath, EventHandler DisconnectEvent)
        {
            DevPath = DevicePath;
            disconnect_event = DisconnectEvent;

            // Only the first instance attaches its handleEvents, because later instances find the
            // shared forwarder field already set.
            if(cleanUpHandler.DeviceEventHandler == null)
                cleanUpHandler.DeviceEventHandler += new DeviceEvent(handleEvents);
        }

        public void handleEvents(int DevNum, CsaDevEvt EventType)
        {
            if (EventType == CsaDevEvt.Detach)
                return;
        }

        public void Dispose()
        {
            // Binds a null device-event callback in place of the one CleanUpHandler's constructor
            // set up.
            CsaImports.BindDeviceEvent(null);
        }

        /// <summary>
        /// Runs a device-to-host control transfer of up to length bytes into a 2048-byte pinned
        /// uint buffer. It returns exactly the bytes transferred.
        /// </summary>
        public byte[] ControlIn(Int16 requestType, Int16 request, UInt16 wValue, UInt16 wIndex, Int16 length)
        {
            byte[] outBytes;
            int dev = -1;
            uint[] outData = new uint[512];
            GCHandle outDataHandle = new GCHandle();
            int transferred = 0;


            outDataHandle = GCHandle.Alloc(outData, GCHandleType.Pinned);
            try
            {
                SdpErr res = CsaImports.DevLock(DevPath, out dev, timeout);
                if (res != SdpErr.Success)
                    throw (new Exception(res.ToString()));

                res = CsaImports.ControlTransfer(dev, (byte)requestType, (byte)request, wValue, wIndex, outDataHandle.AddrOfPinnedObject(), length, out transferred);

                if (res != SdpErr.Success)
                    throw (new Exception(res.ToString()));
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                CsaImports.DevUnlock(dev);
                outDataHandle.Free();


            }
            // Unpacks little-endian: byte i comes from word i/4 shifted right by (i%4)*8. With
            // transferred 6, bytes 0 to 3 come from word 0, and bytes 4 and 5 come from the low
            // two bytes of word 1.
            outBytes = new byte[transferred];
            int j = 0;
            for (int i = 0; i < transferred; i++)
            {
                outBytes[i] = (byte)(outData[j] >> i % 4 * 8 & 0xFF);
                if (i % 4 == 3)
                {
                    j++;
                }
            }
            return outBytes;
        }

        /// <summary>
        /// Sends a control request with no data stage. Length 0 is passed, so the pinned buffer
        /// only supplies a valid address.
        /// </summary>
        public void ControlOut(Int16 requestType, Int16 request, UInt16 wValue, UInt16 wIndex)
        {
            int dev = -1;
            uint[] outData = new uint[512];
            GCHandle outDataHandle = new GCHandle();
            int transferred = 0;


            outDataHandle = GCHandle.Alloc(outData, GCHandleType.Pinned);
            try
            {
                SdpErr res = CsaImports.DevLock(DevPath, out dev, timeout);
                if (res != SdpErr.Success)
                    throw (new Exception(res.ToString()));

                res = CsaImports.ControlTransfer(dev, (byte)requestType, (byte)request, wValue, wIndex, outDataHandle.AddrOfPinnedObject(), 0, out transferred);

                if (res != SdpErr.Success)
                    throw (new Exception(res.ToString()));
            }
            catch (Exception)
            {
            }
            finally
            {
                CsaImports.DevUnlock(dev);
                outDataHandle.Free();


            }
        }

        /// <summary>
        /// Sends data as the control data stage straight from the caller's array, pinned for the
        /// call. The device is locked before the try, so the finally unlock covers the transfer.
        /// </summary>
        public void ControlOut(Int16 requestType, Int16 request, UInt16 wValue, UInt16 wIndex, byte[] data)
        {
            int dev = -1;

            GCHandle outDataHandle = new GCHandle();
            int transferred = 0;

            outDataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
            SdpErr res = CsaImports.DevLock(DevPath, out dev, timeout);
            try
            {

                res = CsaImports.ControlTransfer(dev, (byte)requestType, (byte)request, wValue, wIndex, outDataHandle.AddrOfPinnedObject(), data.Length, out transferred);

                if (res != SdpErr.Success)
                    throw (new Exception(res.ToString()));
            }
            catch (Exception)
            {
            }
            finally
            {
                CsaImports.DevUnlock(dev);
                outDataHandle.Free();


            }
        }

        /// <summary>
        /// Applies one transfer timeout to all four endpoints under a single lock. The timeout
        /// field used for DevLock waits is not changed.
        /// </summary>
        public int Timeout
        {
            set
            {
                int dev;
                SdpErr res = CsaImports.DevLock(DevPath, out dev, timeout);
                if (res != SdpErr.Success)
                    throw (new Exception("CsaErr: " + res.ToString()));
                res = CsaImports.SetXferTimeout(dev, csr_out_endpoint, value);
                res = CsaImports.SetXferTimeout(dev, csr_in_endpoint, value);
                res = CsaImports.SetXferTimeout(dev, ddr_out_endpoint, value);
                res = CsaImports.SetXferTimeout(dev, ddr_in_endpoint, value);
                CsaImports.DevUnlock(dev);
            }
        }

        /// <summary>
        /// Changes the CSR out endpoint used by FX3CsrCommand's writes, by BeginWrite and by the
        /// Timeout setter.
        /// </summary>
        public int BulkOutPipe
        {
            set
            {
                csr_out_endpoint = value;
            }
        }

        public int BulkInPipe
        {
            set
            {
                csr_in_endpoint = value;
            }
        }

        /// <summary>
        /// Writes data to endpoint endpt as one synchronous bulk transfer. It throws when the
        /// native call fails or reports fewer bytes than data holds.
        /// </summary>
        public void Write(byte[] data, int endpt)
        {
            GCHandle dataHandle = new GCHandle();
            SdpErr res = SdpErr.Success;
            IntPtr buffIO;
            int dev = 0;
            int transferred = 0;

            try
            {

                // At least 128 words, so short writes go out as 512 zero-padded bytes. For
                // example, 10 bytes become 128 words and 512 bytes sent, while 601 bytes become
                // 151 words and 604 bytes sent.
                uint[] dataLong = new uint[Math.Max(128, (int)Math.Ceiling((double)data.Length / 4))];

                for (int i = 0; i < data.Length; i++)
                {
                    // Byte i lands in word i/4 at bit 8*(i%4), so bytes 01, 02, 03, 04 pack into
                    // word 0x04030201.
                    dataLong[i / 4] |= (uint)(data[i] << 8 * (i % 4));
                }

                dataHandle = GCHandle.Alloc(dataLong, GCHandleType.Pinned);
                buffIO = dataHandle.AddrOfPinnedObject();
                CsaImports.DevLock(DevPath, out dev, timeout);
                res = CsaImports.XferOut(dev, endpt, buffIO, dataLong.Length * 4, out transferred);
                if (res != SdpErr.Success)
                {
                    throw new Exception("Write error: " + res.ToString());
                }
                // The padded length is sent, but only a shortfall against the caller's data length
                // counts as failure.
                if (transferred < data.Length)
                {
                    throw (new Exception("Only transferred " + transferred.ToString() + " out of " + data.Length.ToString() + " bytes"));
                }

            }
            catch
            {
                throw;
            }
            finally
            {
                CsaImports.DevUnlock(dev);
                dataHandle.Free();
            }
        }



        /// <summary>
        /// Starts a queued bulk-out transfer on the CSR out endpoint for count bytes of buffer
        /// starting at offset. It uses the caller's device number instead of locking DevPath; Lock
        /// returns such a number. The returned info is what EndWrite waits on.
        /// </summary>
        public AsyncXferInfo BeginWrite(byte[] buffer, int offset, int count, int devNum)
        {
            SdpErr res;

            GCHandle dataHandle = new GCHandle();
            IntPtr pDataBufOut;
            int transferred = 0;

            // Uses the same packing as Write, but StartXferOut is given count bytes, not the
            // padded word length.
            uint[] buf = new uint[Math.Max(128, (int)Math.Ceiling((double)count / 4))];
            for (int i = 0; i < count; i++)
            {
                buf[i / 4] |= (uint)(buffer[i + offset] << 8 * (i % 4));
            }
            dataHandle = GCHandle.Alloc(buf, GCHandleType.Pinned);

            try
            {

                pDataBufOut = dataHandle.AddrOfPinnedObject();

                res = CsaImports.StartXferOut(devNum, csr_out_endpoint, pDataBufOut, count);

                // When the native queue is full, waits up to 1000 for one transfer to finish,
                // frees the oldest pinned buffer, then retries the start once.
                if (res == SdpErr.XferQueueFull)
                {
                    res = CsaImports.WaitXferOut(devNum, csr_out_endpoint, 1000, out transferred);

                    if (res != SdpErr.Success)
                    {
                        throw (new Exception("StartXferOut Error with WaitXferOut: " + res.ToString() + " " + CsaImports.GetErrorString(res)));
                    }

                    // The oldest queued write is done, so its buffer is released.
                    if (pendingWrites.Count > 0)
                    {
                        pendingWrites.Dequeue().Free();
                    }

                    res = CsaImports.StartXferOut(devNum, csr_out_endpoint, pDataBufOut, count);

                    // NoXferPending counts as success here, as it does for the first start.
                    if ((res != SdpErr.Success) && (res != SdpErr.NoXferPending))
                    {
                        throw (new Exception("StartXferOut Error after WaitXferOut: " + res.ToString() + " " + CsaImports.GetErrorString(res)));
                    }
                }
                else if ((res != SdpErr.Success) && (res != SdpErr.NoXferPending))
                {
                    throw (new Exception("StartXferOut Error: " + res.ToString() + " " + CsaImports.GetErrorString(res)));
                }
            }
            catch (Exception)
            {
                // The transfer never started, so its buffer is unpinned before rethrowing and is
                // not queued.
                dataHandle.Free();
                throw;
            }

            // The queued transfer reads from the buffer, so it stays pinned until it is done.
            pendingWrites.Enqueue(dataHandle);

            buf = null;
            GC.Collect();

            AsyncXferInfo devInfo = new AsyncXferInfo();
            devInfo.devNum = devNum;
            devInfo.endpoint = csr_out_endpoint;

            return devInfo;
        }

        /// <summary>
        /// Waits on the queue until no transfer is pending, so every write started with BeginWrite
        /// has completed before this returns, and releases their buffers.
        /// </summary>
        public void EndWrite(AsyncXferInfo devInfo)
        {
            int count = 0;
            SdpErr res;
            // Each wait lasts up to 1000. Success means one transfer finished and the loop waits
            // again, NoXferPending ends the loop, and any other result throws with the buffers
            // still queued.
            do
            {
                res = CsaImports.WaitXferOut(devInfo.devNum, devInfo.endpoint, 1000, out count);

                if ((res != SdpErr.Success) && (res != SdpErr.NoXferPending))
                {
                    throw (new Exception(res.ToString()));
                }

            } while (res != SdpErr.NoXferPending);

            while (pendingWrites.Count > 0)
            {
                pendingWrites.Dequeue().Free();
            }
        }

        /// <summary>
        /// Reads up to count bytes from endpoint endpt into a fresh array. The whole array is
        /// returned, so bytes past the transferred count stay zero.
        /// </summary>
        public byte[] Read(uint count, int endpt)
        {
            GCHandle dataHandle = new GCHandle();
            SdpErr res;
            byte[] dataBytes = new byte[count];
            IntPtr buffIO;
            int dev = 0;
            int transferred = 0;
            try
            {
                dataHandle = GCHandle.Alloc(dataBytes, GCHandleType.Pinned);
                buffIO = dataHandle.AddrOfPinnedObject();
                CsaImports.DevLock(DevPath, out dev, timeout);
                res = CsaImports.XferIn(dev, endpt, buffIO, (int)count, out transferred);
                if (res != SdpErr.Success)
                {
                    throw new Exception("Read error: " + res.ToString());
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                CsaImports.DevUnlock(dev);
                dataHandle.Free();
            }
            return dataBytes;
        }


        /// <summary>
        /// Reads USB string descriptor 3 with standard GET_DESCRIPTOR requests: request type 0x80,
        /// request 6, wValue 0x0303.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                string t;
                int dev;
                SdpErr res = CsaImports.DevLock(DevPath, out dev, timeout);
                if (res != SdpErr.Success)
                    throw (new Exception("CsaErr: " + res.ToString()));

                try
                {
                    // The first read of 2 bytes gets the descriptor length in byte 0, and the
                    // second read fetches that many bytes.
                    byte[] strDesc = ControlIn(0x80, 6, (UInt16)(0x0300 | 3), 0, 2);
                    strDesc = ControlIn(0x80, 6, (UInt16)(0x0300 | 3), 0, strDesc[0]);

                    // Decoding as UTF-16 turns the length and type bytes into one leading
                    // character, which Substring(1) drops. A 10-byte descriptor gives four
                    // characters.
                    t = System.Text.Encoding.Unicode.GetString(strDesc).Substring(1);
                    if (res != SdpErr.Success)
                        throw (new Exception("CsaErr: " + res.ToString()));
                }
                finally
                {
                    CsaImports.DevUnlock(dev);
                }

                return t;
            }
        }

        public string DevicePath
        {
            get
            {
                return DevPath;
            }
        }

        public int Lock()
        {
            return Lock(1000);
        }

        /// <summary>
        /// Returns the device number DevLock gives for DevPath after waiting up to timeout. The
        /// lock status itself is not returned.
        /// </summary>
        public int Lock(int timeout)
        {
            int dev;
            CsaImports.DevLock(DevPath, out dev, timeout);
            return dev;
        }

        public void Unlock()
        {
            int dev;
            CsaImports.DevLock(DevPath, out dev, timeout);
            CsaImports.DevUnlock(dev);
            CsaImports.DevUnlock(dev);
        }

        #region RALDAREN FX3 commands
        /// <summary>
        /// Request codes sent as the first byte of a CSR command frame. GROUP_BASE and CSR_WRITE
        /// share the value 0x90.
        /// </summary>
        public enum fx3_Command : byte
        {
            RALDAREN_FX3_CMD_RESET = 0x8F,       // Reset
            RALDAREN_FX3_CMD_GROUP_BASE = 0x90,       // Base group request id
            RALDAREN_FX3_CMD_CSR_WRITE = 0x90,       // Csr write request code
            RALDAREN_FX3_CMD_CSR_READ = 0x91,       // Csr read request code
            RALDAREN_FX3_CMD_MEMORY_READ = 0x93,       // Memory read/write requests
            RALDAREN_FX3_CMD_READ_DATA_COUNT = 0x94,       // ADC data count read request
            RALDAREN_FX3_CMD_SET_DATA_COUNT = 0x95,       // ADC data count set request
        }

        /// <summary>
        /// Builds a 512-byte frame with Command in byte 0 and DownBytes from byte 1, then writes it
        /// to the CSR out endpoint. It reads UpByteCount bytes back only when ExpectResponse is
        /// set, and otherwise returns null. DownBytes longer than 511 bytes throws
        /// IndexOutOfRangeException.
        /// </summary>
        public byte[] FX3CsrCommand(fx3_Command Command, UInt32 UpByteCount, bool ExpectResponse, byte[] DownBytes)
        {
            byte[] inBytes = new byte[512];
            byte[] outBytes = null;
            inBytes[0] = (byte)Command;
            for (int i = 0; i < DownBytes.Length; i++)
                inBytes[i + 1] = DownBytes[i];
            try
            {
                Write(inBytes, csr_out_endpoint);
                if (ExpectResponse)
                {
                    outBytes = Read(UpByteCount, csr_in_endpoint);
                }
            }
            catch
            {
                throw;
            }

            return outBytes;
        }

        /// <summary>
        /// Writes DownBytes to the DDR out endpoint, padded to at least 512 bytes the same way
        /// Write pads.
        /// </summary>
        public void FX3DdrWrite(byte[] DownBytes)
        {

            Lock();
            Write(DownBytes, ddr_out_endpoint);
            Unlock();
        }

        public byte[] FX3DdrRead(UInt32 UpByteCount)
        {

            byte[] buffer = new byte[UpByteCount];
            buffer = Read(UpByteCount, ddr_in_endpoint);
            Unlock();
            return buffer;
        }
        #endregion

        /// <summary>
        /// The native layer reports the bulk endpoint size as a string, which is converted to an
        /// int. The device is unlocked before the result is checked.
        /// </summary>
        public int GetEndpointSize()
        {
            int dev;
            SdpErr res = CsaImports.DevLock(DevPath, out dev, timeout);
            string endpointSize;
            res = CsaImports.GetDevInfo(dev, CsaDevInfo.BulkEndpointSize, out endpointSize);
            CsaImports.DevUnlock(dev);
            if (res != SdpErr.Success)
                throw (new Exception("GetDevInfo: " + res.ToString()));
            return Convert.ToInt32(endpointSize);
        }
    }

    #region Event Handle

    public partial class CSA_USB : IDisposable
    {
        /// <summary>
        /// Carries only the endpoint. AsyncState returns a boxed copy of the struct, and the other
        /// IAsyncResult members throw NotSupportedException.
        /// </summary>
        public class USBAsyncResult: IAsyncResult
        {
            public struct USBstate
            {
                public int Endpoint;
            }

            USBstate internal_state = new USBstate();

            public USBAsyncResult(int endpoint) { internal_state.Endpoint = endpoint; }

            public object AsyncState
            {
                get { return internal_state; }
            }

            public System.Threading.WaitHandle AsyncWaitHandle
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            public bool CompletedSynchronously
            {
                get { throw new NotSupportedException(); }
            }

            public bool IsCompleted
            {
                get { throw new NotSupportedException(); }
            }
        }

        static DeviceEvent DeviceEventHandler = null;
        EventHandler disconnect_event = null;

        /// <summary>
        /// Binds one native device-event callback for the type and forwards each event to whatever
        /// delegate its public DeviceEventHandler field holds.
        /// </summary>
        class CleanUpHandler
        {
            public DeviceEvent DeviceEventHandler = null;
            /// <summary>
            /// Kept in a field so the delegate passed to native code stays reachable while this
            /// handler object lives.
            /// </summary>
            DeviceEvent deviceEventHandler;

            public CleanUpHandler()
            {
                deviceEventHandler = new DeviceEvent(handleEvents);
                CsaImports.AddDeviceGuid(CsaImports.DEFAULTGUID);
                CsaImports.BindDeviceEvent(deviceEventHandler);
            }

            /// <summary>
            /// On finalization, unbinds the callback and releases the native layer with CleanUp.
            /// </summary>
            ~CleanUpHandler()
            {
                CsaImports.BindDeviceEvent(null);
                CsaImports.CleanUp();

            }

            void handleEvents(int DevNum, CsaDevEvt EventType)
            {
                if (DeviceEventHandler != null)
                    DeviceEventHandler(DevNum, EventType);
            }
        }

        /// <summary>
        /// Static initializer, run once before the type is first used. Constructing it registers
        /// DEFAULTGUID and binds the callback.
        /// </summary>
        static CleanUpHandler cleanUpHandler = new CleanUpHandler();
    }
    #endregion
}
