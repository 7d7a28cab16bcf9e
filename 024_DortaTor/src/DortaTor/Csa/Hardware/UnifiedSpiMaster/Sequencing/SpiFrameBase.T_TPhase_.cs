/*
 * Adds a generic, self-typed layer over the non-generic frame. T is the concrete frame type, so
 * each setup method can return the frame as T for chaining, and TPhase is the phase type that
 * frame exposes. Clock phase and polarity are read from and written to the two-bit spi_mode
 * section. The sealed DoGet* overrides route the non-generic phase accessors to the typed ones.
 */
using System;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Sequencing
{
    public abstract class SpiFrameBase<T, TPhase> : SpiFrameBase, ISpiFrame<T, TPhase>
        where T : SpiFrameBase<T, TPhase>
        where TPhase : ISpiFramePhase
    {
        public override ClockPhase Phase
        {
            // Bit 0 of spi_mode is the clock phase and bit 1 the polarity; e.g. trailing edge with
            // high polarity encodes as 1 | 2 = 3.
            get { return (this[SpiFrameBase.spi_mode] & 0x01) == 0 ? ClockPhase.LeadingEdge : ClockPhase.TrailingEdge; }
        }

        public override ClockPolarity Polarity
        {
            get { return (this[SpiFrameBase.spi_mode] & 0x02) == 0 ? ClockPolarity.Low : ClockPolarity.High; }
        }

        public abstract TPhase AddressPhase { get; }

        public abstract TPhase CommandPhase { get; }

        public abstract TPhase DummyPhase { get; }

        public abstract TPhase DataPhase { get; }

        public virtual T SetupSpi(int csIndex, ClockPhase phase, ClockPolarity polarity)
        {
            // chip_select_encoded is 3 bits wide, so 0..7 is its full range.
            csIndex.AssertInRange(0, 0x7, nameof(csIndex));

            this.CSIndex = csIndex;

            int spi_mode = phase == ClockPhase.TrailingEdge ? 1 : 0;
            spi_mode |= polarity == ClockPolarity.High ? 2 : 0;
            this[SpiFrameBase.spi_mode] = spi_mode;

            return (T)this;
        }

        public abstract T SetupAddressPhase(Byte[] address, int byteCount);

        public abstract T SetupCommandPhase(Byte[] command, int byteCount);

        public abstract T SetupDummyPhase(int byteCount);

        public abstract T SetupDataPhase(int byteCount);

        /// <summary>
        /// This overload leaves EnableSclksAfterFrame and WaitTxValid as they were.
        /// </summary>
        public virtual T Setup(bool isRead, bool isLast)
        {
            this.IsRead = isRead;
            this.IsLast = isLast;

            return (T)this;
        }

        public virtual T Setup(bool isRead, bool isLast, bool enableSclksAfterFrame, bool waitTxValid = false)
        {
            this.IsRead = isRead;
            this.IsLast = isLast;
            this.EnableSclksAfterFrame = enableSclksAfterFrame;
            this.WaitTxValid = waitTxValid;

            return (T)this;
        }

        /// <summary>
        /// These bridge the typed phase properties to the base class's non-generic ISpiFrame phase
        /// accessors.
        /// </summary>
        protected sealed override ISpiFramePhase DoGetAddressPhase() { return this.AddressPhase; }
        protected sealed override ISpiFramePhase DoGetCommandPhase() { return this.CommandPhase; }
        protected sealed override ISpiFramePhase DoGetDummyPhase() { return this.DummyPhase; }
        protected sealed override ISpiFramePhase DoGetDataPhase() { return this.DataPhase; }
    }
}
