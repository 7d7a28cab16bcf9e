/*
 * Packs the per-channel ushort samples from the wrapped formatter into one byte stream. For each
 * block of S sample positions, every channel in turn emits its S samples, each as Np/4 nibbles
 * with the most significant first, two nibbles per byte.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using System;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
	public class LinearMapping : IJesd204DataFormatter
	{
		IJesd204DataFormatter jesd204DataFormatter;
		int dataBits;

		public LinearMapping(IJesd204DataFormatter jesd204DataFormatter)
		{
			this.jesd204DataFormatter = jesd204DataFormatter;
			this.Jesd204Params = jesd204DataFormatter.Jesd204Params;
			this.dataBits = Jesd204Params.N;
		}

		public string Description
		{
			get { return jesd204DataFormatter.Description + ", I'm a LinearMapping"; }
		}

		public IJesd204Params Jesd204Params { get; }
		
		public object FormatData()
		{
			var inputData = (ushort[][])this.jesd204DataFormatter.FormatData();

			var sampBytes = Jesd204Params.Np / 8d;   // bytes per samples
			var s = Jesd204Params.S;	// required segment length

			// For example, Np=12 gives sampBytes 1.5 and three nibbles, so two samples fill three
			// bytes, and only the low Np bits of a sample are written.
			int n0 = (int)(2 * sampBytes);   // nibbles per sample
			int m = inputData.GetLength(0);
			int ns = inputData[0].Length;

			var outputData = new byte[(int)(m * ns * sampBytes)];
			int iByte = 0;
			int iNibble = 0;

			if (m != Jesd204Params.M)
			{
				throw new ArgumentException("Vector dac dimension doesn't agree with JESD M");
			}

			ushort sample = 0;
			var iS = 0; 
			while(iS < ns)
			{
				for (var iChannel = 0; iChannel < m; iChannel++)
				{
					for (var iBlock = 0; iBlock < s; iBlock ++)
					{
						// Ends a channel's block early when the sample count is not a multiple of
						// S.
						if (iS + iBlock > inputData[iChannel].Length - 1)
						{
							break;
						}
						sample = inputData[iChannel][iS + iBlock];
						for (var iN0 = 0; iN0 < n0; iN0++)
						{
							int shift = 4 * (n0 - iN0 - 1);
							// Even nibble counts land in the high half of the byte and odd ones in
							// the low half; the |= relies on the new array starting at zero.
							outputData[iByte] |= (byte)(((sample >> shift) & 0xF) << (4 - (iNibble % 2) * 4));
							iNibble++;
							if (iNibble % 2 == 0)
							{
								iByte++;
							}
						}
					}
				}
				iS += s;
			}

			return outputData;
		}
	}
}
