/*
 * Drives a USB interface board through its control endpoint with vendor-specific requests,
 * covering board power, an LED, resets, and SPI and I2C transfers of up to 4096 bytes. Every
 * operation programs the same shared endpoint's target, request type, request code, Value and
 * Index, then issues a write or a read. After each data transfer, the code polls a check-write or
 * check-read request until the board reports success, and throws a TimeoutException if it never
 * does. The device counts as connected only if the constructor could take a control endpoint from
 * it.
 */
using CyUSB;
using System;
using System.Threading;
using DortaTor.Csa.Hardware.UsbiSupport.Enumerations;
using System.IO;

namespace DortaTor.Csa.Hardware.UsbiSupport
{
    /// <summary>
    /// User Board Interface
    /// </summary>
    internal sealed class ADIUSBi : IADIUSBi
    {
        #region Implementation
        /// <summary>
        /// The device passed to the constructor. It may be null, in which case no endpoint is taken
        /// and every operation reports not connected.
        /// </summary>
        private CyUSB.CyUSBDevice _dauDevice = null;
        /// <summary>
        /// Shared by every request. Each method overwrites Target, ReqType, ReqCode, Value and
        /// Index before transferring, so no setting from an earlier call carries over.
        /// </summary>
        private CyControlEndPoint controlEndPt = null;

        /// <summary>
        /// Vendor request codes placed in ReqCode. The two check codes fetch the one-byte status
        /// used by the wait loops, and CMD_WRITE_READ is also reused for I2C writes that ask for a
        /// restart.
        /// </summary>
        private readonly byte CMD_WRITE = 0xB2;
        private readonly byte CMD_WRITE_READ = 0xB3;
        private readonly byte CMD_READ = 0xB4;
        private readonly byte CMD_CHECK_WRITE = 0xB5;
        private readonly byte CMD_CHECK_READ = 0xB6;
        private readonly byte CMD_RESET = 0XB7;
        private readonly byte CMD_POWERBOARD = 0XB8;
        private readonly byte CMD_LED = 0XB9;
        private readonly byte CMD_RESET_TOGGLE = 0XBA;

        public ADIUSBi(CyUSBDevice device)
        {
            this._dauDevice = device;
            if (this._dauDevice != null)
            {
                controlEndPt = _dauDevice.ControlEndPt;
            }
        }

        public CyUSBDevice Handle { get { return this._dauDevice; } }

        public bool IsDeviceConnected { get { return (controlEndPt != null); } }

        /// <summary>
        /// Upper bound checked against write buffer lengths and read lengths before any request is
        /// issued. Larger transfers must be split by the caller.
        /// </summary>
        public int MaxTransferBytes { get { return 4096; } }

        /// <summary>
        /// Returns false rather than throwing when disconnected. It aborts and then resets the
        /// control endpoint, next asks the CyUSB device object to reset itself, and returns that
        /// call's result.
        /// </summary>
        public bool Reset()
        {
            if (!this.IsDeviceConnected)
            {
                return false;
            }

            this.controlEndPt.Abort();
            this.controlEndPt.Reset();

            return this._dauDevice.Reset();
        }

        /// <summary>
        /// Unlike Reset, this sends the board's own vendor reset request with an empty data stage.
        /// Like Reset, it returns false when disconnected instead of throwing.
        /// </summary>
        public bool ResetDevice()
        {
            if (!this.IsDeviceConnected)
            {
                return false;
            }
            controlEndPt.Target = CyConst.TGT_DEVICE;
            controlEndPt.ReqType = CyConst.REQ_VENDOR;
            controlEndPt.ReqCode = this.CMD_RESET;
            controlEndPt.Value = 0;
            controlEndPt.Index = 0;

            int bytes = 0;
            byte[] buffer = new byte[0];

            return controlEndPt.Write(ref buffer, ref bytes);
        }

