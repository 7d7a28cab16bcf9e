using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Analysis.Fft {
	public class HarmonicSpurProvider<T> : ISpurProvider<T> where T : IHasSpurs {
		private int maxSpurOrder { get; set; }

		public HarmonicSpurProvider(int maxSpurOrder) {
			this.maxSpurOrder = maxSpurOrder;
		}

		/// <summary>
		/// Enumerates every integer combination of orders across all fundamentals, from DC through
		/// intermodulation products. Throws when there are no fundamentals.
		/// </summary>
		public virtual ISpur[] GetBands(T fftAnalysis) {
			double[] fundamentals = fftAnalysis.UntransformedFundamentalTones;
			if (fundamentals == null || fundamentals.Length == 0) {
				throw new Exception("Fundamentals array was null or empty; this should not occur.");
			}

			//Set up inner calculation data
			int dimensionality = fundamentals.Length;
			// The order budget is split across the fundamentals. For example, maxSpurOrder 5 with
			// 2 tones gives 1 + 5 / 2 = 3, so each order runs from -2 to 2.
			int operableSpurOrder = 1 + maxSpurOrder / fundamentals.Length;  //Each fundamental has its own harmonics, assume countable half of the Nyquist Zone
			int fundamentalSign = fundamentals[0] < 0 ? -1 : 1;      //All the fundamentals are assumed either both positive or both negative

			//Create an array of variable counting boundaries
			int[][] counter = new int[dimensionality][];
			//Includes both positive and negative spur orders in the second dimension
			int operableIndicies = 2 * operableSpurOrder - 1;
			for (int i = 0; i < dimensionality; i++) {
				// Each row is laid out as [0, 1, .., k-1, -(k-1), .., -1]. With k = 3 that is [0,
				// 1, 2, -2, -1], so index 0 is always order 0.
				counter[i] = new int[operableIndicies];
				for (int j = 0; j < operableSpurOrder; j++) {
					counter[i][j] = j;
				}
				for (int j = -1; j > -operableSpurOrder; j--) {
					counter[i][operableIndicies + j] = j;
				}
			}

			//Now count up the spur indices using the counter
			List<ISpur> spurs = new List<ISpur>();
			int[] indices = new int[dimensionality];	//All initially zero
			// Works like an odometer: index 0 is the fastest digit, and the loop ends once the
			// last digit overflows. The total is operableIndicies to the power of dimensionality,
			// so 5 per row with 2 rows gives 25 combinations.
			while (indices[dimensionality - 1] < operableIndicies) {		//Don't break while a non-zero spur order is still getting incremented
				//Find the values, label them
				double multipliedFundamentals = 0; //In terms of frequency
				string label = "";
				int orderSquaresSum = 0;
				int orderSum = 0;
				for (int i = 0; i < dimensionality; i++) {
					int order = counter[i][indices[i]];
					orderSquaresSum += order * order;
					orderSum += order;
					multipliedFundamentals += order * fundamentals[i];
					string fundamentalLabel = "F" + (i+1);
					if ("" == label) {
						if (0 < order) {
							label += (1 == order ? "" : order.ToString()) + fundamentalLabel;
						}
						if (0 > order) {
							label += (-1 == order ? "-" : order.ToString()) + fundamentalLabel;
						}
					} else {
						if (0 < order) {
							label += " + " + (1 == order ? "" : order.ToString()) + fundamentalLabel;
						}
						if (0 > order) {
							label += " - " + (-1 == order ? "" : (-1 * order).ToString()) + fundamentalLabel;
						}
					}
				}

				SpurTypes spurType = SpurTypes.Harmonic;
				// All orders zero is DC. A single ±1 with every other order zero is a fundamental
				// (+1) or its image (-1).
				if (0 == orderSquaresSum) {
					spurType = SpurTypes.DC;
					label = "DC";
				}
				if (1 == orderSquaresSum) {
					spurType = SpurTypes.Fundamental;
					if (-1 == orderSum) {
						spurType = SpurTypes.Image;
					}
				}
				//Add the spur to the list
				if (!fftAnalysis.IsHalfSpectrum || fftAnalysis.IsComplexToReal || 0 <= multipliedFundamentals * fundamentalSign) {
					spurs.Add(new AmplitudelessSpur(fftAnalysis, fftAnalysis.TransformFrequency(multipliedFundamentals), label, spurType));
				}

				//Now increment the counters
				indices[0]++;
				for (int i = 0; i < dimensionality; i++) {
					if (indices[i] == operableIndicies && i < dimensionality - 1) {
						indices[i] = 0;
						indices[i + 1]++;
					}
				}
			}
			return spurs.ToArray();
		}

		/// <summary>
		/// Wraps bin edges into the array range before comparing them. The comparison assumes the
		/// array is sorted by center bin, so an unsorted input can miss overlaps.
		/// </summary>
		public static bool DoSpursOverlap(ISpur[] spurArray, int amplitudeSpectrumLength) {
			for (int i = 0; i < spurArray.Length; i++) {
				for (int j = i+1; j < spurArray.Length; j++) {
					int leftBin_i = SpectralAnalysis.ArrayWrap(spurArray[i].LeftBin, amplitudeSpectrumLength);
					int rightBin_i = SpectralAnalysis.ArrayWrap(spurArray[i].RightBin, amplitudeSpectrumLength);
					int leftBin_j = SpectralAnalysis.ArrayWrap(spurArray[j].LeftBin, amplitudeSpectrumLength);
					int rightBin_j = SpectralAnalysis.ArrayWrap(spurArray[j].RightBin, amplitudeSpectrumLength);
					//We only need to test for two of the four comparisons
					//We know that the arrays are sorted by the center bin
					if ((leftBin_i >= leftBin_j && leftBin_i <= rightBin_j) || (rightBin_i >= leftBin_j && rightBin_i <= rightBin_j)) {
						return true;
					}
				}
			}


			return false;
		}
	}
}
