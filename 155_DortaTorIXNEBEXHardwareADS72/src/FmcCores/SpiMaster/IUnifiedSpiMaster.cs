namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.SpiMaster
{
    public interface IUnifiedSpiMaster {
        /// <summary>
        /// Max buffer size supported by this SPI master
        /// </summary>
        int MaxBufferSize { get; }

        /// <summary>
        /// Device clock of the SPI Master
        /// </summary>
        double DeviceSystemClockHz { get; set; }

        /// <summary>
        /// Configure SPI master
        /// </summary>
        /// <param name="config">SPI Configuraitons</param>
        void Configure(UnifiedSpiConfiguration config);

        /// <summary>
        /// Clean up transactions
        /// </summary>
        /// <param name="config">SPI Configuraitons</param>
        void CleanUp(UnifiedSpiConfiguration config);

        /// <summary>
        /// SPI write
        /// The whole buffer is packed as one transaction 
        /// </summary>
        /// <param name="address">SPI Write address buffer</param>
        /// <param name="writeData">SPI write data buffer</param>
        void Write(byte[] address, byte[] writeData);

        /// <summary>
        /// SPI read 
        /// The whole buffer is packed as one transaction 
        /// </summary>
        /// <param name="address">SPI Write address buffer</param>
        /// <param name="bytesPerReadWord">SPI read size in bytes</param>
        /// <param name="readData">SPI read back data buffer</param>
        void Read(byte[] address, int bytesPerReadWord, out byte[] readData);

        /// <summary>
        /// SPI Write and Load with data
        /// The whole buffer is packed as one transaction
        /// </summary>
        /// <param name="address">SPI Write address buffer</param>
        /// <param name="writeData">SPI write data buffer</param>
        /// <param name="readData">SPI read back data buffer</param>
         void WriteRead(byte[] address, byte[] writeData, out byte[] readData);
    }
}
