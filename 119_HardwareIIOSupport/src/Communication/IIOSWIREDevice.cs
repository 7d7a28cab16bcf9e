/*
 * Drives a SWIRE channel of an IIO device by reading and writing its named channel attributes as
 * text. The bus number picks the channel, whose name is the device name plus that number.
 * RefreshAttributesInfo then caches that channel's attribute handles, which every property and
 * TryWriteByte use, so it must run whenever the channel or context changes. Pulse width is cached
 * locally and checked against limits read once from device-level attributes. Only single-byte
 * writes are supported; the other transfer methods throw NotSupportedException.
 */
using DortaTor.Csa;
using Hardware.IIOSupport.Communication.Enumerations;
using Hardware.IIOSupport.Communication.Interfaces;
using Hardware.IIOSupport.InfoClasses;
using System;
using System.Linq;

namespace Hardware.IIOSupport.Communication
{
    public class IIOSWIREDevice : IIOProtocolDevice, ISwireCommunicationInterface
    {
        string interfaceName;
        int bus = 0;

        int minPulseWidth;
        int maxPulseWidth;
        int currentPulseWidth;

        IIOAttribute startBitEn;
        IIOAttribute stopBitEn;

        IIOAttribute status;
        IIOAttribute write;

        IIOAttribute idleState;
        IIOAttribute pulseWidth;

        /// <summary>
        /// Setting TargetBus first builds the name of channel 0, and the null check runs only
        /// afterwards, so the message uses that name. On success the device is set to idle state 0
        /// with start and stop bits off.
        /// </summary>
        public IIOSWIREDevice(string name, IIODevice deviceInfo) : base(name, deviceInfo)
        {
            TargetBus = 0;
            if(ActiveChannel == null)
            {
                throw new InvalidOperationException("Expected channel: " + interfaceName + " but not found.");
            }

            RefreshAttributesInfo();

            // These limits come from device attributes, not the channel, and are not read again
            // when the bus or context changes.
            minPulseWidth = int.Parse(DeviceInfo.Attributes.FirstOrDefault(a => string.Equals(a.Name, "min_pulsewidth_us")).Read());
            maxPulseWidth = int.Parse(DeviceInfo.Attributes.FirstOrDefault(a => string.Equals(a.Name, "max_pulsewidth_us")).Read());
            currentPulseWidth = int.Parse(pulseWidth.Read());

            IdleState = 0;
            StartBit = false;
            StopBit = false;
        }

        public IIOContext ActiveContext 
        {
          get
            {
                return ContextInformation;
            }
            set 
            {
                ContextInformation = value;
                // The device is chosen by comparing its name with the protocol name, here SWIRE,
                // using EqualsOrdinal.
                DeviceInfo = ContextInformation?.Devices.FirstOrDefault(d => d.Name.EqualsOrdinal(GetInterfaceType().ToString(), true));

                if(ContextInformation == null || DeviceInfo == null)
                {
                    throw new InvalidOperationException("Can't continue the operation - either ContextInformation or DeviceInfo is null.");
                }

                RefreshAttributesInfo();   
                currentPulseWidth = int.Parse(pulseWidth.Read());
            }
        }

        public bool StartBit
        {
            // Only the exact text 1 counts as enabled.
            get => string.Equals(startBitEn.Read(), "1");
            set => startBitEn.Write(value ? "1" : "0");
        }

        public bool StopBit
        {
            get => string.Equals(stopBitEn.Read(), "1");
            set => stopBitEn.Write(value ? "1" : "0");
        }

        public int IdleState
        {
            get => int.Parse(idleState.Read());
            set => idleState.Write(value.ToString());
        }

        public int PulseWidth
        {
            get => currentPulseWidth;
            set 
            {
                // An equal value returns early without touching the hardware. Otherwise the bounds
                // are inclusive, so with limits 10 and 100 a value of 100 is written and 101
                // throws.
                if(currentPulseWidth == value)
                {
                    return;
                }

                if(value < minPulseWidth || value > maxPulseWidth)
                {
                    throw new ArgumentException($"Invalid pulse width: {value}. Allowed values are between {minPulseWidth} and {maxPulseWidth}.");
                }

                pulseWidth.Write(value.ToString());
                currentPulseWidth = value; 
            }
        }

        public int TargetSpeed { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public int TargetAddress { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        /// <summary>
        /// Exact, case-sensitive name match; it is null when the selected bus has no channel.
        /// </summary>
        IIOChannel ActiveChannel => DeviceInfo.Channels.FirstOrDefault(c => string.Equals(c.Name, interfaceName));
        

        public int TargetBus 
        { 
            get
            {
                return bus;
            }
            set 
            {
                bus = value;
                // For a device named SWIRE and bus 2 this gives swire2. When no such channel
                // exists, the cached attributes of the previous channel stay in use.
                interfaceName = $"{DeviceInfo.Name.ToLower()}{value}";
                if(ActiveChannel != null)
                {
                    RefreshAttributesInfo();
                    currentPulseWidth = int.Parse(pulseWidth.Read());
                }
            }
        }

        public CommunicationProtocol GetInterfaceType()
        {
            return CommunicationProtocol.SWIRE;
        }

        public bool TryWriteByte(uint regAddress, byte val)
        {
            // The register address is ignored. The byte is written as decimal text, so 0x41
            // becomes 65, and success means status then reads exactly 0.
            write.Write(val.ToString());
            return string.Equals(status.Read(), "0");
        }

        public bool TryReadByte(uint regAddress, ref byte val)
        {
            throw new NotSupportedException();
        }

        public bool TryReadBytes(ref byte[] val, byte nodeAddress = 0, uint regAddress = 0)
        {
            throw new NotSupportedException();
        }

        public bool TryWriteBytes(byte[] val, byte nodeAddress = 0, uint regAddress = 0)
        {
            throw new NotSupportedException();
        }

        public override void RefreshAttributesInfo()
        {
            // ActiveChannel must be non-null here; a missing attribute leaves its field null.
            startBitEn = ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "start_bit_en"));
            stopBitEn = ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "stop_bit_en"));
            status = ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "status"));
            write = ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "write"));
            idleState = ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "idle_state"));
            pulseWidth = ActiveChannel.Attributes.FirstOrDefault(a => string.Equals(a.Name, "pulsewidth_us"));
        }
    }
}
