using System;
using System.Linq;

using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

using sdpApi1;
using sdpApi1.Enum;
using sdpApi1.Peripherals;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// The SPI settings of the SDP's SPI handlers, and the word transfer through the SDP's SPI port that they share.
    /// The handlers' byte buffers hold each word least significant byte first, as the register controllers build them.
    /// </summary>
    public abstract class CsaSpiHandlerBase : CsaHandlerBase<SdpBase>, ISpiHandler
    {
        public int SerialClockHz { get; set; } = 1000000;
        public int CSDelayCycles { get; set; }
        public int CSIndex { get; set; }
        public int CSMode { get; set; }
        public bool CSActiveHigh { get; set; }
        public int Bus { get; set; }
        public bool Cpha { get; set; }
        public bool Cpol { get; set; }
        public int BitsPerTransfer { get; set; } = 8;

        /// <summary>
        /// Clocks the words of <paramref name="writeBytes"/> out, <paramref name="bits"/> bits a word, and returns the
        /// bytes of the words clocked back in.
        /// </summary>
        protected virtual byte[] Transfer(byte[] writeBytes, int bits)
        {
            int bytesPerWord = BytesPerWord(bits);
            uint[] words = new uint[writeBytes.Length / bytesPerWord];
            for (int i = 0; i < words.Length; i++)
            {
                for (int b = 0; b < bytesPerWord; b++)
                {
                    words[i] |= (uint)writeBytes[i * bytesPerWord + b] << (8 * b);
                }
            }

            ISpi spi = null;
            this.Peripheral.newSpi(SdpConnector.ANY, SpiSel.DEFAULT, bits, this.Cpol, this.Cpha, false, this.SerialClockHz, 0, ref spi);
            uint[] read;
            spi.writeRead(words, out read);

            byte[] readBytes = new byte[words.Length * bytesPerWord];
            for (int i = 0; i < words.Length && i < read.Length; i++)
            {
                for (int b = 0; b < bytesPerWord; b++)
                {
                    readBytes[i * bytesPerWord + b] = (byte)(read[i] >> (8 * b));
                }
            }

            return readBytes;
        }

        protected static int BytesPerWord(int bits) => Math.Max(1, (bits + 7) / 8);

        /// <summary>
        /// The write buffer of <paramref name="count"/> words: the given bytes, padded with idle words.
        /// </summary>
        protected static byte[] Padded(byte[] bytes, int count, int bytesPerWord, bool idleHigh)
        {
            byte[] result = Enumerable.Repeat(idleHigh ? (byte)0xFF : (byte)0, count * bytesPerWord).ToArray();
            if (bytes != null)
            {
                Array.Copy(bytes, result, Math.Min(bytes.Length, result.Length));
            }

            return result;
        }
    }
}
