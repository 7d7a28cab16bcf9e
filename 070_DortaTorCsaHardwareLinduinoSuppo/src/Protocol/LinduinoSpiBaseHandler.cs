using System;
using System.Globalization;
using System.IO.Ports;
using System.Numerics;
using DortaTor.Csa.Config;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    /// <summary>
    /// Handles the common tasks for Spi operations for the Linduino
    /// </summary>
    public abstract class LinduinoSpiBaseHandler : ProtocolHandler, ISpiHandler
    {
        /// <summary>
        /// Gets or sets the clock rate
        /// </summary>
        [ConfigValidate]
        public int SerialClockHz { get; set; } = 1000000;

        /// <inheritdoc />
        [ConfigValidate]
        public int CSDelayCycles { get; set; }

        /// <inheritdoc />
        [ConfigValidate]
        public int CSIndex { get; set; }

        /// <inheritdoc />
        [ConfigValidate]
        public int CSMode { get; set; }

        /// <inheritdoc />
        public bool CSActiveHigh { get; set; }

        /// <inheritdoc />
        [ConfigValidate]
        public int Bus { get; set; }

        /// <inheritdoc />
        [ConfigValidate]
        public bool Cpha { get; set; }

        /// <inheritdoc />
        [ConfigValidate]
        public bool Cpol { get; set; }

        /// <inheritdoc />
        public int BitsPerTransfer { get; set; }

        /// <summary>
        /// Gets the serial port used to talk to the Linduino
        /// </summary>
        protected SerialPort Port { get; private set; }

        /// <summary>
        /// Gets the size of the native command buffer of the Linduino
        /// </summary>
        protected int NativeBufferSize { get; private set; }

        /// <inheritdoc />
        protected override void OnLocked()
        {
            // Port and buffer size are taken only when the controller exposes a serial port
            // provider; otherwise Port stays null and every operation below fails on first use.
            if (Controller.TryGetInterface(out ISerialPortProvider provider))
            {
                this.Port = provider.Port;
                this.NativeBufferSize = provider.NativeBufferSize;
            }
        }

        /// <inheritdoc />
        protected override void OnUnlocking()
        {
            // Dropping the port on unlock keeps a handler that is no longer locked from writing to
            // a port it does not own.
            this.Port = null;
        }


        /// <summary>
        /// Inits the SPI Sketch
        /// </summary>
        protected void InitiateSpi()
        {
            // The clock command is sent before the mode command in a single write, so both
            // settings are in place before any SPI traffic that follows.
            Port.Write(this.ConfigureClock() + this.ConfigureSPIMode());
        }

        /// <inheritdoc />
        protected override void CreateValidators()
        {
            // Snaps the clock to one of four supported rates by range: above 2 MHz gives 4
            // MHz; above 1 MHz up to 2 MHz gives 2 MHz; above 500 kHz up to 1 MHz gives 1 MHz;
            // anything else, including zero and negative values, gives 500 kHz. For example, 1.5
            // MHz is coerced to 2 MHz.
            ApplyValidator(()=>this.SerialClockHz,
                (item) =>
            {
                int serialClock = item.GetValue<int>();

                // Rates above 2 MHz land in this branch and are coerced to 4 MHz.
                if (serialClock > 2000000)
                {
                    return (serialClock == 4000000) ? ValidationResult.Success : new CoercedValidationResult("Clock frequency set to 4MHz", 4000000);
                }

                if (serialClock <= 2000000 && serialClock > 1000000)
                {
                    return (serialClock == 2000000) ? ValidationResult.Success : new CoercedValidationResult("Clock frequency set to 2MHz", 2000000);
                }

                if (serialClock <= 1000000 && serialClock > 500000)
                {
                    return (serialClock == 1000000) ? ValidationResult.Success : new CoercedValidationResult("Clock frequency set to 1MHz", 1000000);
                }

                return (serialClock == 500000) ? ValidationResult.Success : new CoercedValidationResult("Clock frequency set to 500kHz", 500000);
                
            });

            ApplyValidator(()=>this.CSDelayCycles,
                (item) =>
            {
                // Chip select delay is fixed by the board; any nonzero request is coerced back to
                // 0.
                return (item.GetValue<int>() == 0)? ValidationResult.Success : new CoercedValidationResult("CSDelayCycles is not modifiable defaulted to 0 ", 0);
            });

            ApplyValidator(()=>CSIndex,
                (item) =>
            {
                // The board has one chip select, so the index is pinned to 0.
                return (item.GetValue<int>() == 0) ? ValidationResult.Success : new CoercedValidationResult("CSIndex must be 0, only one Chip Select is available", 0);
            });
            
            ApplyValidator(()=>Bus,
                (item) =>
            {
                // Only one SPI bus exists on the board; any other bus number is coerced to 0.
                return (item.GetValue<int>() == 0) ? ValidationResult.Success : new CoercedValidationResult("Bus must be 0, only one SPI bus is supported", 0);
            });
        }


        /// <summary>
        /// This function takes the number bytes returned in a read word and creates the parser used to decode the returned string into bytes
        /// </summary>
        /// <param name="bytesPerReadWord">Then number of bytes returned for each read word</param>
        /// <returns>Function that will parse the response string into bytes. </returns>
        protected Func<string, byte[]> GetResponseParser(int bytesPerReadWord)
        {
            // The returned parser turns a hex text response into little-endian bytes, and callers
            // copy only the first bytesPerReadWord of them. For example, "A1B2" parses to 0xA1B2
            // and yields bytes B2 A1 00 00.
            if (bytesPerReadWord <= 4)
            {
                return (res) => BitConverter.GetBytes(Convert.ToUInt32(res, 16));
            }
            else if (bytesPerReadWord <= 8)
            {
                return (res) => BitConverter.GetBytes(Convert.ToUInt64(res, 16));
            }
            else
            {
                // Words wider than 8 bytes are parsed as BigInteger, whose ToByteArray is also
                // little-endian but sized to the value, so it is padded to at least the word size.
                // The leading "0" keeps a set top bit from parsing as a negative value.
                return (res) =>
                {
                    byte[] bytes = BigInteger.Parse("0" + res, NumberStyles.AllowHexSpecifier).ToByteArray();
                    if (bytes.Length < bytesPerReadWord)
                    {
                        Array.Resize(ref bytes, bytesPerReadWord);
                    }
                    return bytes;
                };
            }                      
        }

        private string ConfigureClock()
        {
            if(this.SerialClockHz > 2000000)
            {
                return EnhancedSketchCommands.SetSpiDiv4;
            }
            if(this.SerialClockHz <= 2000000 && this.SerialClockHz > 1000000)
            {
                return EnhancedSketchCommands.SetSpiDiv8;
            }
            if(this.SerialClockHz <= 1000000 && this.SerialClockHz > 500000)
            {
                return EnhancedSketchCommands.SetSpiDiv16;
            }
            return EnhancedSketchCommands.SetSpiDiv32;
        }

        /// <summary>
        /// Maps the CPOL/CPHA pair to the standard SPI mode number: mode 0 = (0,0), 1 = (0,1), 2 =
        /// (1,0), 3 = (1,1).
        /// </summary>
        private string ConfigureSPIMode()
        {
            if (!this.Cpol && !this.Cpha)
            {
                return EnhancedSketchCommands.SetSpiMode0;
            }
            else if (!this.Cpol && this.Cpha)
            {
                return EnhancedSketchCommands.SetSpiMode1;
            }
            else if (this.Cpol && !this.Cpha)
            {
                return EnhancedSketchCommands.SetSpiMode2;
            }
            else
            {
                return EnhancedSketchCommands.SetSpiMode3;
            }
        }
    }

}