        /// <summary>
        /// Carries the flag in Value as 1 or 0 with no data bytes. Like ResetDevice, it returns
        /// false rather than throwing when disconnected.
        /// </summary>
        public bool ResetDeviceToggle(bool bEnabled)
        {
            if (!this.IsDeviceConnected)
            {
                return false;
            }
            controlEndPt.Target = CyConst.TGT_DEVICE;
            controlEndPt.ReqType = CyConst.REQ_VENDOR;
            controlEndPt.ReqCode = this.CMD_RESET_TOGGLE;
            controlEndPt.Value = (ushort)(bEnabled ? 1 : 0);
            controlEndPt.Index = 0;

            int bytes = 0;
            byte[] buffer = new byte[0];

            return controlEndPt.Write(ref buffer, ref bytes);
        }

        /// <summary>
        /// Throws when disconnected, unlike the reset methods. The on/off flag travels in Value as
        /// 1 or 0.
        /// </summary>
        public bool PowerBoard(bool bEnablePower)
        {
            if (!this.IsDeviceConnected)
            {
                throw new InvalidOperationException("Device is not connected");
            }
            controlEndPt.Target = CyConst.TGT_DEVICE;
            controlEndPt.ReqType = CyConst.REQ_VENDOR;
            controlEndPt.ReqCode = this.CMD_POWERBOARD;
            controlEndPt.Value = (ushort)(bEnablePower ? 1 : 0);
            controlEndPt.Index = 0;

            int bytes = 0;
            byte[] buffer = new byte[0];

            return controlEndPt.Write(ref buffer, ref bytes);
        }

        public bool EnableLED(bool bEnable)
        {
            if (!this.IsDeviceConnected)
            {
                throw new InvalidOperationException("Device is not connected");
            }
            controlEndPt.Target = CyConst.TGT_DEVICE;
            controlEndPt.ReqType = CyConst.REQ_VENDOR;
            controlEndPt.ReqCode = this.CMD_LED;
            controlEndPt.Value = (ushort)(bEnable ? 1 : 0);
            controlEndPt.Index = 0;

            int bytes = 0;
            byte[] buffer = new byte[0];

            return controlEndPt.Write(ref buffer, ref bytes);
        }

        /// <summary>
        /// Sends one SPI write and blocks until the board reports completion. It throws IOException
        /// if the request itself fails, and TimeoutException from WaitForWrite if the status never
        /// reaches success.
        /// </summary>
        public void SpiWrite(byte[] writeData, Int32 slaveSelect)
        {
            if (!this.IsDeviceConnected)
            {
                throw new InvalidOperationException("Device is not connected");
            }
            else if (writeData.Length > this.MaxTransferBytes)
            {
                throw new ArgumentException("Invalid write buffer size.");
            }

            controlEndPt.Target = CyConst.TGT_DEVICE;
            controlEndPt.ReqType = CyConst.REQ_VENDOR;
            controlEndPt.ReqCode = this.CMD_WRITE;
            controlEndPt.Value = 0;
            // The Index low byte is 1 for SPI and the high byte carries the slave select, masked
            // to 8 bits. For example, slaveSelect 2 gives 0x0201, and 0x1FF is cut to 0xFF, giving
            // 0xFF01.
            controlEndPt.Index = 1;
            controlEndPt.Index |= (ushort)((slaveSelect & 0xFF) << 8);
            int bytes = writeData.Length;

            if (!controlEndPt.Write(ref writeData, ref bytes))
            {
                throw new IOException(string.Format("Write failed with fatal exception code: 0x{0:X}", controlEndPt.LastError));
            }

            // SPI transfers poll status with chip address 0, so Value in the check request is 0.
            this.WaitForWrite(0);
        }

