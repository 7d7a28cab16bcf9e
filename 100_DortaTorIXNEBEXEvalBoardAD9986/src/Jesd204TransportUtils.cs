namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Csa.Numerics;
    using HsxEvalPack.Jesd204Lib;
    using HsxEvalPack.Jesd204Lib.Tx;
    using Jesd204Control;

    public class Jesd204TransportUtils
	{
        public IEnumerable<byte[]> Transport(ushort[][] dacVectors, IJesd204LinkParams jesd204Params)
		{
            return dacVectors.Transport(jesd204Params);
		}

        public byte[] GetJesd204VectorRawBytes(double[][] dacVectors, IJesd204LinkParams jesd204Params)
		{
            // Samples are rounded to the nearest integer and cast to ushort, so values outside 0
            // to 65535 wrap rather than clamp.
            var bytes = dacVectors.To16Bit(t => (ushort)Math.Round(t)).Transport(jesd204Params).MemoryFormat(1, jesd204Params);
            // The sequence is counted first and then enumerated again, so a lazy chain runs the
            // transport twice.
            return bytes.ToArray(bytes.Count());
		}

        // This library method was created to handle the MB FMC EBZ hardware with AD9986 (4 Link0 DACs and 4 Link1 DACs).
		/// <summary>
		/// Creates FPGA registers Tx Sample Data bit pattern.
		/// </summary>
		/// <param name="dacVectorsLink0">The DAC vectors link0.</param>
		/// <param name="dacVectorsLink1">The DAC vectors link1.</param>
		/// <param name="jesd204Params">The jesd204 parameter.</param>
		/// <returns>Bytes containing Tx data.</returns>
		public byte[] GetJesd204VectorRawBytes(double[][] dacVectorsLink0, double[][] dacVectorsLink1, IJesd204LinkParams jesd204Params)
		{
			var bytesLink0 = dacVectorsLink0.To16Bit(t => (ushort)Math.Round(t)).Transport(jesd204Params);
			var bytesLink1 = dacVectorsLink1.To16Bit(t => (ushort)Math.Round(t)).Transport(jesd204Params);

			// Link 0 bytes come first, then link 1; the 2 passed to MemoryFormat tells it two
			// links are interleaved, so the order of Concat must stay link 0 then link 1.
			return bytesLink0.Concat(bytesLink1).MemoryFormat(2, jesd204Params).ToArray();
		}

        public IJesd204LinkParams CreateJesd204LinkParams()
		{
            return new Jesd204LinkParams();
		}

        /// <summary>
        /// Creates a sequential ramp of bytes 0 to n-1.
        /// </summary>
        /// <param name="n">Number of bytes to create.</param>
        /// <returns>
        /// Array of bytes 0 to n - 1.
        /// </returns>
        public byte[] CreateByteRamp(int n)
		{
            // A ramp longer than 256 bytes wraps, for example index 256 becomes 0 again.
            var a = new byte[n];
            for (var i = 0; i < a.Length; i++)
			{
                a[i] = (byte) i;
			}

            return a;
		}
	}
}
