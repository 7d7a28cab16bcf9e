using System.Linq;
using System.IO.Ports;
using System.Timers;

namespace DortaTor.Csa.Hardware.LinduinoSupport
{
    #region LinduinoProtocolHandlers
    /// <summary>
    /// Identifies which firmware sketch is running on the board.
    /// </summary>
    public enum ActiveSketch
    {
        DC590BEnhanced,
        DC590B,
        UnknownOrCustom,
        NotSupported
    }

    // The sketch commands
    public static class SketchCommands
    {
        // Board ID response
        public const string ControllerBoardId = "i";
        public const string DemoBoardId = "I";

        // Useful value
        public const int MaxBufferChars = 64;

        // Common commands
        public const string FlushAndLineFeed = "Z";

        /// <summary>
        /// Each command letter is followed by its byte argument as two hex characters.
        /// </summary>
        public const string SendByte = "S"; // Sends A[0]

        // Uncommon commands
        public const string I2cStart = "s"; // Writes start command
        public const string I2cStop = "p"; // Writes stop command

        public const string I2cReadByteNack = "R"; // Reads A[0]
        public const string I2cReadByteAck = "Q"; // Reads A[0]

        /// <summary>
        /// "R" means an SPI read or an I2C NACK read depending on which bus mode has been selected.
        /// </summary>
        public const string SpiReadByte = "R"; // Reads A[0] as they are reads there is no need for a write arameter
        public const string SpiWriteReadByte = "T"; // Writes A[0] and reads A[0]

        public const string SpiCSLow = "x";

        public const string Ping = "P";

        // Aux exchange codes
        public const string InitiateI2c = "MI";
        /// <summary>
        /// Puts the board into SPI mode; send it before SPI byte commands.
        /// </summary>
        public const string InitiateSpi = "MS";
        public const string InitiateAuxI2c = "MX"; // 	Same as "MI"



        // State controls      
        public const string SpiCSHigh = "X";
        public const string I2cNackResponse = "N";
        /// <summary>
        /// Commands between "t" and "u" are stored, then replayed whole by each "w".
        /// </summary>
        public const string BeginRecording = "t";  // Begins a recording of play back commands
        public const string EndRecording = "u";  // Ends the "t" recording and saves record
        public const string PlayRecording = "w";  // Exchanges the commands between "t" and "u" codes begins executing at the starting port address
        public const string EchoRecording = "v";  // Echoes the codes saved in the buffer
        public const string DelayMS = "D"; // Delays the program for time pulled from the DAC channels
        public const string SpiWaitOnMISOLow = "L";


        public const string SetQuikGpioHigh = "G";
        public const string SetQuikGpioLow = "g";

        // Call to write to an pin on the Arduino Uno header array
        public const string WriteArduinoGpio = "K"; // Followed by Arduino pin number where 0 = digital 0, with 255 as taking mating over the GPIO interrupt.
    }

    /// <summary>
    /// Extra commands for the enhanced sketch: M0 to M3 set the SPI mode, and Ma to Mg set the SPI
    /// clock divider.
    /// </summary>
    public static class EnhancedSketchCommands
    {
        public const string SetSpiMode0 = "M0";
        public const string SetSpiMode1 = "M1";
        public const string SetSpiMode2 = "M2";
        public const string SetSpiMode3 = "M3";

        public const string SetSpiDiv2 = "Ma";
        public const string SetSpiDiv4 = "Mb";
        public const string SetSpiDiv8 = "Mc";
        public const string SetSpiDiv16 = "Md";
        public const string SetSpiDiv32 = "Me";
        public const string SetSpiDiv64 = "Mf";
        public const string SetSpiDiv128 = "Mg";

    }

    #endregion LinduinoProtocolHandlers
}
