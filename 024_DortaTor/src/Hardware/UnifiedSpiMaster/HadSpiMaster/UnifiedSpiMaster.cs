namespace Hardware.UnifiedSpiMaster.HadSpiMaster
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using DortaTor.Csa.Hardware.UnifiedSpiMaster;
    using DortaTor.Csa.Numerics;

    using Hardware.UnifiedSpiMaster.HadSpiMaster.Enum;

    /// <summary>
    /// Fx3 address for SPI Master
    /// </summary>
    internal class Fx3SpiAddress : SpiAddress
    {
        /// <summary>
        /// Constructor for FX3 Address set
        /// </summary>
        /// <param name="addressOffset">address offset from default</param>
        public Fx3SpiAddress(uint addressOffset)
            : base(addressOffset)
        {
        }

        /// <summary>
        /// Setup default addresses
        /// </summary>
        /// <param name="value">Address offset from default</param>
        protected override void SetupAddressVector(uint value)
        {
            // These absolute values are assigned before the base call adds the offset; without
            // this override the base defaults would be used with a different register order.
            this.SpiReadBufferConstant = 0x00000000;
            this.SpiReadBuffer = 0x00010000;
            this.SpiXferStatus = 0x00030000;
            this.SpiRegisterSettings = 0x00200000;
            this.SpiChipSelectEnable = 0x00210000;
            this.SpiChipSelectPolarity = 0x00220000;
            this.SpiTransferCount = 0x00230000;
            this.SpiTransferDelay = 0x00240000;
            this.SpiChipSelectCount = 0x00250000;
            // The chip select MSB word and the scratch register share one address here, so a chip
            // select count above 16 bits is refused for this address set before any word is built.
            this.SpiChipSelectCountMsb = 0x00FF0000;
            this.SpiWriteDelayCount = 0x00260000;
            this.SpiWriteByteCount = 0x00270000;
            this.SpiWriteBufferWriteData = 0x002A0000;
            this.SpiReadDelayCount = 0x00280000;
            this.SpiReadByteCount = 0x00290000;
            this.SpiTransferStart = 0x002B0000;
            this.SpiScratchRegister = 0x00FF0000;

            // The base adds the offset to every address except SpiReadBufferConstant, so the read
            // flag bit stays at its own fixed value.
            base.SetupAddressVector(value);
        }
    }

    /// <summary>
    /// Contains the address vector used for accessing the SPI Master registers
    /// </summary>
    internal class SpiAddress
    {
        /// <summary>
        /// Gets or sets the offset from the SPI Read Buffer
        /// </summary>
        public uint SpiReadBufferConstant { get; protected set; } = 0x80000000;

        /// <summary>
        /// Gets or sets the offset from the SPI Control / Status Register
        /// </summary>
        public uint SpiXferStatus { get; protected set; } = 0x00030000;

        /// <summary>
        /// Gets or sets the offset from the SPI Configuration Register
        /// </summary>
        public uint SpiRegisterSettings { get; protected set; } = 0x00200000;

        /// <summary>
        /// Gets or sets the offset from the SPI Start Transfer Register
        /// </summary>
        public uint SpiTransferStart { get; protected set; } = 0x00210000;

        /// <summary>
        /// Gets or sets the offset from the SPI Transfer Size (word count) Register
        /// </summary>
        public uint SpiTransferCount { get; protected set; } = 0x00220000;

        /// <summary>
        /// Gets or sets the offset from the SPI Transfer Delay Register
        /// </summary>
        public uint SpiTransferDelay { get; protected set; } = 0x00230000;

        /// <summary>
        /// Gets or sets the offset from the SPI Chip Select Enable/Polarity Register
        /// </summary>
        public uint SpiChipSelectEnable { get; protected set; } = 0x00240000;

        /// <summary>
        /// Gets or sets the offset from the SPI Chip Select Enable/Polarity Register
        /// </summary>
        public uint SpiChipSelectPolarity { get; protected set; } = 0x00250000;

        /// <summary>
        /// Gets or sets the offset from the SPI Chip Select Duration Register
        /// </summary>
        public uint SpiChipSelectCount { get; protected set; } = 0x00260000;

        /// <summary>
        /// Gets or sets the offset from the SPI Write Delay Duration Register
        /// </summary>
        public uint SpiWriteDelayCount { get; protected set; } = 0x00270000;

        /// <summary>
        /// Gets or sets the offset from the SPI Write Duration Register 
        /// </summary>
        public uint SpiWriteByteCount { get; protected set; } = 0x00280000;

        /// <summary>
        /// Gets or sets the offset from the FPGA write buffer data FIFO
        /// </summary>
        public uint SpiWriteBufferWriteData { get; protected set; } = 0x00290000;

        /// <summary>
        /// Gets or sets the offset from the SPI Read Delay Duration Register
        /// </summary>
        public uint SpiReadDelayCount { get; protected set; } = 0x002A0000;

        /// <summary>
        /// Gets or sets the offset from the SPI Read Duration Register 
        /// </summary>
        public uint SpiReadByteCount { get; protected set; } = 0x002B0000;

        /// <summary>
        /// Gets or sets the offset from the Chip Select Count Duration Register 
        /// </summary>
        public uint SpiChipSelectCountMsb { get; protected set; } = 0x002C0000;

        /// <summary>
        /// Gets or sets the offset from the SPI Scratch Register 
        /// </summary>
        public uint SpiScratchRegister { get; protected set; } = 0x00FF0000;

        /// <summary>
        /// Gets or sets the offset from the SPI Read Buffer
        /// </summary>
        public uint SpiReadBuffer { get; protected set; } = 0x00010000;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpiAddress" /> class.
        /// </summary>
        /// <param name="addressOffset">Address offset from default</param>
        public SpiAddress(uint addressOffset)
        {
            // This virtual call runs from the base constructor, so an override sees only field
            // initializers of the derived class, not its constructor body.
            this.SetupAddressVector(addressOffset);
        }

        /// <summary>
        /// Setup Address vector
        /// </summary>
        /// <param name="value">address offset from default</param>
        protected virtual void SetupAddressVector(uint value)
        {
            // Each address carries the register number in its upper 16 bits and the data in the
            // lower 16; with the default offset 0x02000000, SpiXferStatus becomes 0x02030000.
            this.SpiXferStatus += value;
            this.SpiRegisterSettings += value;
            this.SpiTransferStart += value;
            this.SpiTransferCount += value;
            this.SpiTransferDelay += value;
            this.SpiChipSelectEnable += value;
            this.SpiChipSelectPolarity += value;
            this.SpiChipSelectCount += value;
            this.SpiWriteDelayCount += value;
            this.SpiWriteByteCount += value;
            this.SpiWriteBufferWriteData += value;
            this.SpiReadDelayCount += value;
            this.SpiReadByteCount += value;
            this.SpiChipSelectCountMsb += value;
            this.SpiScratchRegister += value;
            // SpiReadBufferConstant is not offset, so ORing it onto a read address keeps the flag
            // bit apart from the register number.
            this.SpiReadBuffer += value;
        }
    }

    /// <summary>
    /// This class provides address constants for the SPI Master in the FPGA
    /// </summary>
    internal class SpiMaster
    {
        #region Fields

        /// <summary>
        /// Starting address of SPI Master for FX3
        /// </summary>
        public const uint DefaultAddressOffset = 0x02000000;

        /// <summary>
        /// Constant to add to read buffer address
        /// </summary>
        private const uint SpiReadBufferConstant = 0x80000000;

        /// <summary>
        /// Number of milliseconds the FPGA status will be polled before it is considered 
        /// an error that the previous transfer has not completed yet.
        /// </summary>
        private const int TransferTimeout = 1000;

        /// <summary>
        /// Start of the chip select range
        /// </summary>
        private const int ChipSelectStart = 0;

        /// <summary>
        /// End of the chip select range
        /// </summary>
        private const int ChipSelectEnd = 15;

        /// <summary>
        /// Bit mask containing the chip select polarities for each SPI peripheral.
        /// One bit is used to specify polarity for 1 peripheral.
        /// </summary>
        private uint chipPolarity = 0;

        /// <summary>
        /// Collection of transaction objects registered to the SPI Master
        /// </summary>
        private readonly IDictionary<int, SpiPeripheralSettings> peripherals 
            = new Dictionary<int, SpiPeripheralSettings>();

        /// <summary>
        /// Enables to SPI Master
        /// </summary>
        private readonly SpiInterfaceState interfaceEnabled = SpiInterfaceState.Enable;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SpiMaster" /> class.
        /// </summary>
        public SpiMaster()
        {
            // A caller may replace AddressVector later, for example with an Fx3SpiAddress; every
            // later word is built from whichever vector is current at that time.
            this.AddressVector = new SpiAddress(DefaultAddressOffset);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the address vector for the SPI Master
        /// </summary>
        public SpiAddress AddressVector { get; set; }

        /// <summary>
        /// Enables accessing the SPI Master of the FPGA and its status
        /// </summary>
        public IFpgaRegisterIo RegisterIo { get; set; }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Get the index (i.e. chip select) of the peripheral
        /// </summary>
        /// <param name="peripheralSettings">settings of the peripheral</param>
        /// <returns>chip select index</returns>
        public int GetIndexOf(SpiPeripheralSettings peripheralSettings)
        {
            // Returns -1 when the settings are not registered; Contains relies on the negative
            // value.
            int chipSelectIndex = -1;
            foreach (KeyValuePair<int, SpiPeripheralSettings> entry in this.peripherals)
            {
                // Matching uses Equals, which is reference equality unless SpiPeripheralSettings
                // overrides it, so an equal but separate settings object is not found.
                if (entry.Value.Equals(peripheralSettings))
                {
                    chipSelectIndex = entry.Key;
                    break;
                }
            }

            return chipSelectIndex;
        }

        /// <summary>
        /// Get the peripheral settings at the given index
        /// </summary>
        /// <param name="index">index to access</param>
        /// <returns>Peripheral settings at index</returns>
        public SpiPeripheralSettings GetPeripheralSettings(int index)
        {
            // Returns null instead of throwing for an unregistered or out-of-range index.
            SpiPeripheralSettings settings = null;
            if (this.peripherals.ContainsKey(index))
            {
                settings = this.peripherals[index];
            }

            return settings;
        }

        /// <summary>
        /// Check if the given peripheral settings are already in use.
        /// </summary>
        /// <param name="peripheralSettings">the transaction object to register</param>
        /// <returns><c>True</c> if transaction object is registered</returns>
        public bool Contains(SpiPeripheralSettings peripheralSettings)
        {
            if (this.GetIndexOf(peripheralSettings) < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Registers the given peripheral settings with the requested chip select
        /// </summary>
        /// <param name="index">chip select index</param>
        /// <param name="peripheralSettings">the transaction object to register</param>
        public void RegisterPeripheral(int index, SpiPeripheralSettings peripheralSettings)
        {
            // The index is checked first, so a bad index throws before a null check and nothing is
            // stored.
            this.CheckIndexValidity(index);
            if (peripheralSettings == null)
            {
                throw new ArgumentNullException("peripheralSettings");
            }

            // Register the peripheral
            this.peripherals[index] = peripheralSettings;

            // Update the polarity
            if (peripheralSettings.ChipSelectPolarity == SpiChipSelectPolarity.ActiveHigh)
            {
                // Active-high sets the bit; active-low clears it, so re-registering replaces the
                // old polarity.
                this.chipPolarity = this.SetBit(this.chipPolarity, index);
            }
            else
            {
                this.chipPolarity = this.ClearBit(this.chipPolarity, index);
            }
        }

        /// <summary>
        /// Deregister the peripheral settings with the requested chip select
        /// </summary>
        /// <param name="index">chip select index</param>
        public void DeregisterPeripheral(int index)
        {
            // Deregistering an index that was never registered is allowed and only clears its
            // polarity bit.
            this.CheckIndexValidity(index);
            this.peripherals.Remove(index);
            // Clearing the bit keeps the polarity mask in step with the registered peripherals.
            this.chipPolarity = this.ClearBit(this.chipPolarity, index);
        }

        /// <summary>
        /// Execute the given transaction on the registered peripheral with the chip select at the given index
        /// </summary>
        /// <param name="index">chip select to use</param>
        /// <param name="transactionObject">described transaction to execute</param>
        public void PerformTransaction(int index, SpiTransaction transactionObject)
        {
            // The index is validated before the lookup, so an out-of-range index throws
            // ArgumentOutOfRangeException rather than InvalidOperationException.
            this.CheckIndexValidity(index);

            // Control words are built before the status is polled, so an invalid write length
            // throws before anything is sent to the FPGA.
            if (this.peripherals.ContainsKey(index))
            {
                // Get all control words
                var settingControlWords = this.GetSettingControlWords(index, transactionObject);
              
                // Get the data to write
                var dataToWrite = transactionObject.GetWriteData(this.AddressVector);
                
                // Construct the transaction
                var transaction = this.PrepareTransaction(settingControlWords, dataToWrite);

                // Wait for any transfers if they are still in progress
                if (this.CheckTransferStatus())
                {
                   // Write all control words to the FPGA
                   this.RegisterIo.WriteRegisters(
                        transaction.Select(a => (int)a >> 16).ToArray(transaction.Length),
                        transaction.Select(d => d & 0xFFFF).ToArray(transaction.Length));
                }

                // Wait for transfer to finish
                if (this.CheckTransferStatus())
                {
                    // Perform the read control
                    transactionObject.DoReadControl(this.RegisterIo, this.AddressVector);
                }
            }
            else
            {
                // Nothing is registered at the given index
                throw new InvalidOperationException("index");
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Checks the transfer status of the FPGA and waits until the timeout period before
        /// </summary>
        /// <returns>
        /// <c>True</c> when the transfer finished before the timeout 
        /// Exception when the transfer did not finish before the timeout period
        /// </returns>
        private bool CheckTransferStatus()
        {
            // Reading uses the read flag ORed onto the status address, and only the upper 16 bits
            // go out as the register address; with the default vector this is 0x8203.
            int[] address = new[] { (int)((this.AddressVector.SpiReadBufferConstant | this.AddressVector.SpiXferStatus) >> 16) };

            // Keep track on time
            var stopWatch = Stopwatch.StartNew();
            // The status is read at least once even if the first read takes longer than the
            // timeout.
            do
            {
                // Wait for the FPGA to signal that the previous transfer has finished, by checking the SPI Status register
                var fpgaStatus = this.RegisterIo.ReadRegisters(address);

                // The transfer has finished when the low byte of the status is zero
                if ((fpgaStatus[0] & 0xFF) == 0)
                {
                    // Only the low byte is tested; bits above it do not count as busy.
                    return true;
                }
            }
            while (stopWatch.ElapsedMilliseconds <= TransferTimeout);

            // Timeout transfer did not finish
            throw new TimeoutException("Timed out waiting for previous transaction to finish!");
        }

        /// <summary>
        /// Prepare a arrays containing the control words for the setup of the SPI Transaction
        /// </summary>
        /// <param name="settings">setting control words</param>
        /// <param name="data">data to write</param>
        /// <returns>List of control words</returns>
        private uint[] PrepareTransaction(uint[] settings, uint[] data)
        {
            // One extra slot is kept for the start word, which must come last so every setting and
            // data word reaches the FPGA before the transfer begins.
            uint[] transaction = new uint[settings.Length + data.Length + 1];

            int index = 0;
            for (int i = 0; i < settings.Length; ++i)
            {
                transaction[index++] = settings[i];
            }

            for (int i = 0; i < data.Length; ++i)
            {
                transaction[index++] = data[i];
            }

            // Add the start bit
            transaction[index] = this.AddressVector.SpiTransferStart | 1;

            return transaction;
        }

        /// <summary>
        /// Construct a array containing all control addresses and data to setup the SPI transaction
        /// </summary>
        /// <param name="chipSelectIndex">chip select index of the current transdaction</param>
        /// <param name="transactionObject">Current transaction</param>
        /// <returns>Enumerable containing all setup address and data of the transaction</returns>
        private uint[] GetSettingControlWords(int chipSelectIndex, SpiTransaction transactionObject)
        {
            // Only the bit for this chip select is set, so one peripheral is enabled per
            // transaction, while polarity is sent for all of them.
            uint chipSelect = 0;
            List<uint> controlWords = new List<uint>();

            // Get current transaction object
            var peripheralSettings = this.peripherals[chipSelectIndex];

            // Setup registers bits are sent with 000x xxxx xxxx xxxx address
            controlWords.Add(peripheralSettings.GetPeripheralSettingsControlWord(this.AddressVector) | (uint)this.interfaceEnabled | transactionObject.GetPeripheralSettingBits(this.AddressVector));

            // The settings word ORs the peripheral bits, the enable bit and the read/write mode
            // bits onto one register address, so their bit positions must not overlap.
            chipSelect = this.SetBit(chipSelect, chipSelectIndex);

            // Setup polarity and enable bits are sent with 001x xxxx
            controlWords.Add(this.AddressVector.SpiChipSelectEnable | chipSelect);
            // The full polarity mask is written each time, so the idle level of every registered
            // chip select is kept on each transaction.
            controlWords.Add(this.AddressVector.SpiChipSelectPolarity | this.chipPolarity);

            // Setup the transaction
            // these bits are sent with either 010x xxxx or 011x xxxx
            controlWords.AddRange(transactionObject.GetTransactionControlWords(this.AddressVector));

            // Word order is settings, chip select enable, polarity, then transfer count, delays
            // and byte counts.
            return controlWords.ToArray();
        }

        /// <summary>
        /// Verify the chip select index is valid
        /// </summary>
        /// <param name="index">chip select used</param>
        private void CheckIndexValidity(int index)
        {
            // Only 0 to 15 are valid, which fits the 16-bit data half of the enable and polarity
            // words.
            if (index < ChipSelectStart || index > ChipSelectEnd)
            {
                throw new ArgumentOutOfRangeException("index");
            }
        }

        /// <summary>
        /// Sets a bit of a unsigned integer
        /// </summary>
        /// <param name="number">number to set</param>
        /// <param name="index">bit to set</param>
        /// <returns>number passed in with specified bit set</returns>
        private uint SetBit(uint number, int index)
        {
            // For indexes 0 to 15 the int shift never reaches the sign bit, so the casts lose
            // nothing.
            number = (uint)((int)number | (1 << index));
            return number;
        }

        /// <summary>
        /// Clears a bit of a unsigned integer 
        /// </summary>
        /// <param name="number">integer containing the</param>
        /// <param name="index">bit index to be cleared</param>
        /// <returns>integer with bit specified with index cleared</returns>
        private uint ClearBit(uint number, int index)
        {
            number = (uint)((int)number & ~(1 << index));
            return number;
        }

        #endregion Private Methods
    }

    /// <summary>
    /// Class describing the settings to communicate with a SPI peripheral
    /// </summary>
    internal class SpiPeripheralSettings
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SpiPeripheralSettings" /> class.
        /// </summary>
        public SpiPeripheralSettings()
        {
            this.Connection = SpiConnection.FourWire;
            this.ClockPhase = SpiClockPhase.LeadingEdge;
            this.ClockPolarity = SpiClockPolarity.Low;
            this.ClockMode = SpiClockMode.Burst;
            this.ChipSelectPolarity = SpiChipSelectPolarity.ActiveLow;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the number of serial wires used
        /// </summary>
        public SpiConnection Connection
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the phase of the SPI clock on which SPI data is valid
        /// </summary>
        public SpiClockPhase ClockPhase
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the polarity of the SPI clock
        /// </summary>
        public SpiClockPolarity ClockPolarity
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the sample mode of the SPI interface
        /// </summary>
        public SpiClockMode ClockMode
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the polarity of the chip select
        /// </summary>
        public SpiChipSelectPolarity ChipSelectPolarity
        {
            get; set;
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Get control bits of the peripheral setting
        /// </summary>
        /// <param name="spiAddress">Address vector for the SPI Master registers</param>
        /// <returns>Peripheral settings control word</returns>
        internal uint GetPeripheralSettingsControlWord(SpiAddress spiAddress)
        {
            return spiAddress.SpiRegisterSettings | (uint)this.Connection | (uint)this.ClockMode | (uint)this.ClockPhase | (uint)this.ClockPolarity;
        }

        #endregion
    }

    /// <summary>
    /// Class containing a SPI transactions parameters
    /// </summary>
    internal class SpiTransaction
    {
        #region Fields

        /// <summary>
        /// Length of the transaction control words
        /// </summary>
        private const int TransactionControlWordLength = 8;

        /// <summary>
        /// Describes the transfer of data transmitted to a SPI peripheral
        /// </summary>
        private readonly SpiTransferWriteControl writeTransferControl;

        /// <summary>
        /// Describes the transfer of data received from a SPI peripheral
        /// </summary>
        private readonly SpiTransferReadControl readTransferControl;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SpiTransaction" />.
        /// </summary>
        /// <param name="mode">SPI transmition mode</param>
        public SpiTransaction(SpiMode mode)
        {
            this.readTransferControl = new SpiTransferReadControl(mode);
            this.writeTransferControl = new SpiTransferWriteControl(mode);
            this.TransferCount = 1;
            this.TransferDelay = 1;
            this.ChipSelectCount = 8;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the number of transfers to perform
        /// The number of transfers is truncated at 16-bits (65535)
        /// </summary>
        public uint TransferCount
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the delay that will occur between individual transfers
        /// The transfer delay is truncated at 16-bits (65535)
        /// </summary>
        public uint TransferDelay
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the number of clock cycles the chip select remains active
        /// The chip select count is truncated at 24-bits (16777215)
        /// </summary>
        public uint ChipSelectCount
        {
            get; set;
        }

        /// <summary>
        /// Gets the transfer data words of the transmitted data
        /// </summary>
        public SpiTransferControl WriteTransferControl
        {
            get
            {
                return this.writeTransferControl;
            }
        }

        /// <summary>
        /// Gets the transfer control words of the received data
        /// </summary>
        public SpiTransferControl ReadTransferControl
        {
            get
            {
                return this.readTransferControl;
            }
        }
        #endregion Properties
 
        #region Public Methods

        /// <summary>
        /// Sets the write data.
        /// </summary>
        /// <param name="writeData">Write data containing bytes to write</param>
        public void SetWriteData(byte[] writeData)
        {
            if (writeData == null)
            {
                throw new ArgumentNullException("writeData");
            }

            this.writeTransferControl.SetWriteData(writeData);
        }

        /// <summary>
        /// Gets the read data of the transaction
        /// </summary>
        /// <returns>Read data</returns>
        public byte[] GetReadData()
        {
            return this.readTransferControl.GetReadData();
        }

        #endregion Public Methods
        
        #region Internal Methods

        /// <summary>
        /// Gets the control words of the transaction
        /// </summary>
        /// <param name="spiAddress">SPI address vector</param>
        /// <returns>Control words</returns>
        internal uint[] GetTransactionControlWords(SpiAddress spiAddress)
        {
            // Eight slots match four fixed words plus two write words and two read words; changing
            // either transfer control's word count would overflow or leave empty slots.
            uint[] controlWords = new uint[TransactionControlWordLength];
            int index = 0;
            uint[] controlWordsPeripheral;
            // TransferCount and TransferDelay are truncated to 16 bits, so they stay out of the
            // address bits.
            controlWords[index++] = spiAddress.SpiTransferCount | (this.TransferCount & 0xffff);
            controlWords[index++] = spiAddress.SpiTransferDelay | (this.TransferDelay & 0xffff);
            // This check applies only to an Fx3SpiAddress, whose MSB register shares its address
            // with the scratch register.
            if (this.ChipSelectCount > 65535 && spiAddress is Fx3SpiAddress)
            {
                throw new InvalidOperationException(string.Format("The {0} must be less than {1}", "ChipSelectCount", 65535));
            }

            // The 24-bit count is split in two; for 0x012345 the low word carries 0x2345 and the
            // MSB word carries 0x0001.
            controlWords[index++] = spiAddress.SpiChipSelectCount | this.ChipSelectCount & 0xffff;
            controlWords[index++] = spiAddress.SpiChipSelectCountMsb | this.ChipSelectCount >> 16 & 0xffff;
            controlWordsPeripheral = this.writeTransferControl.GetTransferControlWords(spiAddress);
            for (int i = 0; i < controlWordsPeripheral.Length; i++)
            {
                controlWords[index++] = controlWordsPeripheral[i];
            }

            controlWordsPeripheral = this.readTransferControl.GetTransferControlWords(spiAddress);
            for (int i = 0; i < controlWordsPeripheral.Length; i++)
            {
                controlWords[index++] = controlWordsPeripheral[i];
            }

            return controlWords;
        }

        /// <summary>
        /// Gets the transfer control bits of the transfer controls
        /// </summary>
        /// <param name="spiAddress">SPI address vector</param>
        /// <returns>Combined setting control bits</returns>
        internal uint GetPeripheralSettingBits(SpiAddress spiAddress)
        {
            // Both results include SpiRegisterSettings, so ORing them keeps the one settings
            // address and merges bits 0 to 3.
            return this.writeTransferControl.GetControlBits(spiAddress) | this.readTransferControl.GetControlBits(spiAddress);
        }

        /// <summary>
        /// Get the data to write in an array of 32-bit values containing an address and a 16-bit data word each 
        /// </summary>
        /// <param name="spiAddress">spi address vector of the transaction</param>
        /// <returns>data words to write</returns>
        internal uint[] GetWriteData(SpiAddress spiAddress)
        {
            // Data length comes from ByteCount times TransferCount, so both must be set before the
            // transaction runs.
            return this.writeTransferControl.GetWriteData(this.TransferCount, spiAddress);
        }

        /// <summary>
        /// Executes the read control
        /// </summary>
        /// <param name="fpgaControl">Register input/output interface</param>
        /// <param name="spiAddress">SPI address vector</param>
        internal void DoReadControl(IFpgaRegisterIo fpgaControl, SpiAddress spiAddress)
        {
            // Reads go to the buffer address with the read flag set; TransferCount times ByteCount
            // decides how many bytes are taken.
            readTransferControl.DoReadControl(fpgaControl, spiAddress.SpiReadBufferConstant | spiAddress.SpiReadBuffer, this.TransferCount);
        }

        /// <summary>
        /// Executes the read status check
        /// </summary>
        /// <param name="fpgaControl">Register input/output interface</param>
        /// <param name="spiAddress">SPI address vector</param>
        internal void DoReadXferStatus(IFpgaRegisterIo fpgaControl, SpiAddress spiAddress)
        {
            // Passing a count of 1 reads ByteCount bytes from the status address into the read
            // data, replacing any earlier read result.
            this.readTransferControl.DoReadControl(fpgaControl, spiAddress.SpiReadBufferConstant | spiAddress.SpiXferStatus, 1);
        }
        #endregion Internal Methods
    }

    /// <summary>
    /// Base class of transfering words between FPGA and peripheral
    /// </summary>
    internal abstract class SpiTransferControl
    {
        #region Fields

        /// <summary>
        /// Byte lookup table
        /// </summary>
        private static byte[] lookUpReversed;

        #endregion Fields

        #region Constructors
        
        /// <summary>
        /// Static constructor of SpiTransferControl class
        /// </summary>
        static SpiTransferControl()
        {
            // The table is filled once per process, before any instance is used.
            InitLookupReversed();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpiTransferControl"/> class.
        /// </summary>
        /// <param name="mode">SPI transmition mode</param>
        protected SpiTransferControl(SpiMode mode)
        {
            // Both counts start at zero, so a new transaction reads and writes nothing until
            // ByteCount is set.
            this.Mode = mode;
            this.DelayCount = 0;
            this.ByteCount = 0;
            this.ByteFirst = SpiByteFirst.Msb;
        }

        #endregion Constructors
 
        #region Properties
        
        /// <summary>
        /// Gets the SPI transfer mode
        /// </summary>
        public SpiMode Mode { get; private set; }

        /// <summary>
        /// Gets or sets the delay between each transmitted/received word
        /// </summary>
        public uint DelayCount { get; set; }

        /// <summary>
        /// Gets or sets the number of bytes that should be transmitted/received
        /// </summary>
        public uint ByteCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether SPI transmits/received LSB or MSB first
        /// </summary>
        public SpiByteFirst ByteFirst { get; set; }

        /// <summary>
        /// Gets or sets the bit locations in the control word
        /// </summary>
        protected int ModeBit { get; set; }

        /// <summary>
        /// Gets or sets the bit locations in the control word
        /// </summary>
        protected int ByteBit { get; set; }

        #endregion Properties
        
        #region Public Methods

        /// <summary>
        /// Get the control words that will setup the SPI transfer
        /// </summary>
        /// <param name="spiAddress">Address vector for the SPI data registers</param>
        /// <returns><see cref="uint"/> array containing the control words</returns>
        internal abstract uint[] GetTransferControlWords(SpiAddress spiAddress);

        /// <summary>
        /// Get the control word of the transmit mode
        /// </summary>
        /// <param name="spiAddress">The SPI addresses used</param>
        /// <returns>Control words</returns>
        internal uint GetControlBits(SpiAddress spiAddress)
        {
            // The read and write controls use separate bits, 0 and 1 for read and 2 and 3 for
            // write, so both can share one settings word.
            uint mode = 0, byteFirst = 0;

            if (this.Mode == SpiMode.Fifo)
            {
                mode |= (uint)(1 << this.ModeBit);
            }

            // The bit is set for MSB first and left clear for LSB first.
            if (this.ByteFirst == SpiByteFirst.Msb)
            {
                byteFirst |= (uint)(1 << this.ByteBit);
            }

            return spiAddress.SpiRegisterSettings | byteFirst | mode;      
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Lookup transform for bit reversal
        /// </summary>
        /// <param name="toReverse">Byte to reverse the bits of</param>
        /// <returns>byte with reversed bits</returns>
        protected byte LookupReversed(byte toReverse)
        {
            return lookUpReversed[toReverse];
        }
        #endregion Protected Methods
 
        #region Private Methods
        /// <summary>
        /// Reverse the order of bits in a byte
        /// </summary>
        /// <param name="b">byte containing bits to reverse</param>
        /// <returns>byte with bits reversed</returns>
        private static byte ReverseBits(byte b)
        {
            // This multiply, mask and modulo sequence reverses the 8 bits; for example 0x01
            // becomes 0x80 and 0x0F becomes 0xF0.
            return (byte)((b * 0x0202020202UL & 0x010884422010UL) % 1023);
        }
        
        /// <summary>
        /// Populates the lookup table with reversed byte values
        /// </summary>
        private static void InitLookupReversed()
        {
            // 256 entries cover every byte value, so any byte indexes the table without a range
            // check.
            lookUpReversed = new byte[255 + 1];
            for (int pos = 0; pos <= byte.MaxValue; pos++)
            {
                lookUpReversed[pos] = ReverseBits((byte)pos);
            }
        }
        #endregion Private Methods
    }

    /// <summary>
    /// Describes the transfer of data from peripheral to receive buffer
    /// </summary>
    internal class SpiTransferReadControl : SpiTransferControl
    {
        #region Fields

        /// <summary>
        /// Location of the mode bit in the register
        /// </summary>
        private const int ModeConstant = 1;

        /// <summary>
        /// Location of the byte-first bit in the register
        /// </summary>
        private const int ByteConstant = 0;

        /// <summary>
        /// Read data byte array.
        /// </summary>
        private byte[] readData = new byte[0];

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SpiTransferReadControl"/> class.
        /// </summary>
        /// <param name="mode">SPI transmition mode</param>
        internal SpiTransferReadControl(SpiMode mode) : base(mode)
        {
            this.ModeBit = ModeConstant;
            this.ByteBit = ByteConstant;
        }
        #endregion Constructors

        #region Internal Methods

        /// <summary>
        /// Get the control words that will setup the SPI read control
        /// </summary>
        /// <param name="spiAddress">Address vector for the SPI data registers</param>
        /// <returns><see cref="uint"/> array containing the control words</returns>
        internal override uint[] GetTransferControlWords(SpiAddress spiAddress)
        {
            // DelayCount and ByteCount are ORed into the low half unmasked, so values above 0xFFFF
            // change the address bits.
            return new[] { spiAddress.SpiReadDelayCount | this.DelayCount, spiAddress.SpiReadByteCount | this.ByteCount };
        }

        /// <summary>
        /// Gets read data that was received by the SPI peripheral
        /// </summary>
        /// <returns><see cref="byte"/> array containing the received data</returns>
        internal byte[] GetReadData()
        {
            return this.readData;
        }

        /// <summary>
        /// Performs the read of the received data from the FPGA read buffer.
        /// </summary>
        /// <param name="registerIo">IO register to read from</param>
        /// <param name="spiReadAddress">Address vector of the read data buffer</param>
        /// <param name="transferCount">The transfer count</param>
        internal void DoReadControl(IFpgaRegisterIo registerIo, uint spiReadAddress, uint transferCount)
        {
            // The product is cast to int, so a very large ByteCount times TransferCount can wrap
            // to negative and skip the read.
            var readBytesExpected = (int)(this.ByteCount * transferCount);
            if (readBytesExpected > 0)
            {
                // Each register read returns 16 bits of data, so 5 bytes need 3 reads of the same
                // FIFO address, the last holding one byte in its high half.
                uint readAddress = spiReadAddress >> 16;
                int[] readAddresses = new int[(int)Math.Ceiling(readBytesExpected / (double)sizeof(ushort))];
                // Every entry repeats one address because the buffer is a FIFO; caching must not
                // be enabled during this read or repeats can come from the cache.
                readAddresses.Fill((int)readAddress, 0);
                var fpgaReadData = registerIo.ReadRegisters(readAddresses);
                this.SetReadData(fpgaReadData, readBytesExpected);
            }
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Writes read data into the read data array
        /// </summary>
        /// <param name="fpgaReadData">read data from register as unsigned int 32</param>
        /// <param name="readByteLength">length of readable data</param>
        private void SetReadData(uint[] fpgaReadData, int readByteLength)
        {
            // The result length is exact; the unused low byte of an odd last word is dropped.
            byte[] data = new byte[readByteLength];
            
            int n = 0;
            int index = 0;

            // An empty read result clears the earlier read data.
            if (fpgaReadData.Length == 0)
            {
                this.readData = new byte[0];
                return;
            }

            // if a read is triggered as byte first we need to look up and reverse the bits of each byte
            if (ByteFirst == SpiByteFirst.Msb)
            {
                // Write each value using high and low byte
                while (index < (readByteLength & ~1)) // if odd data length round it down to even
                {
                    // The high byte of each 16-bit word is the first byte received.
                    data[index++] = (byte)(fpgaReadData[n] >> 8);
                    data[index++] = (byte)(fpgaReadData[n++]); 
                }

                // If odd data length set read buffer overflow to hi byte
                if ((readByteLength & 1) != 0)
                {
                    // For odd lengths only the high byte of the last word holds data.
                    data[index] = (byte)(fpgaReadData[n] >> 8);
                }
               
                 // Flip endianess for multibyte words
                if (this.ByteCount > 1)
                {
                    // Each ByteCount group is reversed; with ByteCount 2 and bytes A B C D the
                    // result is B A D C. This assumes readByteLength is a multiple of ByteCount,
                    // which holds since it is ByteCount times the transfer count.
                    for (index = 0; index < readByteLength; index += (int)this.ByteCount)
                    {
                        Array.Reverse(data, index, (int)this.ByteCount);
                    }
                }
            }
            else
            {
                // Each byte has to be reversed when first is LSB
                while (index < (readByteLength & ~1)) // if odd data length round it down to even
                {
                    // In LSB-first mode the bits of each byte are mirrored, but byte order within
                    // multi-byte words is not reversed as it is in MSB mode.
                    data[index++] = LookupReversed((byte)(fpgaReadData[n] >> 8)); // high byte
                    data[index++] = LookupReversed((byte)(fpgaReadData[n++])); // low byte
                }

                if ((readByteLength & 1) != 0)
                {
                    data[index] = LookupReversed((byte)(fpgaReadData[n] >> 8)); // high byte to read buffer overflow
                }
            }

            this.readData = data;
        }

        #endregion Private Methods
    }

    /// <summary>
    /// Describes the transfer of data from transmit buffer to peripheral
    /// </summary>
    internal class SpiTransferWriteControl : SpiTransferControl
    {
        #region Fields

        /// <summary>
        /// Location of the mode bit in the register
        /// </summary>
        private const int ModeConstant = 3;

        /// <summary>
        /// Location of the byte-first bit in the register
        /// </summary>
        private const int ByteConstant = 2;

        /// <summary>
        /// Data to write in the SPI transfer.
        /// </summary>
        private byte[] writeData;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SpiTransferWriteControl"/> class.
        /// </summary>
        /// <param name="mode">SPI transmition mode</param>
        internal SpiTransferWriteControl(SpiMode mode) : base(mode)
        {
            // Write controls use bits 2 and 3, so they do not clash with the read bits 0 and 1 in
            // the shared settings word.
            this.ModeBit = ModeConstant;
            this.ByteBit = ByteConstant;
            // Starts empty so a zero-length write passes the length check without SetWriteData.
            this.writeData = new byte[0];
        }
        #endregion Constructors
 
        #region Internal Methods

        /// <summary>
        /// Get the control words that will setup the SPI write control
        /// </summary>
        /// <param name="spiAddress">Address vector for the SPI data registers</param>
        /// <returns><see cref="uint"/> array containing the control words</returns>
        internal override uint[] GetTransferControlWords(SpiAddress spiAddress)
        {
            return new[]
            {
                spiAddress.SpiWriteDelayCount | this.DelayCount,
                spiAddress.SpiWriteByteCount | this.ByteCount
            };
        }

        /// <summary>
        /// Sets the write data
        /// </summary>
        /// <param name="writeDataArray">writeData data</param>
        internal void SetWriteData(byte[] writeDataArray)
        {
            // The array is kept by reference, so changing it later changes what the next
            // transaction sends.
            this.writeData = writeDataArray;
        }

        /// <summary>
        /// Gets the write data as a unsigned int 32 array.
        /// </summary>
        /// <param name="transferCount">The transfer count.</param>
        /// <param name="spiAddress">current address vector</param>
        /// <returns>array of unsigned int 32 bit values with 16 bit words representing the data to be written to the peripheral</returns>
        internal uint[] GetWriteData(uint transferCount, SpiAddress spiAddress)
        {
            // Extra bytes in writeData beyond ByteCount times TransferCount are ignored; fewer
            // bytes throw.
            uint[] dataToWrite = new uint[0];
            uint length = this.ByteCount * transferCount;
            int index = 0;
            int inner = 0;
            int outerLoop = 0;
          
            if (length > this.writeData.Length)
            {
                throw new InvalidOperationException(
                    @"Write byte count does not match given transfer count times the number of bytes to write per transfer.");
            }

            // The FIFO address in the upper bits also marks a slot as half filled; the test
            // against it only works if its bits are never all zero.
            uint constant = spiAddress.SpiWriteBufferWriteData;

            // Allocate the length of actual bytes + 1 if length is odd 
            dataToWrite = new uint[(int)Math.Ceiling(this.ByteCount * transferCount / (double)sizeof(ushort))];

            if (this.ByteFirst == SpiByteFirst.Msb)
            {
                // The first bit is the MSB
                // If bytes are transmitted/received from MSB first we can not lookuptransform for mirrored bits.
                for (; index < length && index < this.writeData.Length; index += (int)ByteCount)
                {
                    // The bytes of each transfer are sent in reverse order
                    for (inner = index + (int)ByteCount - 1; inner >= index; --inner)
                    {
                        // If this is the first half of the 32 bit set the constant
                        if ((dataToWrite[outerLoop] & constant) == 0)
                        {
                            // The last byte of each transfer goes out first; for ByteCount 2 and
                            // bytes A B, the word is B in the high byte and A in the low byte.
                            dataToWrite[outerLoop] = (uint)(this.writeData[inner] << 8) | constant;
                        }
                        else
                        {
                            // if this is the second half of the 32 bit 
                            dataToWrite[outerLoop] = dataToWrite[outerLoop] | this.writeData[inner];
                            // A word is finished only after its low byte is filled; an odd total
                            // leaves the last word with just the high byte set.
                            outerLoop++;
                        }
                    }
                }
            }
            else
            {
                // Pairs are packed first and a trailing odd byte is handled after the loop.
                length &= ~(uint)1; // round down to even

                // Transmit with LSB first we can use the LookupReversed for each byte
                for (index = 0; index < length; index += 2)
                {
                    if ((dataToWrite[outerLoop] & constant) == 0)
                    {
                        // Each byte is bit-mirrored so that an MSB-first shifter sends it LSB
                        // first; here the byte order within each transfer is kept.
                        dataToWrite[outerLoop] = (uint)(this.LookupReversed(this.writeData[index]) << 8) 
                            | this.LookupReversed(this.writeData[index + 1]) | constant;
                        outerLoop++;
                    }
                }

                if (((this.ByteCount * transferCount) & 1) != 0)
                {
                    // Only the high byte of the last word carries data; the low byte stays zero.
                    dataToWrite[outerLoop] = (uint)(this.LookupReversed(this.writeData[index]) << 8) | constant;
                }
            }

            return dataToWrite;
        }
    
        #endregion Internal Methods
    }
}
