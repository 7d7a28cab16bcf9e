/*
 * Contract for getting a communication interface for a requested protocol.
 */
namespace Hardware.IIOSupport.Communication.Interfaces
{
    public interface ICommunicationInterfaceProvider
    {
        ICommunicationInterface GetCommunicationInterface(Hardware.IIOSupport.Communication.Enumerations.CommunicationProtocol commInterface);

    }
}
