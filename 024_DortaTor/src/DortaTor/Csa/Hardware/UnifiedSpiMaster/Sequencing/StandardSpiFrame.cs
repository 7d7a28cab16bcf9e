using DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing;
using System;
using System.Numerics;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Sequencing
{
    using static SpiFrameBase;

    /// <summary>
    /// Class representing a standard SPI frame.
    /// </summary>
    public class StandardSpiFrame : SpiFrameBase<StandardSpiFrame, IStandardSpiFramePhase>, IStandardSpiFrame<StandardSpiFrame>
    {
        private StandardSpiFramePhase addressPhase;
        private StandardSpiFramePhase commandPhase;
        private StandardSpiFramePhase dummyPhase;
        private StandardSpiFramePhase dataPhase;

        /// <summary>
        /// Instantiates a new StandardSpiFrame object.
        /// </summary>
        public StandardSpiFrame()
        {
            // Set before the phases are built, so the frame is marked standard before any of its
            // bits are written.
            this.IsStandard = true;

            // Each phase is a view over the frame's own bit fields, given by the BitSection values
            // from SpiFrameBase; the phases hold no bits of their own.
            this.addressPhase = new StandardSpiFramePhase(this, addr_phs_en, addr_phs_length, addr_phs_full_duplex);
            this.commandPhase = new StandardSpiFramePhase(this, cmd_phs_en, cmd_phs_length, cmd_phs_full_duplex);
            this.dummyPhase = new StandardSpiFramePhase(this, dummy_phs_en, dummy_phs_length, dummy_phs_full_duplex);
            this.dataPhase = new StandardSpiFramePhase(this, data_phs_en, data_phs_length, data_phs_full_duplex);
        }

        /// <summary>
        /// Gets the address phase.
        /// </summary>
        public override IStandardSpiFramePhase AddressPhase => this.addressPhase;

        /// <summary>
        /// Gets the command phase.
        /// </summary>
        public override IStandardSpiFramePhase CommandPhase => this.commandPhase;

        /// <summary>
        /// Gets the dummy phase.
        /// </summary>
        public override IStandardSpiFramePhase DummyPhase => this.dummyPhase;

        /// <summary>
        /// Sets up the address phase, if any.
        /// </summary>
        /// <param name="address">The address data to transmit.</param>
        /// <param name="byteCount">The number of bytes of address to transmit, e.g. <c>0</c> to <c>4</c> inclusively. If <c>0</c>, address is ignored.</param>
        public override StandardSpiFrame SetupAddressPhase(byte[] address, int byteCount) => this.SetupAddressPhase(address, byteCount, read: false);

        /// <summary>
        /// Sets up the address phase, if any.
        /// </summary>
        /// <param name="address">The address data to transmit.</param>
        /// <param name="byteCount">The number of bytes of address to transmit, e.g. <c>0</c> to <c>4</c> inclusively. If <c>0</c>, address is ignored.</param>
        /// <param name="read">The indication as to whether the address phase is a read phase or not. Must be <c>false</c> if <paramref name="byteCount" /> is <c>0</c>.</param>
        public StandardSpiFrame SetupAddressPhase(byte[] address, int byteCount, bool read)
        {
            address.AssertNotNull(nameof(address));
            // Limited to 0 to 4, so an address can span at most four bytes.
            byteCount.AssertInRange(0, 4, nameof(byteCount));

            // The address bytes are stored even when byteCount is 0, though the phase is then
            // disabled.
            this.SetAddressData(address);
            return this.SetupPhase(this.addressPhase, byteCount, read);
        }

        /// <summary>
        /// Sets up the command phase, if any.
        /// </summary>
        /// <param name="command">The command data to transmit.</param>
        /// <param name="byteCount">The number of bytes of command to transmit, e.g. <c>0</c> to <c>4</c> inclusively. If <c>0</c>, command is ignored.</param>
        public override StandardSpiFrame SetupCommandPhase(byte[] command, int byteCount) => this.SetupCommandPhase(command, byteCount, read: false);

        /// <summary>
        /// Sets up the command phase, if any.
        /// </summary>
        /// <param name="command">The command data to transmit.</param>
        /// <param name="byteCount">The number of bytes of command to transmit, e.g. <c>0</c> to <c>4</c> inclusively. If <c>0</c>, command is ignored.</param>
        /// <param name="read">The indication as to whether the command phase is a read phase or not. Must be <c>false</c> if <paramref name="byteCount" /> is <c>0</c>.</param>
        public StandardSpiFrame SetupCommandPhase(byte[] command, int byteCount, bool read)
        {
            command.AssertNotNull(nameof(command));
            byteCount.AssertInRange(0, 4, nameof(byteCount));

            this.SetCommandData(command);
            return this.SetupPhase(this.commandPhase, byteCount, read);
        }

        /// <summary>
        /// Sets up the dummy data byte count.
        /// </summary>
        /// <param name="byteCount">The number of clock cycles during which the CS signal stays asserted after the data phase. Must be <c>0</c> for no dummy byte.</param>
        public override StandardSpiFrame SetupDummyPhase(int byteCount) => this.SetupDummyPhase(byteCount, read: false);

        /// <summary>
        /// Sets up the dummy data byte count.
        /// </summary>
        /// <param name="byteCount">The number of clock cycles during which the CS signal stays asserted after the data phase. Must be <c>0</c> for no dummy byte.</param>
        /// <param name="read">The indication as to whether the phase is a read phase or not. Must be <c>false</c> if <paramref name="byteCount" /> is <c>0</c>.</param>
        public StandardSpiFrame SetupDummyPhase(int byteCount, bool read)
        {
            // dummy_phs_length is only 2 bits wide holding count minus one, so 0..4 is the range.
            byteCount.AssertInRange(0, 4, nameof(byteCount));

            return this.SetupPhase(this.dummyPhase, byteCount, read);
        }

        /// <summary>
        /// Gets the data phase configuration section.
        /// </summary>
        public override IStandardSpiFramePhase DataPhase => this.dataPhase;

        /// <summary>
        /// Sets up the data phase.
        /// </summary>
        /// <param name="byteCount">The byte count for the data phase.</param>
        public override StandardSpiFrame SetupDataPhase(int byteCount) => this.SetupDataPhase(byteCount, read: false);

        /// <summary>
        /// Sets up the data phase.
        /// </summary>
        /// <param name="byteCount">The byte count for the data phase.</param>
        /// <param name="read">The indication as to whether the phase is a read phase or not. Must be <c>false</c> if <paramref name="byteCount" /> is <c>0</c>.</param>
        public StandardSpiFrame SetupDataPhase(int byteCount, bool read)
        {
            byteCount.AssertInRange(0, (int)Math.Pow(2, 26), nameof(byteCount));

            return this.SetupPhase(this.dataPhase, byteCount, read);
        }

        private StandardSpiFrame SetupPhase(StandardSpiFramePhase phase, int byteCount, bool read)
        {
            // A zero count disables the phase and leaves the stored length unchanged, because
            // ByteCount stores count minus one and 0 would write -1.
            if (byteCount > 0)
            {
                phase.IsEnabled = true;
                phase.ByteCount = byteCount;
                phase.IsDuplex = read;
            }
            else
            {
                phase.IsEnabled = false;
                // The duplex bit is still written when disabling, so a read flag given with a zero
                // count is kept in the frame.
                phase.IsDuplex = read;
            }

            return this;
        }

        private class StandardSpiFramePhase : IStandardSpiFramePhase
        {
            private StandardSpiFrame frame;
            /// <summary>
            /// These BitSection values choose which bits of the frame each property reads and
            /// writes.
            /// </summary>
            private BitSection duplex;
            private BitSection enabled;
            private BitSection length;

            public StandardSpiFramePhase(StandardSpiFrame frame, BitSection enabled, BitSection length, BitSection duplex)
            {
                this.frame = frame;
                this.duplex = duplex;
                this.enabled = enabled;
                this.length = length;
            }

            public bool IsDuplex
            {
                get
                {
                    return frame[this.duplex] != 0;
                }
                set
                {
                    frame[this.duplex] = value ? 1 : 0;
                }
            }

            public bool IsEnabled
            {
                get
                {
                    return frame[this.enabled] != 0;
                }
                set
                {
                    frame[this.enabled] = value ? 1 : 0;
                }
            }

            public int ByteCount
            {
                get
                {
                    // The field stores the length minus one, so a raw value of 0 means 1 byte and
                    // 3 means 4 bytes.
                    return (int)(frame[this.length]) + 1;
                }
                set
                {
                    // Setting 0 would write -1; SetupPhase only reaches this with counts of 1 or
                    // more.
                    frame[this.length] = value - 1;
                }
            }

        }
    }
}
