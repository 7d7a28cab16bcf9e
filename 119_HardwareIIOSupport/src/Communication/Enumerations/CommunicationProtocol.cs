/*
 * Lists the bus protocols a communication interface can report as its type.
 */
namespace Hardware.IIOSupport.Communication.Enumerations
{
    public enum CommunicationProtocol
    {
        I2C,
        SPI,
        UART,
        GPIO,
        SWIRE,
        PWM

    }
}
