/*
 * Builds the frequency bands for analyzing a two-tone spectrum: DC, the two tones, every mixing
 * product a·f1 ± b·f2 with each coefficient up to a set limit, and a worst-other spur band. Preset
 * either takes the two tone frequencies as given or, when both are zero, finds the two strongest
 * bin groups in the data through the native analysis calls. It then orders the tones so fund1 is
 * the lower one and calls GeneratePreset. GeneratePreset reads the fund1 and fund2 fields, so
 * Preset has to set them first. The intermod list comes from recursively crossing the signed
 * multiples of each tone.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Analysis
{
	public class BoundedTwoTonePreset : FftAnalysisPresetBase
	{
		private double fund1, fund2;
		/// <summary>
		/// Largest coefficient magnitude applied to each tone in the mixing products; the only
		/// constructor replaces this initial value.
		/// </summary>
		private int maxInterModLevel = 11;

		public BoundedTwoTonePreset(int maxInterModLevel)
		{
			this.maxInterModLevel = maxInterModLevel;
		}

		public double Fund1 { get { return fund1; } }

		public double Fund2 { get { return fund2; } }

		public override FrequencyBandList Preset(double[] sampleData, double samplingFreq, int isComplex, int binLeakage, double fund1, double fund2)
		{
			// Both zero means detect the tones from the data; if only one is zero, the given
			// values are used unchanged, zero included.
			if (fund1 == 0.0 && fund2 == 0.0)
			{
				int lo = RaldarenAnalysis.LimitBin(isComplex, 0, sampleData.Length);
				int hi = RaldarenAnalysis.LimitBin(isComplex, sampleData.Length, sampleData.Length);
				List<BinGroup> bgIgnore = new List<BinGroup>();
				// The first search runs over the whole bin range with an ignore count of 0 and
				// returns the strongest group; its frequency is divided by Constants.Mega before
				// it is stored.
				BinGroup findFund1 = RaldarenAnalysis.WorstOtherBins(sampleData, sampleData.Length, isComplex, binLeakage, samplingFreq, lo, hi, bgIgnore.ToArray(), 0);
				this.fund1 = findFund1.Frequency / Constants.Mega;
				// The bins around the first tone go into the ignore list, so the second search,
				// with count 1, has to pick a different group.
				bgIgnore.Add(RaldarenAnalysis.FrequencyBins(sampleData, sampleData.Length, isComplex, binLeakage, samplingFreq, this.fund1 * Constants.Mega));
				BinGroup findFund2 = RaldarenAnalysis.WorstOtherBins(sampleData, sampleData.Length, isComplex, binLeakage, samplingFreq, lo, hi, bgIgnore.ToArray(), 1);
				this.fund2 = findFund2.Frequency / Constants.Mega;
			}
			else
			{
				this.fund1 = fund1;
				this.fund2 = fund2;
			}

			// Swapping keeps fund1 as the lower tone, so "Fund 1" and its Reference mode always go
			// to the lower frequency.
			if (this.fund2 < this.fund1)
				Numerics.MathFunctions.Swap(ref this.fund1, ref this.fund2);
			// Band half-widths in bins: DC 6, fundamentals 10, intermods 3, worst other 3.
			return GeneratePreset(6,10, 3, 3);
		}

		protected virtual FrequencyBandList GeneratePreset(int dcSsb, int fundSsb, int interModSsb,int worstSsb)
		{
			FrequencyBandList fbl = new FrequencyBandList();

			fbl.Add(new FrequencyBand("DC", string.Empty, "0", dcSsb.ToString(), Enumerations.FrequencyBandUnits.Bins, Enumerations.PowerCalculationMode.SpurExclude, string.Empty, Enumerations.LocateMethod.Frequency, string.Empty));

			// Only Fund 1 is the Reference band; Fund 2 uses SpurExclude. Their variables f1 and
			// f2 are the names the intermod formula strings use.
			FrequencyBand fb = new FrequencyBand("Fund 1", string.Empty, fund1.ToString(), fundSsb.ToString(),  Enumerations.FrequencyBandUnits.Bins,  Enumerations.PowerCalculationMode.Reference, string.Empty, Enumerations.LocateMethod.Frequency, "f1");
			fb.DoAdjustFoundFrequency = true;
			fbl.Add(fb);

			fb = new FrequencyBand("Fund 2", string.Empty, fund2.ToString(), fundSsb.ToString(),  Enumerations.FrequencyBandUnits.Bins,  Enumerations.PowerCalculationMode.SpurExclude, string.Empty, Enumerations.LocateMethod.Frequency, "f2");
			fb.DoAdjustFoundFrequency = true;
			fbl.Add(fb);

			CreateBoundedInterMods(fbl, interModSsb);

			// No frequency is given here; the band is located by NextMaxPower and kept out of
			// frequency calculations.
			fb = new FrequencyBand("Worst Other", "+", string.Empty, worstSsb.ToString(),  Enumerations.FrequencyBandUnits.Bins,  Enumerations.PowerCalculationMode.SpurInclude, string.Empty, Enumerations.LocateMethod.NextMaxPower, string.Empty);
			fb.IsExcludedFromFreqCalc = true;
			fbl.Add(fb);
			
			return fbl;
		}

		private void CreateBoundedInterMods(FrequencyBandList fbl, int interModSsb)
		{
			List<InterModulationDistortionProduct> imdpList = CreateInterModList();

			FrequencyBand fb = null;
			foreach (InterModulationDistortionProduct imdp in imdpList)
			{
				// The band frequency is the formula text, not the numeric value computed alongside
				// it, and the product name serves as both name and symbol.
				fb = new FrequencyBand(imdp.Name, imdp.Name, imdp.FreqFormula, interModSsb.ToString(), Enumerations.FrequencyBandUnits.Bins, Enumerations.PowerCalculationMode.Harmonic, string.Empty, Enumerations.LocateMethod.Frequency, string.Empty);
				fbl.Add(fb);
			}
		}

		private List<InterModulationDistortionProduct> CreateInterModList()
		{
			List<InterModulationDistortionProduct> imdpList = new List<InterModulationDistortionProduct>();
			double[] permutationValues = { fund1, fund2 };
			PermutationMixing(permutationValues, maxInterModLevel, imdpList);
			return imdpList;
		}

		/// <summary>
		/// Returns 2*maxMultiplier values, the negatives in ascending order and then the positives,
		/// with no zero multiple. Example with value 10 and maxMultiplier 3: [-30, -20, -10, 10,
		/// 20, 30].
		/// </summary>
		private double[] IntegralMultiples(double value, int maxMultiplier)
		{
			double[] integralMultiples = new double[maxMultiplier * 2];

			for (int negCounter = 1; negCounter <= maxMultiplier; negCounter++)
				integralMultiples[maxMultiplier - negCounter] = -1.0 * negCounter * value;

			for (int posCounter = 1; posCounter <= maxMultiplier; posCounter++)
				integralMultiples[maxMultiplier + posCounter - 1] = 1.0 * posCounter * value;

			return integralMultiples;
		}

		/// <summary>
		/// Crosses the multiples of the first value with the result for the remaining values and
		/// records one product per pair; a single value only returns its multiples and adds
		/// nothing. For two tones and maxMultiplier m this adds (2m)^2 products, 484 for m = 11.
		/// Every product therefore involves both tones, and both f1 ± f2 and -(f1 ± f2) appear.
		/// </summary>
		private double[] PermutationMixing(double[] mixAll, int maxMultiplier, List<InterModulationDistortionProduct> imdpList)
		{
			if (mixAll.Length == 0)
				return mixAll;

			if (mixAll.Length == 1)
				return IntegralMultiples(mixAll[0], maxMultiplier);

			double[] nextSetup = IntegralMultiples(mixAll[0], maxMultiplier);
			// Index where the positive multiples begin; lower indices hold the negatives.
			int zeroMulti = nextSetup.Length / 2;
			int countComponent1 = 0;
			int countComponent2 = 0;
			
			double[] tmpArray = new double[mixAll.Length - 1];

			for (int mixAllCounter = 0; mixAllCounter < tmpArray.Length; mixAllCounter++)
				tmpArray[mixAllCounter] = mixAll[mixAllCounter + 1];

			double[] recursiveReturn = PermutationMixing(tmpArray, maxMultiplier, imdpList);
			double[] mixedArray = new double[nextSetup.Length * recursiveReturn.Length];

			for (int nextSetupCounter = 0; nextSetupCounter < nextSetup.Length; nextSetupCounter++)
			{
				for (int recursiveReturnCounter = 0; recursiveReturnCounter < recursiveReturn.Length; recursiveReturnCounter++)
				{
					mixedArray[nextSetupCounter * recursiveReturn.Length + recursiveReturnCounter] = nextSetup[nextSetupCounter] + recursiveReturn[recursiveReturnCounter];
					string sign1 = (nextSetup[nextSetupCounter] < 0) ? "-" : "+";
					string sign2 = (recursiveReturn[recursiveReturnCounter] < 0) ? "-" : "+";

					// Turns an index back into the coefficient magnitude: an index i below
					// zeroMulti gives zeroMulti - i, otherwise i - zeroMulti + 1. With zeroMulti
					// 3, index 0 gives 3 and index 3 gives 1.
					if (nextSetupCounter < zeroMulti)
						countComponent1 = zeroMulti - nextSetupCounter;
					else
						countComponent1 = nextSetupCounter - zeroMulti + 1;

					if (recursiveReturnCounter < zeroMulti)
						countComponent2 = zeroMulti - recursiveReturnCounter;
					else
						countComponent2 = recursiveReturnCounter - zeroMulti + 1;

					// Example with maxMultiplier 1, f1 10 and f2 12: the index pair (0, 1) gives
					// -10 + 12 = 2, the name "-1F1+1F2" and the formula "- 1 * f1 + 1 * f2".
					string name = sign1 + countComponent1.ToString() + "F1" + sign2 + countComponent2.ToString() + "F2";
					string formula = sign1 + " " + countComponent1.ToString() + " * f1 " + sign2 + " " + countComponent2.ToString() + " * f2";
					double freqValue = mixedArray[nextSetupCounter * recursiveReturn.Length + recursiveReturnCounter];
					InterModulationDistortionProduct imdp = new InterModulationDistortionProduct(name, freqValue, formula);
					imdpList.Add(imdp);
				}
			}
			return mixedArray;
		}
	}
}
