/*
 * Wraps the native CsaImports calls for one USB device, addressed by its device path. The static
 * constructor builds one CleanUpHandler, which binds a single native event callback and fans
 * events out to every instance that subscribed through its constructor. Most transfer methods lock
 * the device by path, make one native call and then unlock. BeginWrite and EndWrite instead use a
 * device number that the caller already holds. Bytes cross to native code in pinned uint arrays,
 * packed four to a word with the lowest byte first, and queued writes stay pinned in pendingWrites
 * until EndWrite.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using sdpApi1;

namespace DortaTor.IXNEBEX.USB
{
    public class CSA_USB : IDisposable
    {
        private static DeviceEvent DeviceEventHandler;
        private EventHandler disconnect_event;
        private string DevPath = "";

        /// <summary>
        /// Lock wait used by ControlOut, Timeout, Write, Read and SerialNumber. Setting the Timeout
        /// property does not change it.
        /// </summary>
        private int timeout = 1000;
        /// <summary>
        /// One endpoint serves Timeout, Write, Read and BeginWrite alike. BulkOutPipe changes it.
        /// </summary>
        private int bulk_endpoint = 0x1;
        // Buffers of queued writes, pinned until their transfer is done.
        private Queue<GCHandle> pendingWrites = new Queue<GCHandle>();


        private class CleanUpHandler
        {
            public DeviceEvent DeviceEventHandler = null;
            /// <summary>
            /// Keeps the delegate given to BindDeviceEvent reachable for as long as the native side
            /// can call it.
            /// </summary>
            private DeviceEvent deviceEventHandler = null;

            public CleanUpHandler()
            {
                deviceEventHandler = new DeviceEvent(handleEvents);
                // Runs once, on first use of CSA_USB. Init registers a second GUID.
                CsaImports.AddDeviceGuid(CsaImports.DEFAULTGUID);
                CsaImports.BindDeviceEvent(deviceEventHandler);
            }

            ~CleanUpHandler()
            {
                // Runs when the handler object is finalized: the callback is unbound before the
                // native clean-up.
                CsaImports.BindDeviceEvent(null);
                CsaImports.CleanUp();
            }

            private void handleEvents(int DevNum, CsaDevEvt EventType)
            {
                // Every native event, for any device number, reaches all subscribed instances.
                if (DeviceEventHandler != null)
                    DeviceEventHandler(DevNum, EventType);
            }
        }

        private static CleanUpHandler cleanUpHandler;

        static CSA_USB()
        {
            cleanUpHandler = new CleanUpHandler();
        }

        public static void Init()
        {
            SdpErr csaErr;
            try
            {

                byte[] customGuidBytes = new Guid("6c81cdd1-836e-46de-899e-73f92bf3a751").ToByteArray();
                csaErr = CsaImports.AddDeviceGuid(customGuidBytes);
            }
            catch (Exception ex)
            {
                // Any exception from the native call is replaced by this message, and the cause is
                // not kept.
                throw new Exception("Could not AddDeviceGuid");
            }

            if (csaErr != SdpErr.Success)
            {
                throw new Exception("CsaErr: " + csaErr.ToString());
            }
        }
        public static string[] ListAllDevices()
        {
            SdpErr csaErr = SdpErr.Success;
            // The native side fills at most 255 device numbers and reports in numDevs how many it
            // found.
            int[] devList = new int[255];
            int numDevs = 0;

            csaErr = CsaImports.ListAllDevices(devList, devList.Length, out numDevs);
            if (csaErr != SdpErr.Success)
            {
                throw new Exception("CsaErr: " + csaErr.ToString());
            }
            List<string> TrimmedDevList = new List<string>();
            for (int i = 0; i < numDevs; i++)
            {

                string IsBlackListed = "";
                // The device is queried and unlocked only when the lock was taken; a failed lock
                // is checked like a failed query.
                csaErr = CsaImports.DevLock(devList[i], 1000);               
                if (csaErr == SdpErr.Success)
                {
                    csaErr = CsaImports.GetDevInfo(devList[i], CsaDevInfo.IsBlacklisted, out IsBlackListed);
                    CsaImports.DevUnlock(devList[i]);
                }

                // A device that is gone by the time of the query is skipped. Any other error,
                // including a failed lock, stops the whole listing.
                if (csaErr == SdpErr.DeviceNotFound)
                {
                    continue;
                }
                else if (csaErr != SdpErr.Success)
                {
                    throw new Exception("CsaErr: " + csaErr.ToString());
                }

                    // Convert.ToBoolean accepts only "True" or "False", ignoring case and
                    // surrounding spaces, and throws FormatException on any other text.
                    if (Convert.ToBoolean(IsBlackListed) == false)
                    {
                        csaErr = CsaImports.DevLock(devList[i], 1000);
                        if (csaErr == SdpErr.Success)
                        {
                            // The same variable now receives the device path. If this lock or
                            // query fails, the device is left out without an error.
                            csaErr = CsaImports.GetDevInfo(devList[i], CsaDevInfo.DevicePath, out IsBlackListed);
                            CsaImports.DevUnlock(devList[i]);
                        }

                        if (csaErr == SdpErr.Success)
                        {
                            TrimmedDevList.Add(IsBlackListed);
                        }
                    }

            }
            // Holds the paths of devices not reported as blacklisted, in native listing order.
            return TrimmedDevList.ToArray();
        }

        public static void CleanUp()
        {
        }


        public static string GetSerialNumber(string devPath)
        {
            string msDeviceSerNum;
            int devNum;

            // This lock is held while the ControlIn calls below take and release their own lock on
            // the same path.
            SdpErr csaErr = CsaImports.DevLock(devPath, out devNum, 1000);
            if (csaErr != SdpErr.Success)
            {
                throw new Exception("CsaErr: " + csaErr.ToString());
            }

            try
            {
                byte[] serialLength = ControlIn(devPath, 0x80, 6, 0x0303, 0x0000, 2);
                // Requests as many bytes as the first header byte gives.
                byte[] serialBytes = ControlIn(devPath, 0x80, 6, 0x0303, 0x0000, serialLength[0]);
                msDeviceSerNum = System.Text.Encoding.Unicode.GetString(serialBytes).Substring(1);
                if (csaErr != SdpErr.Success)
                {
                    throw new Exception("CsaErr: " + csaErr.ToString());
                }
            }
            finally
            {
                CsaImports.DevUnlock(devNum);
            }
            return msDeviceSerNum;
        }

        public static byte[] ControlIn(string devPath, short requestType, short request, ushort wValue, ushort wIndex, short length)
        {
            SdpErr csaErr;
            int devNum = -1;
            // 512 words, or 2048 bytes, receive the data stage.
            uint[] data = new uint[512];
            int bytesXfered = 0;

            GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                csaErr = CsaImports.DevLock(devPath, out devNum, 1000);
                if (csaErr != SdpErr.Success)
                {
                    throw new Exception(csaErr.ToString());
                }

                csaErr = CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, pinnedData.AddrOfPinnedObject(), length, out bytesXfered);
                if (csaErr != SdpErr.Success)
                {
                    throw new Exception(csaErr.ToString());
                }
            }
            finally
            {
                // Unlocking and unpinning happen on every path, so the buffer is freed before any
                // exception leaves.
                CsaImports.DevUnlock(devNum);
                pinnedData.Free();
            }

            byte[] returned_data = new byte[bytesXfered];


            // Bytes are taken lowest first from each word, and j advances after every fourth byte:
            // the word 0x44332211 yields 0x11, 0x22, 0x33, 0x44. Only bytesXfered bytes are
            // returned, which can be fewer than length.
            for (int i = 0, j = 0; i < bytesXfered; i++)
            {
                returned_data[i] = (byte)((data[j] >> (i % 4) * 8) & 0xFF);
                if ((i % 4) == 3)
                {
                    j++;
                }
            }
            return returned_data;
        }
        /// <summary>
        /// Subscribes this instance to device events. Until Dispose removes the subscription, the
        /// instance stays referenced by the static handler.
        /// </summary>
        public CSA_USB(string DevicePath, EventHandler DisconnectEvent)
        {
            DevPath = DevicePath;
            // DisconnectEvent may be null, and handleEvents then does nothing.
            disconnect_event = DisconnectEvent;
            cleanUpHandler.DeviceEventHandler += new DeviceEvent(this.handleEvents);

        }

        public void handleEvents(int DevNum, CsaDevEvt EventType)
        {
            // DevNum is not compared with this instance's device, so any detach raises this
            // instance's handler, with this as sender and null event arguments.
            if (EventType == CsaDevEvt.Detach)
            {
                if (disconnect_event != null)
                {
                    disconnect_event(this, null);
                };
            }
            else
            {
            }
        }

        /// <summary>
        /// Removes this instance's subscription to device events. The native callback stays bound.
        /// </summary>
        public void Dispose()
        {
            // A new delegate over the same instance and method compares equal to the one added in
            // the constructor, so that one is removed.
            cleanUpHandler.DeviceEventHandler -= new DeviceEvent(this.handleEvents);
        }

        /// <summary>
        /// Any lock or transfer failure throws, after the device is unlocked and the buffer freed.
        /// </summary>
        public byte[] ControlIn(short requestType, short request, ushort wValue, ushort wIndex, short length)
        {
            SdpErr csaErr;
            int devNum = -1;
            uint[] data = new uint[512];
            int bytesXfered = 0;

            GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                // The lock wait here is a fixed 1000 ms, whereas both ControlOut overloads use the
                // timeout field.
                csaErr = CsaImports.DevLock(DevPath, out devNum, 1000);
                if (csaErr != SdpErr.Success)
                {
                    throw new Exception(csaErr.ToString());
                }

                csaErr = CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, pinnedData.AddrOfPinnedObject(), length, out bytesXfered);
                if (csaErr != SdpErr.Success)
                {
                    throw new Exception(csaErr.ToString());
                }

              }
            catch (Exception ex1)
            {
                throw;
            }
            finally
            {
                CsaImports.DevUnlock(devNum);
                pinnedData.Free();
            }

            byte[] returned_data = new byte[bytesXfered];


            for (int i = 0, j = 0; i < bytesXfered; i++)
            {
                returned_data[i] = (byte)((data[j] >> (i % 4) * 8) & 0xFF);
                if ((i % 4) == 3)
                {
                    j++;
                }
            }
            return returned_data;
        }

        /// <summary>
        /// Sends a control request with no data stage. Errors throw.
        /// </summary>
        public void ControlOut(short requestType, short request, ushort wValue, ushort wIndex)
        {
            SdpErr csaErr;
            int devNum = -1;
            uint[] data = new uint[512];
            int bytesXfered = 0;

            GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);

            try
            {
                csaErr = CsaImports.DevLock(DevPath, out devNum, timeout);
                if (csaErr != SdpErr.Success)
                {
                    throw new Exception(csaErr.ToString());
                }
                // numBytes is 0, so nothing is read from or written to the pinned buffer here.
                csaErr = CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, pinnedData.AddrOfPinnedObject(), 0, out bytesXfered);
               if (csaErr != SdpErr.Success)
                {
                    throw new Exception(csaErr.ToString());
                }

            }
             catch (Exception ex1)
            {
                throw;
            }
            finally
            {
                CsaImports.DevUnlock(devNum);
                pinnedData.Free();
            }
        }
        /// <summary>
        /// Sends data in the control data stage. The lock result is checked before the
        /// transfer.
        /// </summary>
        public void ControlOut(short requestType, short request, ushort wValue, ushort wIndex, byte[] data)
        {
            SdpErr csaErr;
            int devNum = -1;
            // The caller's array is pinned and sent as it is, with no word packing, and its length
            // sets the size of the data stage.
            GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
            int bytesXfered = 0;
            csaErr = CsaImports.DevLock(DevPath, out devNum, timeout);

            try
            {
                if (csaErr != SdpErr.Success)
                {
                    throw new Exception(csaErr.ToString());
                }
                csaErr = CsaImports.ControlTransfer(devNum, (byte)requestType, (byte)request, wValue, wIndex, pinnedData.AddrOfPinnedObject(), data.Length, out bytesXfered);
                if (csaErr != SdpErr.Success)
                {
                    throw new Exception(csaErr.ToString());
                }
            }
            catch (Exception ex1)
            {
                throw;
            }

            finally
            {
                CsaImports.DevUnlock(devNum);
                pinnedData.Free();
            }
        }

        public int Timeout
        {
            set
            {
                int devNum;
                SdpErr csaErr = CsaImports.DevLock(DevPath, out devNum, timeout);
                if (csaErr != SdpErr.Success)
                {
                    throw new Exception("CsaErr: " + csaErr.ToString());
                }
                // Only the current bulk_endpoint gets this value. An endpoint chosen later through
                // BulkOutPipe keeps its own setting.
                CsaImports.SetXferTimeout(devNum, bulk_endpoint, value);
                CsaImports.DevUnlock(devNum);
            }
        }

        public int BulkOutPipe
        {
            set
            {
                // Only stores the number, and it takes effect on the next transfer or Timeout set.
                // Read uses it too.
                bulk_endpoint = value;
            }
        }


        public void Write(byte[] data)
        {

            SdpErr csaErr;
            GCHandle pinnedData = new GCHandle();
            IntPtr address;
            int lockNum;
            int xfered = 0;

            // At least 128 words, or 512 bytes. For 5 bytes Ceiling(1.25) is 2, so 128 words are
            // used and byte 4 lands in bits 0 to 7 of words[1]. For 1000 bytes the buffer is 250
            // words.
            uint[] words = new uint[Math.Max(128, (int)Math.Ceiling((double)data.Length / 4.0))];
            for (int i = 0; i < data.Length; i++)
            {
                // The OR works because a new array starts with every word zero.
                words[i / 4] |= (uint)data[i] << (8 * (i % 4));
            }

            pinnedData = GCHandle.Alloc(words, GCHandleType.Pinned);
            address = pinnedData.AddrOfPinnedObject();
            CsaImports.DevLock(DevPath, out lockNum, timeout);
            // Only data.Length bytes are sent, never the padding.
            csaErr = CsaImports.XferOut(lockNum, bulk_endpoint, address, data.Length, out xfered);
            CsaImports.DevUnlock(lockNum);
            pinnedData.Free();
            // Errors are checked after unlocking and unpinning, so both happen even when this
            // throws.
            if (csaErr != SdpErr.Success)
            {
                throw new Exception("Write error: " + csaErr.ToString());
            }
            if (xfered != data.Length)
            {
                throw new Exception("Only transferred " + xfered.ToString() + " out of " + data.Length.ToString() + " bytes");
            }

        }

        /// <summary>
        /// Blocking bulk read of points bytes. Like Write, it unlocks after the transfer.
        /// </summary>
        public byte[] Read(int points)
        {
            SdpErr csaErr;
            GCHandle pinnedData = new GCHandle();
            IntPtr address;
            int lockNum;
            int xfered = 0;

            // Same 128-word minimum as Write, sized from the number of bytes asked for.
            uint[] words = new uint[Math.Max(128, (int)Math.Ceiling((double)points / 4.0))];

            pinnedData = GCHandle.Alloc(words, GCHandleType.Pinned);
            address = pinnedData.AddrOfPinnedObject();
            CsaImports.DevLock(DevPath, out lockNum, timeout);
            csaErr = CsaImports.XferIn(lockNum, bulk_endpoint, address, points, out xfered);
            CsaImports.DevUnlock(lockNum);
            pinnedData.Free();
            byte[] returned_data = new byte[xfered];
            if (csaErr != SdpErr.Success)
            {
                throw new Exception("Write error: " + csaErr.ToString());
            }
            // A short read throws, and the bytes that did arrive are dropped.
            if (xfered != points)
            {
                throw new Exception("Read: Only transferred " + xfered.ToString() + " out of " + points.ToString() + " bytes");
            }

            for (int i = 0; i < returned_data.Length; i++)
            {
                // Reverses Write's packing: word 0x44332211 gives bytes 0x11, 0x22, 0x33, 0x44.
                returned_data[i] = (byte)((words[i / 4] >> (8 * (i % 4))) & 0xFF);
            }
            return returned_data;
        }

        /// <summary>
        /// Carries only an endpoint number in AsyncState. Every other IAsyncResult member throws
        /// NotSupportedException.
        /// </summary>
        public class USBAsyncResult : IAsyncResult
        {

            public struct USBstate
            {
                public int Endpoint;
            }

            USBstate internal_state = new USBstate();
            public USBAsyncResult(int endpoint)
            {
                internal_state.Endpoint = endpoint;
            }

            public object AsyncState
            {
                get
                {
                    // Returns a boxed copy, so changes made to it do not reach internal_state.
                    return internal_state;
                }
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
                get
                {
                    throw new NotSupportedException();
                }
            }

            public bool IsCompleted
            {
                get
                {
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Queues a bulk write on a device number the caller has already locked. If the queue is
        /// full, it waits once for up to 1000 ms and retries once. The buffer stays pinned until
        /// EndWrite.
        /// </summary>
        public AsyncXferInfo BeginWrite(byte[] buffer, int offset, int count, int devNum)
        {
            SdpErr csaErr;
            GCHandle pinnedData = new GCHandle();
            IntPtr address;
 
            int xfered = 0;

            uint[] words = new uint[Math.Max(128, (int)Math.Ceiling((double)count / 4.0))];
            for (int i = 0; i < count; i++)
            {
                // Packs buffer[offset] through buffer[offset + count - 1], lowest byte first as in
                // Write.
                words[i / 4] |= (uint)buffer[i + offset] << (8 * (i % 4));
            }

            pinnedData = GCHandle.Alloc(words, GCHandleType.Pinned);
            try
            {   
               address = pinnedData.AddrOfPinnedObject();
               csaErr = CsaImports.StartXferOut(devNum, bulk_endpoint, address, count);
                // When the queue is full, WaitXferOut gives the oldest write up to 1000 ms to
                // finish. The start is then retried once, and a second failure throws.
                if (csaErr == SdpErr.XferQueueFull)
                {
                    csaErr = CsaImports.WaitXferOut(devNum, bulk_endpoint, 1000, out xfered);
                    if (csaErr != SdpErr.Success)
                    {
                        throw new Exception("StartXferOut Error with WaitXferOut: " + csaErr.ToString() + " " + CsaImports.GetErrorString(csaErr));
                    }
                    // The oldest queued write is done, so its buffer is released.
                    if (pendingWrites.Count > 0)
                    {
                        pendingWrites.Dequeue().Free();
                    }
                    csaErr = CsaImports.StartXferOut(devNum, bulk_endpoint, address, count);
                    switch (csaErr)
                    {
                        case SdpErr.Success:
                        // NoXferPending is accepted as success here, as it is in EndWrite.
                        case SdpErr.NoXferPending:
                            break;
                        default:
                            throw new Exception("StartXferOut Error after WaitXferOut: " + csaErr.ToString() + " " + CsaImports.GetErrorString(csaErr));
                    }

                }
                else
                {
                    switch (csaErr)
                    {
                        case SdpErr.Success:
                        case SdpErr.NoXferPending:
                            break;
                        default:
                            throw new Exception("StartXferOut Error: " + csaErr.ToString() + " " + CsaImports.GetErrorString(csaErr));
                    }
                }
            }
            catch(Exception ex)
            {
                // Freed here because a failed start never enters pendingWrites.
                pinnedData.Free();
                throw;
            }
            // The queued transfer reads from the buffer, so it stays pinned until it is done.
            pendingWrites.Enqueue(pinnedData);
            words = null;
            System.GC.Collect();
            // The endpoint is captured now, so EndWrite waits on this endpoint even if BulkOutPipe
            // changes afterwards.
            AsyncXferInfo xferInfo = new AsyncXferInfo() { devNum = devNum, endpoint = bulk_endpoint  };
           
            return xferInfo;
        }



        /// <summary>
        /// Drains every queued write on the endpoint, waiting up to 1000 ms per step. It returns
        /// when the native layer reports NoXferPending, releasing the buffers of the writes, and
        /// throws on any other error.
        /// </summary>
        public void EndWrite(AsyncXferInfo devInfo)
        {
            SdpErr csaErr;
            int xfered = 0;

            while (true)
            {
                // Each Success means one queued write finished. The loop ends at the first
                // NoXferPending.
                csaErr = CsaImports.WaitXferOut(devInfo.devNum, devInfo.endpoint, 1000, out xfered);
                switch (csaErr) 
                {
                    case SdpErr.Success:
                    case SdpErr.NoXferPending:
                        break;
                    default:
                        throw new Exception(csaErr.ToString());
                }
                if (csaErr == SdpErr.NoXferPending)
                {
                    break;
                }
            }
            // pendingWrites belongs to the instance, not to an endpoint, so every buffer still
            // pinned is freed here. If a wait throws, the buffers stay queued.
            while (pendingWrites.Count > 0)
            {
                pendingWrites.Dequeue().Free();
            }
            return;
        }
 

        public string SerialNumber
        {
            get
            {
                string msDeviceSerNum;
                int devNum;

                // Same descriptor read as GetSerialNumber, but the lock wait comes from the
                // timeout field.
                SdpErr csaErr = CsaImports.DevLock(DevPath, out devNum, timeout);
                if (csaErr != SdpErr.Success)
                {
                    throw new Exception("CsaErr: " + csaErr.ToString());
                }

                try
                {
                    byte[] serialLength = ControlIn(0x80, 6, 0x0303, 0x0000, 2);
                    byte[] serialBytes = ControlIn(0x80, 6, 0x0303, 0x0000, serialLength[0]);
                    msDeviceSerNum = System.Text.Encoding.Unicode.GetString(serialBytes).Substring(1);
                    if (csaErr != SdpErr.Success)
                    {
                        throw new Exception("CsaErr: " + csaErr.ToString());
                    }
                }
                finally
                {
                    CsaImports.DevUnlock(devNum);
                }
                return msDeviceSerNum;
            }
        }

        public string DevicePath
        {
            get { return DevPath; }
        }

        public int Lock()
        {
            // 1000 ms, the same as the initial value of the timeout field.
            return Lock(1000);
        }

        public int Lock(int timeout)
        {
            int devNum;
            // Returns the device number that DevLock reports for the path.
            CsaImports.DevLock(DevPath, out devNum, timeout);
            return devNum;
        }

        public void Unlock()
        {
            int devNum;
            // Gets the device number by locking the path once more, then calls DevUnlock on it
            // twice: once for this lookup lock and once for the lock taken by Lock.
            CsaImports.DevLock(DevPath, out devNum, timeout);
            CsaImports.DevUnlock(devNum);
            CsaImports.DevUnlock(devNum);
        }
    }
}
