/*
 * Stands in for an SPI chip during tests. Each transfer runs DoProtocolOperation, which first lets
 * Refuses reject the written bytes with an IOException, then records a copy of them in Written and
 * builds a reply of two bytes per read word with InputPins in byte 2. The state sits in static
 * fields because the SpiController in this document makes a new device for every transfer. Tests
 * therefore set InputPins and Refuses before a transfer and read Written afterwards, and every
 * test in the process shares these fields.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Transactions;

namespace Chips.Tests
{
    /// <summary>
    /// A chip on an SPI bus that answers every read word with the state of its GPIO input pins in its third byte,
    /// and keeps the words written to it; a transfer that <see cref="Refuses"/> picks fails, as on a broken bus.
    /// </summary>
    [ContextName(typeof(ISpiWriteReadHandler))]
    public sealed class GpioSpiDevice : ProtocolHandler, ISpiWriteReadHandler
    {
        /// <summary>
        /// This value is placed in byte 2 of every reply long enough to hold it. It is static so
        /// that it outlives the per-transfer device instances.
        /// </summary>
        public static byte InputPins;

        /// <summary>
        /// Holds copies of every accepted write, in transfer order. Nothing in this class clears
        /// it, so entries build up across transfers and tests.
        /// </summary>
        public static readonly List<byte[]> Written = new List<byte[]>();

        /// <summary>
        /// When set and it returns true for the written bytes, the transfer throws before anything
        /// is recorded. Null lets every transfer through.
        /// </summary>
        public static Predicate<byte[]> Refuses;

        private byte[] result;

        public int SerialClockHz { get; set; }
        public int CSDelayCycles { get; set; }
        public int CSIndex { get; set; }
        public int CSMode { get; set; }
        public bool CSActiveHigh { get; set; }
        public int Bus { get; set; }
        public bool Cpha { get; set; }
        public bool Cpol { get; set; }
        public int BitsPerTransfer { get; set; }
        public byte[] WriteBytes { get; set; }
        public int WriteWordCount { get; set; }
        public int ReadWordCount { get; set; }
        public bool MosiIdleHigh { get; set; }
        public bool ThreeWire { get; set; }
        public bool HalfDuplex { get; set; }
        public int BitsPerReadWord { get; set; }
        public int BitsPerWriteWord { get; set; }

        byte[] ITransactionResult<byte[]>.Result => this.result;

        protected override void OnLocked()
        {
        }

        protected override void OnUnlocking()
        {
        }

        protected override void CreateValidators()
        {
        }

        protected override void DoProtocolOperation()
        {
            // With no predicate, the null-conditional gives null, which does not equal true, so
            // only an explicit true refuses.
            if (Refuses?.Invoke(this.WriteBytes) == true)
            {
                throw new System.IO.IOException("SPI transfer failed");
            }

            // The bytes are cloned so that later changes to the caller's buffer do not alter the
            // record.
            Written.Add((byte[])this.WriteBytes.Clone());
            // The reply has two bytes per read word: a ReadWordCount of 3 gives a 6-byte reply.
            // Math.Max stops a negative count from producing a negative array length.
            this.result = new byte[Math.Max(2 * this.ReadWordCount, 0)];
            // Replies of one word or none (2 bytes or fewer) have no byte 2 and come back all
            // zero.
            if (this.result.Length > 2)
            {
                this.result[2] = InputPins;
            }
        }
    }
}
