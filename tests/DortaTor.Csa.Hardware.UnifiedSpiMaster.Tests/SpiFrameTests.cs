/*
 * Checks the byte layout that the SPI frame classes produce and how SpiFrameSequence chains
 * frames. Each frame is copied into a buffer of SpiFrameBase.FrameByteCount bytes, 16 by the
 * expected arrays, and compared with a fixed table. A sequence must give the same bytes as its
 * frames copied one after another, whether it is read through its stream in small pieces or copied
 * at an offset. The last tests check that setup calls and copies throw on values or targets that
 * do not fit.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Sequencing;
using Xunit;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Tests
{
    public class SpiFrameTests
    {
        /// <summary>
        /// Returns a fresh buffer holding one frame, so tests can compare whole frames and
        /// concatenate them into the bytes a sequence should produce.
        /// </summary>
        private static byte[] Bytes(SpiFrameBase frame)
        {
            var target = new byte[SpiFrameBase.FrameByteCount];
            frame.CopyTo(target, 0);
            return target;
        }

        /// <summary>
        /// Builds the frame whose control word the first test spells out; other tests reuse it as a
        /// known 16-byte frame.
        /// </summary>
        private static StandardSpiFrame RegisterRead()
        {
            return new StandardSpiFrame()
                .SetupSpi(5, ClockPhase.TrailingEdge, ClockPolarity.High)
                .SetupCommandPhase(new byte[] { 0x80 }, 1)
                .SetupAddressPhase(new byte[] { 0x12, 0x34 }, 2)
                .SetupDataPhase(3, read: true)
                .Setup(isRead: true, isLast: true);
        }

        [Fact]
        public void StandardFrameFormatsToControlWordAndPhaseBytes()
        {
            // Control word (little-endian): classic mode, command phase 1 byte, address phase 2 bytes,
            // data phase 3 bytes full duplex, spi_mode 3, read frame, chip select 5, last frame;
            // then 4 command bytes and 4 address bytes.
            Assert.Equal(
                new byte[] { 0x03, 0x03, 0x40, 0x01, 0x00, 0x00, 0xE8, 0x0D, 0x80, 0, 0, 0, 0x12, 0x34, 0, 0 },
                Bytes(RegisterRead()));
        }

        [Fact]
        public void EnhancedFrameEncodesLaneWidthAndDdrPerPhase()
        {
            var frame = new EnhancedSpiFrame()
                .SetupSpi(0, ClockPhase.LeadingEdge, ClockPolarity.Low)
                .SetupCommandPhase(new byte[] { 0xEB }, 1, WireMode.FourWire, false)
                .SetupAddressPhase(new byte[] { 1, 2, 3 }, 3, WireMode.QuadSDIO, true)
                .SetupDummyPhase(2, WireMode.QuadSDIO, false)
                .SetupDataPhase(256, WireMode.OctalSDIO, true)
                .Setup(false, true, enableSclksAfterFrame: true, waitTxValid: true);

            Assert.Equal(
                new byte[] { 0x12, 0xD5, 0xC9, 0x7F, 0x00, 0x00, 0x16, 0x38, 0xEB, 0, 0, 0, 1, 2, 3, 0 },
                Bytes(frame));
            // The phase keeps the wire mode it was given, besides encoding it into the control
            // word.
            Assert.Equal(WireMode.OctalSDIO, frame.DataPhase.SdioWidth);
        }

        [Fact]
        public void SequenceStreamsItsFramesBackToBackInAnyReadSize()
        {
            var first = RegisterRead();
            var second = new StandardSpiFrame().SetupSpi(1, ClockPhase.LeadingEdge, ClockPolarity.Low)
                .SetupDataPhase(2).Setup(false, false);
            var third = new EnhancedSpiFrame().SetupDataPhase(4, WireMode.QuadSDIO, false).Setup(false, true);
            var expected = Bytes(first).Concat(Bytes(second)).Concat(Bytes(third)).ToArray();

            using (var sequence = new SpiFrameSequence()
                .AddFrames(new ISpiFrame[] { first, second }, 2)
                .AddFrames(new ISpiFrame[] { third }, 1))
            {
                // Three frames of 16 bytes each give 48.
                Assert.Equal(48L, sequence.ByteCount);

                // Reads of 5 bytes split frames, so each read resumes inside the previous frame.
                var streamed = new MemoryStream();
                using (var stream = sequence.GetStream())
                {
                    var chunk = new byte[5];
                    int read;
                    // With 48 bytes and 5-byte reads, the loop gets nine full reads and one of 3
                    // bytes, then 0 ends it; reads cross the frame edges at bytes 16 and 32.
                    while ((read = stream.Read(chunk, 0, chunk.Length)) > 0)
                    {
                        streamed.Write(chunk, 0, read);
                    }
                }

                Assert.Equal(expected, streamed.ToArray());

                var target = new byte[64];
                // Offset 16 plus 48 bytes fills the 64-byte target exactly, and only the copied
                // part is compared.
                sequence.CopyTo(target, 16);
                Assert.Equal(expected, target.Skip(16).ToArray());
            }
        }

        [Fact]
        public void ZeroByteCountTakesThePhaseOutOfTheFrame()
        {
            // Setting the length to 3 first shows that a later zero only disables the phase.
            var frame = new StandardSpiFrame().SetupDataPhase(3).SetupDataPhase(0);

            // data_phs_en (bit 22) is cleared; the stored length stays.
            Assert.Equal(new byte[] { 0x01, 0x00, 0x00, 0x01, 0, 0, 0, 0 }, Bytes(frame).Take(8).ToArray());
        }

        [Fact]
        public void SetupRejectsValuesTheControlWordCannotHold()
        {
            // Chip select 5 is accepted but 8 is not; the command and address fields hold 4 bytes
            // each, so 5 bytes cannot fit; an undefined wire mode throws NotSupportedException
            // instead of a range error.
            Assert.Throws<ArgumentOutOfRangeException>(() => new StandardSpiFrame().SetupSpi(8, ClockPhase.LeadingEdge, ClockPolarity.Low));
            Assert.Throws<ArgumentOutOfRangeException>(() => new StandardSpiFrame().SetupAddressPhase(new byte[5], 5));
            Assert.Throws<ArgumentOutOfRangeException>(() => new EnhancedSpiFrame().SetupCommandPhase(new byte[5], 5, WireMode.FourWire, false));
            Assert.Throws<NotSupportedException>(() => new EnhancedSpiFrame().SetupDataPhase(1, WireMode.Undefined, false));
        }

        [Fact]
        public void CopyRefusesTargetsTooShortForTheFrames()
        {
            // Offset 8 leaves 12 of the 20 bytes, fewer than one frame's 16.
            Assert.Throws<ArgumentException>(() => RegisterRead().CopyTo(new byte[20], 8));

            using (var sequence = new SpiFrameSequence().AddFrames(new ISpiFrame[] { RegisterRead(), RegisterRead() }, 2))
            {
                // Two frames need 32 bytes, but offset 10 leaves 30 of 40.
                Assert.Throws<ArgumentException>(() => sequence.CopyTo(new byte[40], 10));
            }
        }
    }
}
