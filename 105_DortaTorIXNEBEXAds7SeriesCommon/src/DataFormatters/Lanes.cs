using System;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters
{
	/// <summary>
	/// This object is designed to be a wrapping class to the IJesd204Formatter.
	/// Input to this formatter consists of "frames" of data where the each row
	/// of the data matrix is the data one an L lane across all F octets per frame.
	/// 
	/// This formatter framer the data to the lane like channelize combing all the
	/// data a lane will receive into a continuous stream
	/// </summary>
	public class Lanes : IJesd204DataFormatter
	{
		private IJesd204DataFormatter jesd204DataFormatter;

		public Lanes(IJesd204DataFormatter jesd204DataFormatter)
		{
			this.jesd204DataFormatter = jesd204DataFormatter;
			this.Jesd204Params = jesd204DataFormatter.Jesd204Params;
		}

		public string Description
		{
			get { return jesd204DataFormatter.Description + ", I'm a Lanes"; }
		}

		public IJesd204Params Jesd204Params { get; }
		
		/// <summary>
		/// Frames are dealt round-robin: frame i goes to lane i % L, so lane k receives frames k,
		/// k+L, k+2L and so on, each contributing its F octets in order.
		/// </summary>
		public object FormatData()
		{
			var inputData = (byte[][])jesd204DataFormatter.FormatData();

			// Each row of the inner formatter's output is one frame of F octets, and the row count
			// must divide evenly among the L lanes.
			int framesPerDac = inputData.Length;
			byte lanes = this.Jesd204Params.L;	// Must be framesPerDacs integer mutiple

			// If this throws you didn't align to frames properly.
			if (framesPerDac % lanes != 0)
			{
				throw new ArgumentException("Framed array length must be a multiple of L. " +
					"Requires padding of " + (lanes - framesPerDac % lanes) + " lanes");
			}

			var octets = this.Jesd204Params.F;
			var lanesPerFrame = framesPerDac / lanes;
			// Example: 8 frames, L = 4 and F = 2 give each lane 2 frames, or 4 bytes.
			var laneLength = lanesPerFrame * octets;

			byte[][] laneData = new byte[lanes][];
			for (int iLane = 0; iLane < lanes; iLane++)
			{
				laneData[iLane] = new byte[laneLength];

				int iLaneData = 0;
				for (int iFrame = iLane; iFrame < framesPerDac; iFrame+=lanes)
				{
					for (int iOcttet=0; iOcttet< octets; iOcttet++)
					{
						// Stops a lane at laneLength bytes, so a row longer than F octets cannot
						// overrun it.
						if (iLaneData > laneLength - 1)
						{
							break;
						}
						laneData[iLane][iLaneData++] = inputData[iFrame][iOcttet];
					}
				}
			}

			return laneData;
		}
	}
}
