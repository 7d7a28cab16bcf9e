/*
 * Adds the SWIRE frame settings to the generic interface: start and stop bits, idle state and
 * pulse width.
 */
namespace Hardware.IIOSupport.Communication.Interfaces
{
    public interface ISwireCommunicationInterface : ICommunicationInterface
    {
        bool StartBit { get; set; }
        bool StopBit { get; set; }
        int IdleState { get; set; }
        int PulseWidth { get; set; }
    }

}
