/*
 * Holds one 16-byte frame for the SPI master: a 64-bit control word kept in a BigInteger, plus
 * eight bytes of phase data with the command in bytes 0..3 and the address in bytes 4..7. Named
 * BitSections give each control field its bit range, and the protected indexer reads or replaces
 * those bits. Every flag property here and in derived frames works through a section. CopyTo and
 * WriteTo serialise the control word little-endian, followed by the phase data. Derived classes
 * supply the four phase objects through the DoGet* methods.
 */
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing;
using DortaTor.Csa.Numerics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Sequencing
{
    public abstract class SpiFrameBase : ISpiFrame
    {
        /// <summary>
        /// Inclusive bit range within a word of maxBits bits; a single-bit field has equal start
        /// and end indexes.
        /// </summary>
        protected class BitSection
        {
            public BitSection(int startIndex, int endIndex, int maxBits)
            {
                maxBits.AssertGreaterThan(0, nameof(maxBits));
                startIndex.AssertInRange(0, maxBits - 1, nameof(startIndex));
                endIndex.AssertInRange(0, maxBits - 1, nameof(endIndex));

                this.StartIndex = startIndex;
                this.EndIndex = endIndex;
            }

            public int StartIndex { get; private set; }

            public int EndIndex { get; private set; }
        }

        /// <summary>
        /// 8 control bytes plus 8 phase-data bytes.
        /// </summary>
        public const int FrameByteCount = 16;
        private const int ControlByteCount = 8;
        private const int PhaseByteCount = 8;
        private const int MaxAddressByteCount = 4;
        private const int MaxCommandByteCount = 4;

        /// <summary>
        /// Layout of the 64-bit control word, lowest bit first: four phase groups of enable,
        /// length, SDIO width, full-duplex and DDR bits, then SPI mode, read, chip select,
        /// last-frame and clock/handshake flags, with bits 62..63 reserved.
        /// </summary>
        protected static readonly BitSection
            classic_mode = CreateSection(0),
            cmd_phs_en = CreateSection(1),
            cmd_phs_length = CreateSection(2, 3),
            cmd_phs_sdio_width = CreateSection(4, 5),
            cmd_phs_full_duplex = CreateSection(6),
            cmd_phs_DDR_mode = CreateSection(7),
            addr_phs_en = CreateSection(8),
            addr_phs_length = CreateSection(9, 10),
            addr_phs_sdio_width = CreateSection(11, 12),
            addr_phs_full_duplex = CreateSection(13),
            addr_phs_DDR_mode = CreateSection(14),
            dummy_phs_en = CreateSection(15),
            dummy_phs_length = CreateSection(16, 17),
            dummy_phs_sdio_width = CreateSection(18, 19),
            dummy_phs_full_duplex = CreateSection(20),
            dummy_phs_DDR_mode = CreateSection(21),
            data_phs_en = CreateSection(22),
            data_phs_length = CreateSection(23, 48),
            data_phs_sdio_width = CreateSection(49, 50),
            data_phs_full_duplex = CreateSection(51),
            data_phs_DDR_mode = CreateSection(52),
            spi_mode = CreateSection(53, 54),
            read_frame = CreateSection(55),
            chip_select_encoded = CreateSection(56, 58),
            last_frame = CreateSection(59),
            en_sclks_after_frame = CreateSection(60),
            wait_tx_valid = CreateSection(61),
            reserved = CreateSection(62, 63);

        public int CSIndex
        {
            get { return (int)this[chip_select_encoded]; }
            protected set { this[chip_select_encoded] = value; }
        }

        public bool IsLast
        {
            get { return this[last_frame] != 0; }
            protected set { this[last_frame] = value ? 1 : 0; }
        }

        public bool IsRead
        {
            get { return this[read_frame] != 0; }
            protected set { this[read_frame] = value ? 1 : 0; }
        }

        public bool IsStandard
        {
            get { return this[classic_mode] != 0; }
            protected set { this[classic_mode] = value ? 1 : 0; }
        }

        public bool EnableSclksAfterFrame
        {
            get { return this[en_sclks_after_frame] != 0; }
            protected set { this[en_sclks_after_frame] = value ? 1 : 0; }
        }

        public bool WaitTxValid
        {
            get { return this[wait_tx_valid] != 0; }
            protected set { this[wait_tx_valid] = value ? 1 : 0; }
        }

        public abstract ClockPhase Phase { get; }

        public abstract ClockPolarity Polarity { get; }

        public IEnumerable<Byte> AddressBytes
        {
            // Address bytes start after the four command slots and are limited to the address
            // phase's byte count, or none when there is no phase.
            get { return this.phaseData.Skip(MaxCommandByteCount).Take(this.DoGetAddressPhase()?.ByteCount ?? 0); }
        }

        public IEnumerable<Byte> CommandBytes
        {
            get { return this.phaseData.Take(this.DoGetCommandPhase()?.ByteCount ?? 0); }
        }

        ISpiFramePhase ISpiFrame.AddressPhase => DoGetAddressPhase();

        ISpiFramePhase ISpiFrame.CommandPhase => DoGetCommandPhase();

        ISpiFramePhase ISpiFrame.DummyPhase => DoGetDummyPhase();

        ISpiFramePhase ISpiFrame.DataPhase => DoGetDataPhase();

        /// <summary>
        /// BigInteger is immutable, so the setter stores the new value that SetBits returns.
        /// </summary>
        protected BigInteger this[BitSection section]
        {
            get { return this.frameBits.GetBits(section.EndIndex, section.StartIndex); }
            set { this.frameBits = this.frameBits.SetBits(section.EndIndex, section.StartIndex, value); }
        }

        public virtual void CopyTo(Byte[] target, long offset)
        {
            target.AssertNotNull(nameof(target));
            offset.AssertGreaterThanOrEqualTo(0, nameof(offset));

            // The whole 16 bytes are checked for space before anything is written, so a buffer
            // that is too small is left untouched.
            if (target.Length - offset < FrameByteCount)
            {
                throw new ArgumentException("The buffer target from offset does not have sufficient space to hold the frame");
            }

            // ToByteArray gives the minimal little-endian two's-complement bytes. For example, a
            // word of 0x03 yields one byte, which is padded here to 8. Any sign byte beyond the
            // eighth is not copied.
            Byte[] frameBytes = this.frameBits.ToByteArray();
            if (frameBytes.Length < ControlByteCount) { Array.Resize(ref frameBytes, ControlByteCount); }

            Array.Copy(frameBytes, 0, target, offset, ControlByteCount);
            Array.Copy(this.phaseData, 0, target, offset + ControlByteCount, PhaseByteCount);
        }

        public virtual void WriteTo(Stream target)
        {
            target.AssertNotNull(nameof(target));
            Byte[] frameBytes = this.frameBits.ToByteArray();
            if (frameBytes.Length < ControlByteCount) { Array.Resize(ref frameBytes, ControlByteCount); }

            try
            {
                target.Write(frameBytes, 0, ControlByteCount);
                target.Write(this.phaseData, 0, PhaseByteCount);
            }
            catch (Exception ex)
            {
                // Any failure from the stream is rethrown as IOException with the original as
                // inner exception; the control bytes may already have been written.
                throw new IOException("An error occurred while writing to target", ex);
            }
        }

        protected abstract ISpiFramePhase DoGetAddressPhase();
        protected abstract ISpiFramePhase DoGetCommandPhase();
        protected abstract ISpiFramePhase DoGetDummyPhase();
        protected abstract ISpiFramePhase DoGetDataPhase();

        protected static BitSection CreateSection(int startIndex, int endIndex) { return new BitSection(startIndex, endIndex, 64); }

        protected static BitSection CreateSection(int startIndex) { return new BitSection(startIndex, startIndex, 64); }

        protected void SetAddressData(Byte[] data)
        {
            data.AssertNotNull(nameof(data));

            // At most four bytes are copied, so a longer array is truncated.
            Array.Copy(data, 0, this.phaseData, MaxAddressByteCount,
                Math.Min(data.Length, MaxAddressByteCount));
        }

        protected void SetCommandData(Byte[] data)
        {
            data.AssertNotNull(nameof(data));

            Array.Copy(data, 0, this.phaseData, 0,
                Math.Min(data.Length, MaxCommandByteCount));
        }

        /// <summary>
        /// Starts at zero, so a new frame has every control bit clear until a derived constructor
        /// or setter changes it.
        /// </summary>
        private BigInteger frameBits = BigInteger.Zero;
        private Byte[] phaseData = new Byte[PhaseByteCount];
    }
}
