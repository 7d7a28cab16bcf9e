/*
 * Drives an I2C bus through text attributes on one channel of an IIO device: addressing, clock
 * speed and transfers are all done by writing hex or decimal strings to channel attributes and
 * reading back a status attribute, where "0" counts as success. The abstract base holds the name,
 * context and device record, and leaves it to subclasses to re-resolve attribute handles. In the
 * I2C class, TargetBus picks the channel name and RefreshAttributesInfo caches that channel's
 * attributes. The constructor or the ActiveContext setter then caches the current slave address,
 * speed and allowed speeds, so the setters can skip writes that change nothing. A read first
 * writes the register address with repeated start set, then reads the requested byte count as hex
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Logging;
using Hardware.IIOSupport.Communication.Enumerations;
using Hardware.IIOSupport.Communication.Interfaces;
using Hardware.IIOSupport.InfoClasses;

namespace Hardware.IIOSupport.Communication
{
    /// <summary>
    /// Holds what each protocol device shares: a display name, its IIO context and the IIO device
    /// record whose channels it uses. Subclasses supply RefreshAttributesInfo to re-resolve
    /// attribute handles after these change.
    /// </summary>
    public abstract class IIOProtocolDevice
    {
        public IIOProtocolDevice(string name, IIODevice deviceInfo)
        {
            this.Name = name;
            this.DeviceInfo = deviceInfo;
        }

        public string Name { get; set; }

        public IIOContext ContextInformation { get; set; }

        public IIODevice DeviceInfo { get; set; }

        public abstract void RefreshAttributesInfo();
    }

    public class IIOI2CDevice : IIOProtocolDevice, ICommunicationInterface
    {
        private string interfaceName;
        private int bus;

        private byte currenSlaveAddress;
        private int currentSpeed;

        /// <summary>
        /// Speeds parsed from the speed_available attribute; TargetSpeed rejects any value not in
        /// this list.
        /// </summary>
        private List<int> supportedSpeed;

        private IIOAttribute slaveAddress;
        private IIOAttribute speed;
        private IIOAttribute status;
        private IIOAttribute dataLen;
        private IIOAttribute repeatedStart;
        private IIOAttribute read;
        private IIOAttribute write;

        public IIOI2CDevice(string name, IIODevice deviceInfo)
                        : base(name, deviceInfo)
        {
            // The bus is set first because it builds interfaceName, which ActiveChannel needs to
            // find the channel; for a device named I2C, bus 0 gives i2c0.
            this.TargetBus = 0;
            if (this.ActiveChannel == null)
            {
                throw new InvalidOperationException("Expected channel: " + this.interfaceName + " but not found.");
            }

            this.RefreshAttributesInfo();

            // Default slave address and speed
            this.currenSlaveAddress = Convert.ToByte(this.slaveAddress.Read(), 16);
            this.currentSpeed = int.Parse(this.speed.Read());

            // Speed Available
            this.supportedSpeed = new List<int>();
            // Speeds are separated by spaces, so "100000 400000" parses to [100000, 400000].
            this.supportedSpeed.AddRange(ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "speed_available")).Read().Split(' ').Select(s => int.Parse(s)).ToList());
        }

        public IIOContext ActiveContext
        {
            get
            {
                return this.ContextInformation;
            }

            set
            {
                ContextInformation = value;
                DeviceInfo = ContextInformation?.Devices.FirstOrDefault(d => d.Name.EqualsOrdinal(this.GetInterfaceType().ToString(), true));
                if (ContextInformation == null || DeviceInfo == null)
                {
                    throw new InvalidOperationException("Can't continue the operation - either ContextInformation or DeviceInfo is null.");
                }
                // Attribute handles and cached values are reloaded so that the setters compare
                // against, and write to, the new device; TargetBus must already be set because
                // ActiveChannel depends on interfaceName.
                this.RefreshAttributesInfo();
                this.currenSlaveAddress = Convert.ToByte(this.slaveAddress.Read(), 16);
                this.currentSpeed = int.Parse(this.speed.Read());
                this.supportedSpeed = ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "speed_available")).Read().Split(' ').Select(s => int.Parse(s)).ToList();
            }
        }

        public int TargetAddress
        {
            set
            {
                if (this.currenSlaveAddress != value)
                {
                    // The address is written as two uppercase hex digits, so 0x50 is sent as "50";
                    // the cache changes only after the write returns.
                    this.slaveAddress.Write($"{value:X2}");
                    this.currenSlaveAddress = (byte)value;
                }
            }

            get { return this.currenSlaveAddress; }
        }

        public int TargetSpeed
        {
            set
            {
                if (this.currentSpeed == value)
                {
                    return;
                }

                // An unsupported speed throws before any attribute is written, so the current
                // speed stays as it was.
                if (!this.supportedSpeed.Contains(value))
                {
                    throw new ArgumentException(string.Format("Invalid clock speed: {0}. Allowed values: {1}", value, string.Join(" ", this.supportedSpeed)));
                }

                this.speed.Write(value.ToString());
                this.currentSpeed = value;
            }

            get { return this.currentSpeed; }
        }

        private IIOChannel ActiveChannel
        {
            get
            {
                return this.DeviceInfo.Channels.FirstOrDefault(c => string.Equals(c.Name, this.interfaceName));
            }
        }

        public int TargetBus
        {
            set
            {
                this.bus = value;
                this.interfaceName = string.Format("{0}{1}", this.DeviceInfo.Name.ToLower(), value);
            }

            get { return this.bus; }
        }

        public CommunicationProtocol GetInterfaceType()
        {
            return CommunicationProtocol.I2C;
        }

        public bool TryReadByte(uint regAddress, ref byte val)
        {
            // Write and Read the device.
            var byteArray = new byte[1];
            // If the address phase fails, the one-byte array is untouched and val becomes 0.
            var success = TryReadBytes(ref byteArray, 0, regAddress);

            val = byteArray[0];
            return success;
        }


        public bool TryReadBytes(ref byte[] val, byte nodeAddress = 0, uint regAddress = 0)
        {
            try
            {
                // Address phase: with repeated start on and a length of one, the register is
                // written as hex, so register 0x1A is sent as "1A"; a non-zero status returns
                // false here.
                this.repeatedStart.Write("1");
                this.dataLen.Write("1");
                this.write.Write(string.Format("{0:X2}", regAddress));
                if (!string.Equals(this.status.Read(), "0"))
                {
                    return false;
                }

                // Data phase: repeated start is cleared and datalen is set to the buffer length,
                // so the read attribute returns that many bytes as hex text.
                this.repeatedStart.Write("0");
                this.dataLen.Write(val.Length.ToString());
                var readDataHexString = this.read.Read();

                // Each pair of hex characters becomes one byte, so "0A1B" yields {0x0A, 0x1B}; val
                // is replaced by this new array, whose length follows the reply.
                val = Enumerable.Range(0, readDataHexString.Length / 2).Select(i => Convert.ToByte(readDataHexString.Substring(i * 2, 2), 16)).ToArray();

                return string.Equals(this.status.Read(), "0");
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine("Read operation failed - " + e.Message);
                throw;
            }
        }

        public bool TryWriteByte(uint regAddress, byte val)
        {
            return TryWriteBytes(new byte[] { val }, 0, regAddress);
        }

        public bool TryWriteBytes(byte[] val, byte nodeAddress = 0, uint regAddress = 0)
        {
            try
            {
                // The bytes are joined as uppercase hex with no separators, so {0x01, 0xFF}
                // becomes "01FF".
                var writeBytesString = BitConverter.ToString(val).Replace("-", string.Empty);
                this.repeatedStart.Write("0");
                // The length counts the register byte that is put in front of the data, so two
                // data bytes give datalen 3 and, for register 0x10, the text "1001FF".
                this.dataLen.Write((val.Length + 1).ToString());
                this.write.Write($"{regAddress:X2}" + writeBytesString);

                return string.Equals(this.status.Read(), "0");
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine("Write operation failed - " + e.Message);
                throw;
            }
        }

        public override void RefreshAttributesInfo()
        {
            // Control attribute
            this.slaveAddress = this.ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "slave_address"));
            this.speed = this.ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "speed"));

            this.status = this.ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "status"));
            this.dataLen = this.ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "datalen"));
            this.repeatedStart = this.ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "repeated_start"));
            this.read = this.ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "read"));
            this.write = this.ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "write"));
        }
    }
}