        public byte[] SpiRead(Int32 slaveSelect, Int32 readLength)
        {
            if (!this.IsDeviceConnected)
            {
                throw new InvalidOperationException("Device is not connected");
            }
            else if (readLength > this.MaxTransferBytes)
            {
                throw new ArgumentOutOfRangeException("readLength", readLength, "Read Length is greater than the maximum supported.");
            }

            controlEndPt.Target = CyConst.TGT_DEVICE;
            controlEndPt.ReqType = CyConst.REQ_VENDOR;
            controlEndPt.ReqCode = this.CMD_READ;
            controlEndPt.Value = 0;
            controlEndPt.Index = 1;
            controlEndPt.Index |= (ushort)((slaveSelect & 0xFF) << 8);
            // A negative readLength passes the size check above but makes this allocation throw
            // OverflowException.
            var returnVal = new byte[readLength];

            if (!controlEndPt.Read(ref returnVal, ref readLength))
            {
                throw new IOException(string.Format("Read Failed with fatal exception code: 0x{0:X}", controlEndPt.LastError));
            }

            // Status is polled after the data has been read back, and the buffer is returned only
            // once the board reports success.
            this.WaitForRead(0);

            return returnVal;
        }

        /// <summary>
        /// Sends writeData with the write-read code, waits for write completion, then performs a
        /// separate SpiRead on the same slave select. readLength is range-checked only inside that
        /// SpiRead, after the write has already gone out.
        /// </summary>
        public byte[] SpiWriteRead(byte[] writeData, Int32 slaveSelect, Int32 readLength)
        {
            if (!this.IsDeviceConnected)
            {
                throw new InvalidOperationException("Device is not connected");
            }
            else if (writeData.Length > this.MaxTransferBytes)
            {
                throw new ArgumentException("Invalid write buffer size.");
            }

            controlEndPt.Target = CyConst.TGT_DEVICE;
            controlEndPt.ReqType = CyConst.REQ_VENDOR;
            controlEndPt.ReqCode = this.CMD_WRITE_READ;
            controlEndPt.Value = 0;
            controlEndPt.Index = 1;
            controlEndPt.Index |= (ushort)((slaveSelect & 0xFF) << 8);
            int bytes = writeData.Length;

            if (!controlEndPt.Write(ref writeData, ref bytes))
            {
                throw new IOException(string.Format("Write failed with fatal exception code: 0x{0:X}", controlEndPt.LastError));
            }

            this.WaitForWrite(0);

            return this.SpiRead(slaveSelect, readLength);
        }

        /// <summary>
        /// restart picks the write-read code instead of plain write. I2C uses Index 0 and puts the
        /// address shifted right by one in Value, so slaveAddress 0x50 becomes Value 0x28.
        /// </summary>
        public void I2CWrite(byte[] writeData, Int32 slaveAddress, bool restart)
        {
            if (!this.IsDeviceConnected)
            {
                throw new InvalidOperationException("Device is not connected");
            }
            else if (writeData.Length > this.MaxTransferBytes)
            {
                throw new ArgumentException("Invalid write buffer size.");
            }
            controlEndPt.Target = CyConst.TGT_DEVICE;
            controlEndPt.ReqType = CyConst.REQ_VENDOR;
            controlEndPt.ReqCode = restart ? this.CMD_WRITE_READ : this.CMD_WRITE;
            controlEndPt.Value = (ushort)(slaveAddress >> 1);
            controlEndPt.Index = 0;
            int bytes = writeData.Length;

            if (!controlEndPt.Write(ref writeData, ref bytes))
            {
                throw new IOException(string.Format("Write failed with fatal exception code: 0x{0:X}", controlEndPt.LastError));
            }

            // The unshifted address is passed on, and GetWriteStatus applies the same shift for
            // the check request.
            this.WaitForWrite(slaveAddress);
        }

