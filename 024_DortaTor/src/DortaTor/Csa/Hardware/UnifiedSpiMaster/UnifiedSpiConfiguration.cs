/*
 * Settings object for the unified SPI master: every member is a public auto-property with no
 * validation. DisplayName labels come from System.ComponentModel, and DisplayOrder numbers them 0
 * to 11.
 */
using System;
using DortaTor.Csa.Attributes;
using System.ComponentModel;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster
{
    public class UnifiedSpiConfiguration : IUnifiedSpiConfiguration
    {
        /// <summary>
        /// CsIndex carries no display attributes, unlike CsIndexes, which follows it.
        /// </summary>
        public Int32 CsIndex { get; set; }
        /// <summary>
        /// ArrayConverter lets component-model editors expand the array into its individual
        /// elements.
        /// </summary>
        [DisplayName("Chip Select Index"), DisplayOrder(0), TypeConverter(typeof(ArrayConverter))]
        public Int32[] CsIndexes { get; set; }
        [DisplayName("SPI Clock Rate (Hz)"), DisplayOrder(1), Unit("Hz")]
        public Double SpiClockRateHz { get; set; }
        [DisplayName("Continuous Clock Enabled"), DisplayOrder(2)]
        public Boolean ContinuousClockEnable { get; set; }
        [DisplayName("Mosi line behaviour"), DisplayOrder(3)]
        public MosiControl MOSIControl { get; set; }
        [DisplayName("RALDAREN SPI Read Bit Enable"), DisplayOrder(4)]
        public Boolean RaldarenSpiReadBitEnable { get; set; }
        [DisplayName("Clock Polarity"), DisplayOrder(5)]
        public ClockPolarity Cpol { get; set; }
        [DisplayName("Clock Phase"), DisplayOrder(6)]
        public ClockPhase Cpha { get; set; }
        [DisplayName("Wire mode"), DisplayOrder(7)]
        public WireMode WireMode { get; set; }
        [DisplayName("Write Bytes Per Transfer"), DisplayOrder(8)]
        public Int32 WriteBytesPerTransfer { get; set; }
        [DisplayName("Read bytes per transfer"), DisplayOrder(9)]
        public Int32 ReadBytesPerTransfer { get; set; }
        [DisplayName("Idle cycles per transfer"), DisplayOrder(10)]
        public Int32 IdleCyclesPerTransfer { get; set; }
        [DisplayName("Reverse bytes in word"), DisplayOrder(11)]
        public Boolean ReverseWordBytes { get; set; }
    }
}
