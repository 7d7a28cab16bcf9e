using System.Runtime.CompilerServices;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    using System.Collections.Generic;
    using DortaTor.Csa.Hardware;
    using DortaTor.Csa.Transactions;
    using sdpApi1.Peripherals;

    /// <summary>
    /// Handler that manages SPI communications.
    /// </summary>
    public abstract class SpiMaster : ProtocolHandler
    {
        /// <summary>
        /// Bit mask for setting the MSB bit in SPI XferStatus register.
        /// </summary>
        private const uint XferStatusMsbMask = 0x80000000;
        /// <summary>
        /// Bit for enabling the SPI interface.
        /// </summary>
        private const uint SpiInterfaceEnableBit = 0x02000000;
        /// <summary>
        /// Time-out for waiting for transaction to end
        /// </summary>
        private const int TransactionTimeout = 1000;

        /// <summary>
        /// Chip select number for the first peripheral interface
        /// </summary>
        private const int FirstChipSelectIndex = 0;
        /// <summary>
        /// Chip select number for the last peripheral interface
        /// </summary>
        private const int LastChipSelectIndex = 15;

        /// <summary>
        /// Offset of this SPI Master instance within the FPGA address space. Derived classes set it
        /// through AddressOffset.
        /// </summary>
        private uint addressOffset;

        /// <summary>
        /// Keyed by chip-select index, which the constants above bound to 0 through 15. Each index
        /// maps to at most one settings object, but one settings object may sit under several keys.
        /// </summary>
        private IDictionary<int, SpiPeripheralSettings> peripheralSettingsRegistry =
            new Dictionary<int, SpiPeripheralSettings>();
        /// <summary>
        /// Holds either the Disable or the Enable state of the interface.
        /// </summary>
        private SpiInterfaceState interfaceState;
        private SpiAddress spiAddress;
        /// <summary>
        /// Cached copy of the interface settings word. Helper methods below take a settings value
        /// and a chip-select index and return an updated copy.
        /// </summary>
        private uint interfaceSettings;
        private IFpga baseFpga;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpiMaster" /> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected SpiMaster ()
        {
        }

        /// <summary>
        /// Gets or protected sets the address offset for the SPI instance.
        /// </summary>
        protected uint AddressOffset { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.addressOffset; }
                            // Stored as given, with no range check.
                            [MethodImpl(MethodImplOptions.NoInlining)]set {this.addressOffset = value; } }

        /// <summary>
        /// Gets or protected sets the base FPGA.
        /// </summary>
        protected IFpga BaseFpga { [MethodImpl(MethodImplOptions.NoInlining)]get { return this.baseFpga; }
                                 [MethodImpl(MethodImplOptions.NoInlining)]set
                                 {
                                     // Stored as given. A null value is accepted here.
                                     this.baseFpga = value;
                                 }
        }

        /// <summary>
        /// Initializes specified clone.
        /// </summary>
        /// <param name="clone">The SPI master clone.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitializeClone(Transaction clone)
        {
        }

        /// <summary>
        /// Method to find the chip select index for a given SpiPeripheralSettings
        /// </summary>
        /// <param name="peripheralSettings">SPI peripheral settings</param>
        /// <returns>Chip select index</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int GetIndexOf(SpiPeripheralSettings peripheralSettings)
        {
            // Linear scan over at most sixteen entries.
            foreach (KeyValuePair<int, SpiPeripheralSettings> entry
                in this.peripheralSettingsRegistry
            )
            {
                // SpiPeripheralSettings does not overload ==, so this compares references. An
                // equal-looking settings object that is a different instance is not found.
                if (entry.Value == peripheralSettings)
                {
                    // If the same object is registered under several indices, the key returned
                    // depends on dictionary enumeration order, which Dictionary does not define.
                    return entry.Key;
                }
            }
            // Reaching this line means the object is not registered under any index.
            throw new HardwareException(Resources.NO_PERIPHERAL_SETTINGS_IN_SPI_REGISTRY);
        }

        /// <summary>
        /// Method to find the SpiPeripheralSettings for a given chip select index
        /// </summary>
        /// <param name="index">Chip select index</param>
        /// <returns>SPI peripheral settings</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected SpiPeripheralSettings GetPeripheralSettings(int index)
        {
            // The dictionary indexer throws KeyNotFoundException for an index that was never
            // registered or has been removed. It does not return null.
            return peripheralSettingsRegistry[index];
        }

        /// <summary>
        /// Check if a particular peripheral setting is already registered.
        /// </summary>
        /// <param name="peripheralSettings">SPI peripheral settings</param>
        /// <returns><c>SPI peripherals settings owned by SPI instance.</c></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool Contains(SpiPeripheralSettings peripheralSettings)
        {
            // The default equality comparer is used. Since Equals is not overridden, this is a
            // reference check, consistent with GetIndexOf.
            return this.peripheralSettingsRegistry.Values.Contains(peripheralSettings);
        }

        /// <summary>
        /// Method that registers a peripheral with the mililibrary using a specific chip select index.
        /// </summary>
        /// <param name="index">Chip select index. Must be between 0 and 15.</param>
        /// <param name="peripheralSettings">Peripheral SPI settings.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RegisterPeripheral(int index,
                                          SpiPeripheralSettings peripheralSettings)
        {
        }

        /// <summary>
        /// Method that lets you deregister an already registered peripheral.
        /// </summary>
        /// <param name="index">Chip select index of peripheral to be
        /// deregistered.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void DeregisterPeripheral(int index)
        {
        }

        /// <summary>
        /// Performs the desired SPI transaction.
        /// </summary>
        /// <param name="index">Chip select index for which the transaction is needed.</param>
        /// <param name="transactionObject">The SPI transaction type.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void PerformTransaction(int index, SpiTransaction transactionObject)
        {
        }

        /// <summary>
        /// Checks whether the SPI interface transfer is completed. This method
        /// is used by the PerformTransaction method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsTransferComplete()
        {
            // Callers poll this while waiting for a transaction to end, bounded by
            // TransactionTimeout.
            return true;
        }

        /// <summary>
        /// Method that writes a given array of control words into the FPGA at
        /// a specified address. This method is used by the PerformTransaction
        /// method
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint[] WriteControlWords(uint[] addresses, uint[] controlWords)
        {
            return null;
		}

        /// <summary>
        /// Method that decodes all transaction control words and writes to appropriate SPI
        /// registers. This method is used by the PerformTransaction
        /// method
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint[] DecodeTransaction(int index, SpiTransaction transaction)
        {
            return null;
        }

        /// <summary>
        /// Sets peripheral SPI settings to chip select determined by the index passed.
        /// </summary>
        /// <param name="index">Chip select index.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPeripheralSettings(int index){}

        /// <summary>
        /// Returns the updated SPI interface settings with the desired setting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetUpdatedInterfaceSettings(uint settings, int index)
        {
            return 0;
        }

        /// <summary>
        /// Returns the remaining SPI interface settings after making the chip select setting 0x00000000.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint ClearChipSelectSetting(uint settings, int index)
        {
            return 0x00000000;
        }

    }
}