        public byte[] I2CRead(Int32 slaveAddress, Int32 readLength)
        {
            if (!this.IsDeviceConnected)
            {
                throw new InvalidOperationException("Device is not connected");
            }
            else if (readLength > this.MaxTransferBytes)
            {
                throw new ArgumentOutOfRangeException("readLength", readLength, "Read Length is greater than the maximum supported.");
            }

            controlEndPt.Target = CyConst.TGT_DEVICE;
            controlEndPt.ReqType = CyConst.REQ_VENDOR;
            controlEndPt.ReqCode = this.CMD_READ;
            // The chip is addressed through Value rather than the Index high byte used by SpiRead,
            // with the same right shift as I2CWrite.
            controlEndPt.Value = (ushort)(slaveAddress >> 1);
            controlEndPt.Index = 0;
            byte[] returnVal = new byte[readLength];

            if (!controlEndPt.Read(ref returnVal, ref readLength))
            {
                throw new IOException(string.Format("Read failed with fatal exception code: 0x{0:X}", controlEndPt.LastError));
            }

            this.WaitForRead(slaveAddress);

            return returnVal;
        }

        /// <summary>
        /// Issues the check-read request and reads back one status byte. Bytes 0 to 4 are cast
        /// directly to TransferStatus, while a failed request or any larger byte yields Exception.
        /// </summary>
        private Enumerations.TransferStatus GetReadStatus(int chipAddress)
        {
            var ret = TransferStatus.Exception;

            controlEndPt.Target = CyConst.TGT_DEVICE;
            controlEndPt.ReqType = CyConst.REQ_VENDOR;
            controlEndPt.ReqCode = this.CMD_CHECK_READ;
            controlEndPt.Value = (ushort)(chipAddress >> 1);
            controlEndPt.Index = 0;

            int bytes = 1;
            byte[] data = new byte[1];

            if (controlEndPt.Read(ref data, ref bytes) && (data[0] <= 4))
            {
                ret = (TransferStatus)data[0];
            }
            return ret;
        }

        /// <summary>
        /// Works like GetReadStatus but with the check-write code. A status byte of 5 or more, or a
        /// failed request, gives Exception.
        /// </summary>
        private Enumerations.TransferStatus GetWriteStatus(int chipAddress)
        {
            var ret = TransferStatus.Exception;

            controlEndPt.Target = CyConst.TGT_DEVICE;
            controlEndPt.ReqType = CyConst.REQ_VENDOR;
            controlEndPt.ReqCode = this.CMD_CHECK_WRITE;
            controlEndPt.Value = (ushort)(chipAddress >> 1);
            controlEndPt.Index = 0;

            int bytes = 1;
            byte[] data = new byte[1];

            if (controlEndPt.Read(ref data, ref bytes) && (data[0] <= 4))
            {
                ret = (TransferStatus)data[0];
            }
            return ret;
        }

        /// <summary>
        /// Polls the write status and returns at once on Success. Polling continues only while the
        /// board reports Writing, and at most 101 polls are made because loops reaches 101 before
        /// the test fails. Any other status ends the loop early, and every non-success exit throws
        /// TimeoutException, including an Exception status from a failed check.
        /// </summary>
        private void WaitForWrite(int chipAddress)
        {
            var loops = 0;
            TransferStatus ret;

            do
            {
                // A short spin comes before each poll and a 1 ms sleep after each unsuccessful
                // one, so a write still in progress gets at least about 100 ms of sleeps before
                // the loop gives up.
                Thread.SpinWait(100);
                loops++;
                ret = this.GetWriteStatus(chipAddress);

                if (TransferStatus.Success == ret)
                {
                    return;
                }

                Thread.Sleep(1);
            } while (ret == TransferStatus.Writing && (loops <= 100));

            throw new TimeoutException("HW Write failed or timed-out");
        }

        /// <summary>
        /// Same loop as WaitForWrite, but it continues only while the board reports Reading, and
        /// failure throws the read timeout message.
        /// </summary>
        private void WaitForRead(int chipAddress)
        {
            var loops = 0;
            TransferStatus ret;
            do
            {
                Thread.SpinWait(100);
                loops++;
                ret = this.GetReadStatus(chipAddress);

                if (TransferStatus.Success == ret)
                {
                    return;
                }

                Thread.Sleep(1);
            } while ((ret == TransferStatus.Reading) && (loops <= 100));

            throw new TimeoutException("HW Read failed or timed-out");
        }
        #endregion
    }
}
