using System.Linq;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
	/// <summary>
	/// JESD204 frame a single channel input data streams.  The formatter is designed
	/// to used the raw data coming from the JESD204 receive current transport layer.
	/// </summary>
	public class SamplesRx : IJesd204DataFormatter
	{
		IJesd204DataFormatter jesd204DataFormatterRx;
		int dataBits;

		public SamplesRx(IJesd204DataFormatter jesd204DataFormatterRx)
		{
			this.jesd204DataFormatterRx = jesd204DataFormatterRx;
			this.Jesd204Params = jesd204DataFormatterRx.Jesd204Params;
			this.dataBits = Jesd204Params.N;
		}

		public SamplesRx(IJesd204DataFormatter jesd204DataFormatterRx, int dataBits)
		{
			this.jesd204DataFormatterRx = jesd204DataFormatterRx;
			this.Jesd204Params = jesd204DataFormatterRx.Jesd204Params;
			this.dataBits = dataBits;
		}

		public string Description
		{
			get { return jesd204DataFormatterRx.Description + ", I'm a FramesRx"; }
		}

		public IJesd204Params Jesd204Params { get; }

		/// <summary>
		/// Reverses the nibble packing: received lane bytes are read as MSB-first nibbles and
		/// rebuilt into Np-bit samples, S per channel, channel by channel.
		/// </summary>
		public object FormatData()
		{
			var receivedData = (byte[][])jesd204DataFormatterRx.FormatData();

			var m = Jesd204Params.M;
			var np = Jesd204Params.Np;	//  Required number of bits / sample;
			var s = Jesd204Params.S;	// required segment length
			var numberOfLanesPerDecaInstance = receivedData.Length;
			var lengthOfLaneData = receivedData[0].Length;
			var octets = numberOfLanesPerDecaInstance * lengthOfLaneData;
			// Number of nibbles per sample, with Np expected to be a multiple of 4; for Np = 16,
			// nN is 4.
			var nN = np / 4;

			var deserializedSerialData = new ushort[m][];

			byte deserializedByte = 0;
			int deserializationCount = 0;
			for (int iChannel = 0; iChannel < m; iChannel++)
			{
				// Every lane is assumed to be as long as lane 0. Example: 2 lanes of 48 bytes with
				// Np = 16 and M = 2 give 96 * 8 / 16 / 2 = 24 samples per channel.
				deserializedSerialData[iChannel] = new ushort[octets * 8 / np / m];
			}

			var outputWordIndex = 0;
			for (int iReceiver = 0; iReceiver < numberOfLanesPerDecaInstance; iReceiver++)
			{
				var receiverData = receivedData[iReceiver];
				int byteIndex = 0;
				while (byteIndex < receiverData.Length)
				{
					// Split up into samples per channel
					for (int iChannel = 0; iChannel < m; iChannel++)
					{
						// on a per channel basis, deserialize the Np chunks into a single sample and frame output.
						for (int iS = 0; iS < s; iS++)
						{
							ushort deserializedSample = 0;
							for (int iN0 = 0; iN0 < nN; iN0++)
							{
								// The running count, not byteIndex, picks the high or low nibble,
								// so nibble parity carries over from one lane to the next.
								deserializedByte = receiverData[byteIndex];
								int nibble = (deserializedByte >> (4 - (deserializationCount % 2) * 4)) & 0xF;

								deserializedSample |= (ushort)(nibble << (4 * (nN - iN0 - 1)));

								deserializationCount++;
								if (deserializationCount % 2 == 0)
								{
									byteIndex++;
								}
							}
							deserializedSerialData[iChannel][outputWordIndex + iS] = deserializedSample;
						}
					}
				}
				// The output offset advances by S once per lane, not once per group of samples
				// read.
				outputWordIndex += s;
			}
			return deserializedSerialData;
		}
	}
}
