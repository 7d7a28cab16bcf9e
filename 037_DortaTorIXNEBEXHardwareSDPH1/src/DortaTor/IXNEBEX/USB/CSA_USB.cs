/*
 * Wraps a native device library, reached through the sdpAPI alias, to find USB devices, run
 * control transfers on endpoint 0, run synchronous and queued bulk transfers, and send a command
 * protocol layered on bulk writes and reads. Nearly every operation locks the device by its path
 * to get a device number, makes one native call, then unlocks. Outgoing bytes are packed
 * little-endian into pinned uint arrays, and incoming control data is unpacked the same way. A
 * single static CleanUpHandler binds the native device-event callback and forwards events to every
 * instance, which raises its disconnect callback on Detach. BeginWrite keeps each queued buffer
 * pinned in pendingWrites until a wait completes it or EndWrite drains the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using sdpAPI = sdpApi1;

namespace DortaTor.IXNEBEX.USB
{
    public class CSA_USB : IDisposable
    {
        private static sdpAPI.DeviceEvent DeviceEventHandler;
        /// <summary>
        /// Called with this instance as sender and null event args when handleEvents sees a Detach
        /// event.
        /// </summary>
        private EventHandler disconnect_event;

        #region Static Methods
        /// <summary>
        /// Registers one interface GUID with the native library. Any exception from the call is
        /// replaced by an exception with a fixed message. A returned code other than Success is
        /// thrown with the error's name.
        /// </summary>
        public static void Init()
        {
            sdpAPI.SdpErr error;
            try
            {
                byte[] guid1 = new Guid("{7EE362C2-A453-4976-A14A-0C6A801AD21C}").ToByteArray();

                error = sdpAPI.CsaImports.AddDeviceGuid(guid1);
            }
            catch (Exception e)
            {
                throw new Exception("Could not AddDeviceGuid");
            }

            if (error != sdpAPI.SdpErr.Success)
            {
                throw new Exception("CsaErr: " + error);
            }
        }

        /// <summary>
        /// Asks the library for up to 255 device numbers. For each one it locks for up to 1000 ms,
        /// reads the blacklist flag and, if the device is not blacklisted, locks again to read its
        /// path. A DeviceNotFound result at either step skips that device quietly. Any other
        /// failure throws and ends the whole listing.
        /// </summary>
        public static string[] ListAllDevices()
        {
            sdpAPI.SdpErr error = sdpAPI.SdpErr.Success;

            // The array length is passed as the capacity, so no more than 255 numbers can come
            // back and numEnumerated stays within that bound.
            int[] devNum = new int[255];
            int numEnumerated;
            error = sdpAPI.CsaImports.ListAllDevices(devNum, devNum.Length, out numEnumerated);
            if (error != sdpAPI.SdpErr.Success)
            {
                throw new Exception("CsaErr: " + error.ToString());
            }

            //collect the paths of the devices that are not blacklisted
            List<string> DevPaths = new List<string>();
            for (int i = 0; i < numEnumerated; i++)
            {
                string strPath = "";

                error = sdpAPI.CsaImports.DevLock(devNum[i], 1000);
                if (error == sdpAPI.SdpErr.Success)
                {
                    // The flag comes back as a string in strPath and is parsed by
                    // Convert.ToBoolean, which accepts only "True" or "False" in any letter case
                    // and throws FormatException for anything else.
                    error = sdpAPI.CsaImports.GetDevInfo(devNum[i], sdpAPI.CsaDevInfo.IsBlacklisted, out strPath);
                    sdpAPI.CsaImports.DevUnlock(devNum[i]);
                }
                // A failed lock leaves error holding the lock's result, so a lock failure is
                // handled here exactly like a failed query.
                if (error != sdpAPI.SdpErr.DeviceNotFound)
                {
                    if (error != sdpAPI.SdpErr.Success)
                    {
                        throw new Exception("CsaErr: " + error.ToString());
                    }
                    if (!Convert.ToBoolean(strPath))
                    {
                        error = sdpAPI.CsaImports.DevLock(devNum[i], 1000);
                        if (error == sdpAPI.SdpErr.Success)
                        {
                            error = sdpAPI.CsaImports.GetDevInfo(devNum[i], sdpAPI.CsaDevInfo.DevicePath, out strPath);
                            sdpAPI.CsaImports.DevUnlock(devNum[i]);
                        }
                        if (error == sdpAPI.SdpErr.Success)
                        {
                            DevPaths.Add(strPath);
                        }
                        else if (error != sdpAPI.SdpErr.DeviceNotFound)
                        {
                            throw new Exception("CsaErr: " + error.ToString());
                        }
                    }
                }
            }
            return DevPaths.ToArray();
        }

        public static void CleanUp()
        {
        }

        /// <summary>
        /// Holds a lock on devPath while it reads a USB string descriptor in two steps through the
        /// static ControlIn, which takes and releases its own lock inside. The outer lock is
        /// released in finally even when a read throws.
        /// </summary>
        public static string GetSerialNumber(string devPath)
        {
            string serialNumber = "";
            int devNum;
            sdpAPI.SdpErr error;

            error = sdpAPI.CsaImports.DevLock(devPath, out devNum, 1000);
            if (error != sdpAPI.SdpErr.Success)
            {
                throw new Exception("CsaErr: " + error.ToString());
            }

            try
            {
                // bmRequestType 0x80 with bRequest 0x06 is a standard GET_DESCRIPTOR request, and
                // wValue 0x0303 asks for descriptor type 3 (string) at index 3. The first read
                // fetches only the 2-byte header, so descriptor[0] gives the full length. For
                // example, 0x1A means 26 bytes.
                byte[] descriptor = ControlIn(devPath, 0x80, 0x06, 0x0003 | (3 << 8), 0x0000, 2);
                descriptor = ControlIn(devPath, 0x80, 0x06, 0x0003 | (3 << 8), 0x0000, descriptor[0]);
                // The 2-byte header is decoded too and becomes one UTF-16 character, which
                // Substring(1) removes. A 26-byte descriptor gives 13 characters, and 12 remain.
                serialNumber = System.Text.Encoding.Unicode.GetString(descriptor);
                serialNumber = serialNumber.Substring(1);

                if (error != sdpAPI.SdpErr.Success)
                {
                    throw new Exception("CsaErr: " + error.ToString());
                }
            }
            finally
            {
                sdpAPI.CsaImports.DevUnlock(devNum);
            }

            return serialNumber;
        }

        /// <summary>
        /// Pins a 512-word (2048-byte) buffer so native code can write to it by address without the
        /// GC moving it. It then locks the path, runs the control transfer, and unlocks and unpins
        /// in finally before unpacking the received bytes.
        /// </summary>
        public static byte[] ControlIn(string devPath, short requestType, short request, ushort wValue, ushort wIndex, short length)
        {
            sdpAPI.SdpErr error;

            //open device for comm
            int devNum = -1;
            uint[] referenceArray = new uint[512]; //May need to set this bigger
            System.Runtime.InteropServices.GCHandle referencedData = new System.Runtime.InteropServices.GCHandle();
            int lengthTransfered = 0;
            referencedData = System.Runtime.InteropServices.GCHandle.Alloc(referenceArray, System.Runtime.InteropServices.GCHandleType.Pinned);

            try
            {
                error = sdpAPI.CsaImports.DevLock(devPath, out devNum, 1000);
                if (error != sdpAPI.SdpErr.Success)
                {
                    throw new Exception(error.ToString());
                }

                //write the command to EP0-OUT opcode
                error = sdpAPI.CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, referencedData.AddrOfPinnedObject(), length, out lengthTransfered);
                if (error != sdpAPI.SdpErr.Success)
                {
                    throw new Exception(error.ToString());
                }
            }
            finally
            {
                sdpAPI.CsaImports.DevUnlock(devNum);
                referencedData.Free();
            }

            // The result holds lengthTransfered bytes, which may be fewer than the length asked
            // for. Byte i comes from word i/4 at bit offset (i%4)*8, so a word 0x44332211 yields
            // 11, 22, 33, 44.
            byte[] returnArray = new byte[lengthTransfered];
            int arrayPos = 0;
            for (int i = 0; i < lengthTransfered; ++i)
            {
                returnArray[i] = (byte)((referenceArray[arrayPos] >> ((i % 4) * 8)) & 0xFF);
                if (i % 4 == 3)
                {
                    arrayPos++;
                }
            }

            return returnArray;
        }

        #endregion

        /// <summary>
        /// Created once, in the static field below. Its constructor registers the default GUID and
        /// binds the native event callback. Its finalizer unbinds the callback and calls the
        /// library's CleanUp. The bound delegate is kept in a field, so it stays reachable for as
        /// long as this handler lives.
        /// </summary>
        private class CleanUpHandler
        {
            /// <summary>
            /// A multicast delegate that each CSA_USB constructor adds to. handleEvents passes
            /// every native event on to all subscribers.
            /// </summary>
            public sdpAPI.DeviceEvent DeviceEventHandler;

            private sdpAPI.DeviceEvent deviceEventHandler;

            public CleanUpHandler()
            {
                deviceEventHandler = new sdpAPI.DeviceEvent(handleEvents);
                sdpAPI.CsaImports.AddDeviceGuid(sdpAPI.CsaImports.DEFAULTGUID);
                sdpAPI.CsaImports.BindDeviceEvent(deviceEventHandler);
            }

            /// <summary>
            /// The static field keeps the handler reachable, so this finalizer runs only once the
            /// handler has become unreachable.
            /// </summary>
            ~CleanUpHandler()
            {
                sdpAPI.CsaImports.BindDeviceEvent(null);
                sdpAPI.CsaImports.CleanUp();
            }

            private void handleEvents(int DevNum, sdpAPI.CsaDevEvt EventType)
            {
                // Until some instance has subscribed, incoming events are dropped.
                if (DeviceEventHandler != null)
                {
                    DeviceEventHandler(DevNum, EventType);
                }
            }
        }

        /// <summary>
        /// Shared by every instance. The handler is created by the static field initializer, not by
        /// Init.
        /// </summary>
        private static CleanUpHandler cleanUpHandler = new CleanUpHandler();

        /// <summary>
        /// Path used for every lock in the instance methods. timeout is the lock wait in
        /// milliseconds for most of them, and the endpoint numbers default to 1 until BulkOutPipe
        /// or BulkInPipe sets them.
        /// </summary>
        private string DevPath = "";
        private int timeout = 1000;
        private int bulk_out_endpoint = 1;
        private int bulk_in_endpoint = 1;
        // Buffers of queued writes, pinned until their transfer is done.
        private Queue<System.Runtime.InteropServices.GCHandle> pendingWrites = new Queue<System.Runtime.InteropServices.GCHandle>();

        /// <summary>
        /// Subscribes this instance to the shared handler. Because every subscriber gets every
        /// event, each instance hears about all devices, not only its own.
        /// </summary>
        public CSA_USB(string DevicePath, EventHandler DisconnectEvent)
        {
            DevPath = DevicePath; disconnect_event = DisconnectEvent;
            cleanUpHandler.DeviceEventHandler += new sdpAPI.DeviceEvent(handleEvents);
        }

        /// <summary>
        /// Acts only on Detach, and it does not compare DevNum with this instance's device. A
        /// detach of any device therefore raises disconnect_event on every instance.
        /// </summary>
        public void handleEvents(int DevNum, sdpAPI.CsaDevEvt EventType)
        {
            if (EventType == sdpAPI.CsaDevEvt.Detach)
            {
                if (disconnect_event != null)
                { disconnect_event(this, null); }
            }
            else
            {
            }
        }

        /// <summary>
        /// Passes null to the same binding call the shared handler used when it was created. The
        /// instance's subscription on the handler is left in place.
        /// </summary>
        public void Dispose()
        {
            sdpAPI.CsaImports.BindDeviceEvent(null);
        }

        #region Control Commands
        /// <summary>
        /// Same transfer and unpacking as the static ControlIn, but on DevPath. The lock wait is
        /// fixed at 1000 ms rather than the timeout field, and the catch rethrows the exception
        /// unchanged.
        /// </summary>
        public byte[] ControlIn(short requestType, short request, ushort wValue, ushort wIndex, short length)
        {
            sdpAPI.SdpErr error;

            //open device for comm
            int devNum = -1;
            uint[] referenceArray = new uint[512]; //May need to set this bigger
            System.Runtime.InteropServices.GCHandle referencedData = new System.Runtime.InteropServices.GCHandle();
            int lengthTransfered = 0;
            referencedData = System.Runtime.InteropServices.GCHandle.Alloc(referenceArray, System.Runtime.InteropServices.GCHandleType.Pinned);

            try
            {
                error = sdpAPI.CsaImports.DevLock(DevPath, out devNum, 1000);
                if (error != sdpAPI.SdpErr.Success)
                {
                    throw new Exception(error.ToString());
                }

                //write the command to EP0-OUT opcode
                error = sdpAPI.CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, referencedData.AddrOfPinnedObject(), length, out lengthTransfered);
                if (error != sdpAPI.SdpErr.Success)
                {
                    throw new Exception(error.ToString());
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                sdpAPI.CsaImports.DevUnlock(devNum);
                referencedData.Free();
            }

            byte[] returnArray = new byte[lengthTransfered];
            int arrayPos = 0;
            for (int i = 0; i < lengthTransfered; ++i)
            {
                returnArray[i] = (byte)((referenceArray[arrayPos] >> ((i % 4) * 8)) & 0xFF);
                if (i % 4 == 3)
                {
                    arrayPos++;
                }
            }

            return returnArray;
        }

        /// <summary>
        /// Any exception raised inside the try, including a failed lock or transfer, stops there,
        /// and the method returns normally.
        /// </summary>
        public void ControlOut(short requestType, short request, ushort wValue, ushort wIndex)
        {
            sdpAPI.SdpErr error;

            //open device for comm
            int devNum = -1;
            uint[] referenceArray = new uint[512]; //May need to set this bigger
            System.Runtime.InteropServices.GCHandle referencedData = new System.Runtime.InteropServices.GCHandle();
            int lengthTransfered = 0;
            referencedData = System.Runtime.InteropServices.GCHandle.Alloc(referenceArray, System.Runtime.InteropServices.GCHandleType.Pinned);

            try
            {
                error = sdpAPI.CsaImports.DevLock(DevPath, out devNum, timeout);
                if (error != sdpAPI.SdpErr.Success)
                {
                    throw new Exception(error.ToString());
                }

                //write the command to EP0-OUT opcode
                error = sdpAPI.CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, referencedData.AddrOfPinnedObject(), 0, out lengthTransfered);
                if (error != sdpAPI.SdpErr.Success)
                {
                    throw new Exception(error.ToString());
                }

            }
            catch (Exception e)
            {
                //do nothing
            }
            finally
            {
                sdpAPI.CsaImports.DevUnlock(devNum);
                referencedData.Free();
            }
        }

        /// <summary>
        /// Pins the caller's byte array itself, with no uint packing, and sends data.Length bytes.
        /// As with the other ControlOut, exceptions from the transfer do not reach the caller.
        /// </summary>
        public void ControlOut(short requestType, short request, ushort wValue, ushort wIndex, byte[] data)
        {
            sdpAPI.SdpErr error;

            //open device for comm
            int devNum = -1;
            System.Runtime.InteropServices.GCHandle referencedData = new System.Runtime.InteropServices.GCHandle();
            int lengthTransfered = 0;

            referencedData = System.Runtime.InteropServices.GCHandle.Alloc(data,
                System.Runtime.InteropServices.GCHandleType.Pinned);
            error = sdpAPI.CsaImports.DevLock(DevPath, out devNum, timeout);

            try
            {
                //write the command to EP0-OUT opcode
                error = sdpAPI.CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, referencedData.AddrOfPinnedObject(), data.Length, out lengthTransfered);
                if (error != sdpAPI.SdpErr.Success)
                {
                    throw new Exception(error.ToString());
                }
            }
            catch (Exception e)
            {
                //do nothing with this
            }
            finally
            {
                sdpAPI.CsaImports.DevUnlock(devNum);
                referencedData.Free();
            }
        }

        /// <summary>
        /// Locks, sets the native transfer timeout for both bulk endpoints, then unlocks. The
        /// endpoint numbers are read at the moment it runs, so set BulkOutPipe and BulkInPipe
        /// first. The timeout field is not changed, so lock waits keep using their old value.
        /// </summary>
        public int Timeout
        {
            set
            {
                int devNum;
                sdpAPI.SdpErr error = sdpAPI.CsaImports.DevLock(DevPath, out devNum, timeout);
                if (error != sdpAPI.SdpErr.Success)
                {
                    throw new Exception("CsaErr: " + error.ToString());
                }
                sdpAPI.CsaImports.SetXferTimeout(devNum, bulk_out_endpoint, value);
                sdpAPI.CsaImports.SetXferTimeout(devNum, bulk_in_endpoint, value);
                sdpAPI.CsaImports.DevUnlock(devNum);
            }
        }

        /// <summary>
        /// Read on each Write, BeginWrite and Timeout call. BeginWrite also copies it into the
        /// returned AsyncXferInfo for EndWrite.
        /// </summary>
        public int BulkOutPipe
        {
            set { bulk_out_endpoint = value; }
        }

        public int BulkInPipe
        {
            set { bulk_in_endpoint = value; }
        }

        /// <summary>
        /// Returns the number from the lock call after unlocking, so the caller gets the number
        /// without holding the lock.
        /// </summary>
        public int GetDevNum()
        {
            int devNum;
            sdpAPI.CsaImports.DevLock(DevPath, out devNum, timeout);
            sdpAPI.CsaImports.DevUnlock(devNum);
            return devNum;
        }
        /// <summary>
        /// Acts on the number it is given, not on this instance's DevPath.
        /// </summary>
        public void BlacklistDev(int devNum)
        {
            sdpAPI.CsaImports.BlackListDev(devNum, timeout);
        }
        /// <summary>
        /// Returns true only when a lock succeeds within timeout. Any other result, whatever its
        /// cause, gives false. A successful lock is released at once.
        /// </summary>
        public bool CheckConnection()
        {
            sdpAPI.SdpErr error;
            int devNum;

            error = sdpAPI.CsaImports.DevLock(DevPath, out devNum, timeout);//lock for other apps || 1000 millisecond timeout
            if (error != sdpAPI.SdpErr.Success)
            {
                return false;
            }
            sdpAPI.CsaImports.DevUnlock(devNum);
            return true;
        }

        #endregion

        #region Bulk/Endpoint Commands
        /// <summary>
        /// Packs the bytes into a zeroed uint array and pins it. It then locks, sends data.Length
        /// bytes with XferOut, unlocks and unpins. It throws on an error result or when fewer bytes
        /// were sent than given.
        /// </summary>
        public void Write(byte[] data)
        {
            sdpAPI.SdpErr error;

            System.Runtime.InteropServices.GCHandle handle = new System.Runtime.InteropServices.GCHandle();
            IntPtr inPointer;
            int devNum;
            int numsent = 0;

            // could be fewer bytes in data than 512+ so always resize
            uint[] referenceArray = new uint[Math.Max(128, (int)Math.Ceiling(data.Length / 4.0))];
            for (int i = 0; i < data.Length; i++)
                referenceArray[i / 4] |= ((uint)data[i]) << ((i % 4) * 8);

            handle = System.Runtime.InteropServices.GCHandle.Alloc(referenceArray, System.Runtime.InteropServices.GCHandleType.Pinned);
            inPointer = handle.AddrOfPinnedObject();
            error = sdpAPI.CsaImports.DevLock(DevPath, out devNum, timeout);
            error = sdpAPI.CsaImports.XferOut(devNum, bulk_out_endpoint, inPointer, data.Length, out numsent);
            sdpAPI.CsaImports.DevUnlock(devNum);
            handle.Free();
            if (error != sdpAPI.SdpErr.Success)
            {
                throw new Exception("Write error: " + error.ToString());
            }
            else if (numsent < data.Length)
            {
                throw new Exception("Only transferred " + numsent.ToString() + " out of " + data.Length.ToString() + " bytes");
            }
        }

        /// <summary>
        /// Takes no lock: the caller supplies devNum, for example from Lock. The call packs count
        /// bytes starting at offset and queues an out transfer. If the queue is full, it waits up
        /// to 1000 ms for one transfer, frees the oldest pinned buffer and tries once more. It
        /// returns the device and endpoint that EndWrite needs.
        /// </summary>
        public AsyncXferInfo BeginWrite(byte[] buffer, int offset, int count, int devNum)
        {
            sdpAPI.SdpErr error;

            System.Runtime.InteropServices.GCHandle handle = new System.Runtime.InteropServices.GCHandle();
            IntPtr inPointer;
            int numSent = 0;

            // could be fewer bytes in data than 512+ so always resize
            uint[] data = new uint[Math.Max(128, (int)Math.Ceiling(count / 4.0))];
            for (int i = 0; i < count; i++)
                data[i / 4] |= ((uint)buffer[i + offset]) << ((i % 4) * 8);

            handle = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                inPointer = handle.AddrOfPinnedObject();
                error = sdpAPI.CsaImports.StartXferOut(devNum, bulk_out_endpoint, inPointer, count);
                if (error == sdpAPI.SdpErr.XferQueueFull)
                {
                    error = sdpAPI.CsaImports.WaitXferOut(devNum, bulk_out_endpoint, 1000, out numSent);

                    if (error != sdpAPI.SdpErr.Success)
                        throw new Exception("StartXferOut Error with WaitXferOut: " + error.ToString() + " " + sdpAPI.CsaImports.GetErrorString(error));
                    // The oldest queued write is done, so its buffer is released.
                    if (pendingWrites.Count > 0)
                        pendingWrites.Dequeue().Free();

                    error = sdpAPI.CsaImports.StartXferOut(devNum, bulk_out_endpoint, inPointer, count);

                    // A queue that is still full on the retry is thrown as an error here.
                    // NoXferPending is accepted as a started transfer, as on the first attempt.
                    if (error != sdpAPI.SdpErr.Success && error != sdpAPI.SdpErr.NoXferPending)
                        throw new Exception("StartXferOut Error after WaitXferOut: " + error.ToString()  + " " + sdpAPI.CsaImports.GetErrorString(error));
                }
                else
                    if (error != sdpAPI.SdpErr.Success && error != sdpAPI.SdpErr.NoXferPending) //For whatever reason sometimes it returns NoXferPending. Timing?
                    throw new Exception("StartXferOut Error: " + error.ToString() + " " + sdpAPI.CsaImports.GetErrorString(error));
            }
            catch (Exception e)
            {
                // A failed start frees its own buffer here, so only buffers of transfers that were
                // queued ever reach pendingWrites.
                handle.Free();
                throw;
            }
            // The queued transfer reads from the buffer, so it stays pinned until it is done.
            pendingWrites.Enqueue(handle);
            //Even though the disposal is nondeterministic, it can help memory usage to call GC here with large transfers.
            data = null;
            // This forces a full collection on every BeginWrite. The buffer just queued stays
            // pinned and is not affected.
            System.GC.Collect();

            AsyncXferInfo info = new AsyncXferInfo();
            {
                info.devNum = devNum;
                info.endpoint = bulk_out_endpoint;
            }
            return info;
        }
        /// <summary>
        /// Expects the AsyncXferInfo returned by BeginWrite on this same instance, because the
        /// buffers it frees are held per instance. If a wait returns an error other than
        /// NoXferPending, the method throws before freeing, and the buffers stay queued and pinned.
        /// </summary>
        public void EndWrite(AsyncXferInfo devInfo)
        {
            sdpAPI.SdpErr error;

            int numSent = 0;

            // Each successful wait completes one queued transfer; the loop drains them until the
            // queue reports NoXferPending, which is the only result not treated as an error. The
            // buffers of the drained writes are then released.
            do
            {
                error = sdpAPI.CsaImports.WaitXferOut(devInfo.devNum, devInfo.endpoint, 1000, out numSent);
            } while (error == sdpAPI.SdpErr.Success);

            if (error != sdpAPI.SdpErr.NoXferPending)
                throw new Exception(error.ToString());
            while (pendingWrites.Count > 0)
                pendingWrites.Dequeue().Free();
        }

        /// <summary>
        /// Pins a byte array of count bytes and reads into it directly, with no uint unpacking. The
        /// array returned always has count bytes; any bytes past numread stay zero.
        /// </summary>
        public byte[] Read(uint count)
        {
            sdpAPI.SdpErr error;

            System.Runtime.InteropServices.GCHandle handle = new System.Runtime.InteropServices.GCHandle();
            IntPtr inPointer;
            int devNum;
            int numread = 0;
            byte[] data = new byte[count];

            handle = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
            inPointer = handle.AddrOfPinnedObject();
            sdpAPI.CsaImports.DevLock(DevPath, out devNum, timeout);
            error = sdpAPI.CsaImports.XferIn(devNum, bulk_in_endpoint, inPointer, (int)count, out numread);
            sdpAPI.CsaImports.DevUnlock(devNum);
            handle.Free();
            if (error != sdpAPI.SdpErr.Success)
            {
                throw new Exception("Read error: " + error.ToString());
            }
            return data;
        }

        #endregion

        #region SDP Commands
        /// <summary>
        /// Holds a lock on DevPath for the whole read. Each inner ControlIn takes and releases its
        /// own lock on the same path, and the outer lock is released in finally.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                string serialNumber = "";
                int devNum;
                sdpAPI.SdpErr error;

                error = sdpAPI.CsaImports.DevLock(DevPath, out devNum, timeout);
                if (error != sdpAPI.SdpErr.Success)
                {
                    throw new Exception("CsaErr: " + error.ToString());
                }

                try
                {
                    // Same two-step string descriptor read as GetSerialNumber, through this
                    // instance's path; a failed read throws from ControlIn.
                    byte[] descriptor = this.ControlIn(0x80, 0x06, 0x0003 | (3 << 8), 0x0000, 2);
                    descriptor = this.ControlIn(0x80, 0x06, 0x0003 | (3 << 8), 0x0000, descriptor[0]);
                    serialNumber = System.Text.Encoding.Unicode.GetString(descriptor);
                    serialNumber = serialNumber.Substring(1);

                    if (error != sdpAPI.SdpErr.Success)
                    {
                        throw new Exception("CsaErr: " + error.ToString());
                    }
                }
                finally
                {
                    sdpAPI.CsaImports.DevUnlock(devNum);
                }

                return serialNumber;
            }
        }
        public string DevicePath
        {
            get
            {
                return DevPath;
            }
        }
        /// <summary>
        /// Returns the device number from the lock call. The lock stays held until Unlock is
        /// called.
        /// </summary>
        public int Lock()
        {
            return Lock(1000);
        }
        /// <summary>
        /// The parameter hides the timeout field, so only this call uses the given wait.
        /// </summary>
        public int Lock(int timeout)
        {
            int devNum;
            sdpAPI.CsaImports.DevLock(DevPath, out devNum, timeout);
            return devNum;
        }
        /// <summary>
        /// SDPCommand calls Lock before its bulk exchange and this method after it.
        /// </summary>
        public void Unlock()
        {
            //Lock once and unlock twice.
            int devNum;
            sdpAPI.CsaImports.DevLock(DevPath, out devNum, timeout);
            sdpAPI.CsaImports.DevUnlock(devNum);
            sdpAPI.CsaImports.DevUnlock(devNum);
        }

        //Most likely this will not be used only here for completness.
        public byte[] SDPCommand(sdp_Command Command, uint DownByteCount, uint UpByteCount, bool ExpectResponse)
        {
            // Sends only the 16-byte header fields, with no parameters and no payload.
            return SDPCommand(Command,DownByteCount,UpByteCount,ExpectResponse,0,null,null);
        }
        public byte[] SDPCommand(sdp_Command Command, uint DownByteCount, uint UpByteCount, bool ExpectResponse, uint NumParam, uint[] ParamArray)
        {
            return SDPCommand(Command, DownByteCount, UpByteCount, ExpectResponse, NumParam, ParamArray,null);
        }
        /// <summary>
        /// Builds a 512-byte header of four little-endian uint32 fields at offsets 0, 4, 8 and 12,
        /// with parameters from offset 16 onward. It sends the header, then any payload, and reads
        /// a 512-byte reply if one is expected. The exchange sits between Lock and Unlock. It
        /// returns null when ExpectResponse is false.
        /// </summary>
        public byte[] SDPCommand(sdp_Command Command, uint DownByteCount, uint UpByteCount, bool ExpectResponse, uint NumParam, uint[] ParamArray, byte[] DownBytes)
        {
            byte[] myByteArray = new byte[512];
            uint commandCode;
            //Byte0-3: Command
            commandCode = (uint)Command;
            myByteArray[0] = (byte)((commandCode >> 0) & 0xFF);
            myByteArray[1] = (byte)((commandCode >> 8) & 0xFF);
            myByteArray[2] = (byte)((commandCode >> 16) & 0xFF);
            myByteArray[3] = (byte)((commandCode >> 24) & 0xFF);
            //Byte4-7: Command Down Byte Count
            myByteArray[4] = (byte)((DownByteCount >> 0) & 0xFF);
            myByteArray[5] = (byte)((DownByteCount >> 8) & 0xFF);
            myByteArray[6] = (byte)((DownByteCount >> 16) & 0xFF);
            myByteArray[7] = (byte)((DownByteCount >> 24) & 0xFF);
            //Byte8-11: Command Up Byte Count
            myByteArray[8] = (byte)((UpByteCount >> 0) & 0xFF);
            myByteArray[9] = (byte)((UpByteCount >> 8) & 0xFF);
            myByteArray[10] = (byte)((UpByteCount >> 16) & 0xFF);
            myByteArray[11] = (byte)((UpByteCount >> 24) & 0xFF);
            //Byte12-15: Num Command Parameters
            myByteArray[12] = (byte)((NumParam >> 0) & 0xFF);
            myByteArray[13] = (byte)((NumParam >> 8) & 0xFF);
            myByteArray[14] = (byte)((NumParam >> 16) & 0xFF);
            myByteArray[15] = (byte)((NumParam >> 24) & 0xFF);

            //Byte16-xxx: Command parameters (as many as declared in Byte12-15)
            int ArrayPos = 16;
            // With a null ParamArray, NumParam is still written to the header, but the parameter
            // bytes stay zero. Otherwise NumParam must not exceed ParamArray.Length. Also 16 + 4 ×
            // NumParam must not exceed 512, so at most 124 parameters fit. For example, 6
            // parameters fill bytes 16 to 39.
            if (ParamArray != null)
            {
                for (int i = 0; i < NumParam; i++)
                {
                    //Byte16+i*4-19+i*4: Command Parameter 
                    myByteArray[ArrayPos++] = (byte)((ParamArray[i] >> 0) & 0xFF);
                    myByteArray[ArrayPos++] = (byte)((ParamArray[i] >> 8) & 0xFF);
                    myByteArray[ArrayPos++] = (byte)((ParamArray[i] >> 16) & 0xFF);
                    myByteArray[ArrayPos++] = (byte)((ParamArray[i] >> 24) & 0xFF);
                }
            }
            Lock();
            Write(myByteArray);
            // A null DownBytes sends no payload, even when the header's DownByteCount is not zero.
            if ((DownBytes != null) && (DownByteCount > 0))
            {
                // For example, a DownByteCount of 10 sends one 512-byte packet with 10 data bytes
                // and 502 zero bytes. DownBytes must hold at least DownByteCount bytes.
                if (DownByteCount <= 512)
                {
                    myByteArray = new byte[512];
                    for (int i = 0; i < DownByteCount; i++)
                    {
                        //Byte0-xxx: DownByte Data - may be active for multiple 512 Byte packets BUT will only use the first packet to define the Up-Byte count.
                        myByteArray[i] = DownBytes[i];
                    }
                    Write(myByteArray);
                }
                else
                {
                    // Above 512, the whole DownBytes array is written by its own length, not by
                    // DownByteCount. For example, 1000 bytes are sent in one Write.
                    Write(DownBytes);
                }
            }
            byte[] ReturnBytes = null;
            if (ExpectResponse)
            {
                // The reply is always read as 512 bytes, whatever UpByteCount says.
                ReturnBytes = Read(512);
            }
            Unlock();
            return ReturnBytes;
        }
        #endregion

        #region High level SDP commands
        /// <summary>
        /// FMC_P1 is the only member and the only value SDP_I2C accepts.
        /// </summary>
        public enum eSDP_I2C_Connector : uint
        {
            FMC_P1 = 0,
        }

        public byte[] SDP_I2C(eSDP_I2C_Connector Connector, uint SlaveAddress, uint ReadCount)
        {
            return SDP_I2C(Connector, SlaveAddress, ReadCount, false, null);
        }
        public byte[] SDP_I2C(eSDP_I2C_Connector Connector, uint SlaveAddress, uint ReadCount, bool RepeatedStart)
        {
            return SDP_I2C(Connector, SlaveAddress, ReadCount, RepeatedStart, null);
        }
        /// <summary>
        /// Sends one I2C transfer command with six parameters. The fixed values at positions 0, 1,
        /// 3 and 4 go unchanged, the slave address goes at 2, and the repeated-start flag (1 or 0)
        /// goes at 5. The reply's first ReadCount bytes are data, and the byte at index ReadCount
        /// is a status code. ReadCount must therefore be below 512, or the status lookup throws
        /// IndexOutOfRangeException.
        /// </summary>
        public byte[] SDP_I2C(eSDP_I2C_Connector Connector, uint SlaveAddress, uint ReadCount, bool RepeatedStart, byte[] WriteData)
        {
            uint[] Params = new uint[6];
            if (Connector != eSDP_I2C_Connector.FMC_P1)
                throw new Exception("Only FMC_P1 is supported for I2C comms on the SDP-H1");
            Params[0] = 1;
            Params[1] = 0;
            Params[2] = SlaveAddress;
            Params[3] = 100;
            Params[4] = 50;
            Params[5] = (uint)(RepeatedStart ? 1 : 0);

            // A null WriteData becomes an empty array, so DownByteCount is 0 and only the header
            // is written.
            if (WriteData == null)
                WriteData = new byte[0];

            // The command code sent is 0xCA000301, and ExpectResponse is always true, so
            // ReturnArray holds 512 bytes.
            byte[] ReturnArray = SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_I2C_TRANSFER, (uint)WriteData.Length, ReadCount, true, (uint)Params.Length, Params, WriteData);

            //See what the return values are from the SDP s/w
            if (ReturnArray[ReadCount] == 1)
                return null;//No ACK from device at slave address
            else if (ReturnArray[ReadCount] == 2)
                return null;//I2C transfer error
            else
            {
                // Copies only the data bytes, leaving out the status byte at index ReadCount.
                byte[] FinalArray = new byte[ReadCount];
                for (int i = 0; i < FinalArray.Length; i++)
                {
                    FinalArray[i] = ReturnArray[i];
                }
                return FinalArray;
            }
        }
        /// <summary>
        /// Members without an explicit value count up from the previous one, so each group's
        /// commands follow its base. RALDAREN_SDP_CMD_I2C_TRANSFER is 0xCA000301 and
        /// RALDAREN_SDP_CMD_WRITE_OTP is 0xCB000006.
        /// </summary>
        public enum sdp_Command: uint
        {
            // GROUP_BASE commands

            RALDAREN_SDP_CMD_GROUP_BASE = 0xCA000000,
            /// <summary>
            /// The values count up from the base: FLASH_LED is 0xCA000001 and GO_NORMAL is
            /// 0xCA000009.
            /// </summary>
            RALDAREN_SDP_CMD_FLASH_LED,
            RALDAREN_SDP_CMD_GET_FW_VERSION,
            RALDAREN_SDP_CMD_SDRAM_PROGRAM_BOOT,
            RALDAREN_SDP_CMD_READ_ID_EEPROMS,
            RALDAREN_SDP_CMD_RESET_BOARD,
            RALDAREN_SDP_CMD_READ_MAC_ADDRESS,
            RALDAREN_SDP_CMD_STOP_STREAM,
            RALDAREN_SDP_CMD_GO_QUIET,
            RALDAREN_SDP_CMD_GO_NORMAL,

            // GROUP_I2C commands

            RALDAREN_SDP_CMD_GROUP_I2C = 0xCA000300,
            RALDAREN_SDP_CMD_I2C_TRANSFER,

            // GROUP_GPIO commands

            RALDAREN_SDP_CMD_GROUP_GPIO = 0xCA000500,
            /// <summary>
            /// GPIO_CONFIG_OUTPUT is 0xCA000501 and GPIO_DATA_READ is 0xCA000507.
            /// </summary>
            RALDAREN_SDP_CMD_GPIO_CONFIG_OUTPUT,
            RALDAREN_SDP_CMD_GPIO_CONFIG_INPUT,
            RALDAREN_SDP_CMD_GPIO_BIT_SET,
            RALDAREN_SDP_CMD_GPIO_BIT_CLEAR,
            RALDAREN_SDP_CMD_GPIO_BIT_TOGGLE,
            RALDAREN_SDP_CMD_GPIO_DATA_WRITE,
            RALDAREN_SDP_CMD_GPIO_DATA_READ,

            // GROUP_SPI commands

            RALDAREN_SDP_CMD_GROUP_SPI = 0xCA000200,
            /// <summary>
            /// The explicit value restarts the count, so SPI_EXTENDED_TRANSFER is 0xCA000211.
            /// </summary>
            RALDAREN_SDP_CMD_SPI_TRANSFER = 0xCA000210,
            RALDAREN_SDP_CMD_SPI_EXTENDED_TRANSFER,

            // GROUP_ASYNC_PAR commands

            RALDAREN_SDP_CMD_GROUP_ASYNC_PAR = 0xCA000700,
            /// <summary>
            /// ASYNC_PAR_WRITE is 0xCA000701 and ASYNC_PAR_READ_CNVT is 0xCA000704.
            /// </summary>
            RALDAREN_SDP_CMD_ASYNC_PAR_WRITE,
            RALDAREN_SDP_CMD_ASYNC_PAR_READ,
            RALDAREN_SDP_CMD_ASYNC_PAR_WRITE_CNVT,
            RALDAREN_SDP_CMD_ASYNC_PAR_READ_CNVT,

            // RESERVED_OPCODES

            RALDAREN_SDP_CMD_GROUP_RESERVED = 0xCB000000,
            /// <summary>
            /// PROGRAM_SDP_FLASH is 0xCB000003 and PROGRAM_OTP is 0xCB000005. READ_CHIP_ID,
            /// READ_BOARD_INFO and READ_PBS follow WRITE_OTP as 0xCB000007 to 0xCB000009.
            /// </summary>
            RALDAREN_SDP_CMD_PROGRAM_SDP_FLASH = RALDAREN_SDP_CMD_GROUP_RESERVED + 3,
            RALDAREN_SDP_CMD_PROGRAM_OTP = RALDAREN_SDP_CMD_GROUP_RESERVED + 5,
            RALDAREN_SDP_CMD_WRITE_OTP,
            RALDAREN_SDP_CMD_READ_CHIP_ID,
            RALDAREN_SDP_CMD_READ_BOARD_INFO,
            RALDAREN_SDP_CMD_READ_PBS,

            // USER_OPCODES

            RALDAREN_SDP_CMD_GROUP_USER = 0xF8000000,
            /// <summary>
            /// USER_GET_GUID is 0xF8000001, and the members run up to USER_EXAMPLE_DATA_DOWN_UP at
            /// 0xF8000006.
            /// </summary>
            RALDAREN_SDP_CMD_USER_GET_GUID,
            RALDAREN_SDP_CMD_USER_EXAMPLE_GET_USER_VERSION,
            RALDAREN_SDP_CMD_USER_LCD_TEST,
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_DOWN,
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_UP,
            RALDAREN_SDP_CMD_USER_EXAMPLE_DATA_DOWN_UP,
            /// <summary>
            /// The offset 21 is 0x15, so READ_CURRENTS is 0xF8000015, READ_VOLTAGES is 0xF8000016
            /// and COUNT_FAN_SPEED is 0xF8000017.
            /// </summary>
            RALDAREN_SDP_CMD_READ_CURRENTS = RALDAREN_SDP_CMD_GROUP_USER + 21,
            RALDAREN_SDP_CMD_READ_VOLTAGES,
            RALDAREN_SDP_CMD_COUNT_FAN_SPEED,
            /// <summary>
            /// The offset 32 is 0x20, which gives 0xF8000020.
            /// </summary>
            RALDAREN_SDP_CMD_USER_GET_HW_VERSION = RALDAREN_SDP_CMD_GROUP_USER + 32,

            // GROUP_FPGA commands

            RALDAREN_SDP_CMD_GROUP_FPGA = 0xCA000800,
            /// <summary>
            /// DOWNLOAD_FPGA_FILE is 0xCA000801, and the members run up to SET_FMC_VADJ at
            /// 0xCA000809.
            /// </summary>
            RALDAREN_SDP_CMD_DOWNLOAD_FPGA_FILE,
            RALDAREN_SDP_CMD_PROGRAM_FPGA,
            RALDAREN_SDP_CMD_RESET_FPGA,
            RALDAREN_SDP_CMD_ASYNC_FPGA_READ,
            RALDAREN_SDP_CMD_ASYNC_FPGA_WRITE,
            RALDAREN_SDP_CMD_FPGA_CONF_DONE_STATUS,
            RALDAREN_SDP_CMD_FPGA_LOADER_INTO_FLASH,
            RALDAREN_SDP_CMD_PROGRAM_FPGA_LOADER_FROM_FLASH,
            RALDAREN_SDP_CMD_SET_FMC_VADJ,
        }
        #endregion
    }
}
