/*
 * Common contract for a bus device: the context, the target speed, address and bus settings, the
 * protocol type, and byte read and write attempts that report success as a bool.
 */
using Hardware.IIOSupport.Communication.Enumerations;
using Hardware.IIOSupport.InfoClasses;

namespace Hardware.IIOSupport.Communication.Interfaces
{
    public interface ICommunicationInterface
    {
        IIOContext ActiveContext { get; set; }
        int TargetSpeed { get; set; }
        int TargetAddress { get; set; }
        int TargetBus { get; set; }

        CommunicationProtocol GetInterfaceType();

        bool TryReadByte(uint regAddress, ref byte val);
        /// <summary>
        /// ref lets an implementation replace the caller's array; node and register address default
        /// to 0.
        /// </summary>
        bool TryReadBytes(ref byte[] val, byte nodeAddress = 0, uint regAddress = 0);
        bool TryWriteByte(uint regAddress, byte val);
        bool TryWriteBytes(byte[] val, byte nodeAddress = 0, uint regAddress = 0);
    }
}
