using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// Interface for to write and read from device I2C bus
    /// </summary>
    public interface II2CWriteReadHandler : IGenericWriteReadHandler
    {
        int SerialClockHz { get; set; }
        int DutyCycle { get; set; }

        /// <summary>
        /// RepeatStart asks for a repeated start between the write and the read, instead of a stop.
        /// </summary>
        int SlaveAddress { get; set; }

        bool RepeatStart { get; set; }

        int Bus { get; set; }
    }
}
