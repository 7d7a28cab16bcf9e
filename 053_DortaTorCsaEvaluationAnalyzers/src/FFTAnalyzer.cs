/*
 * Computes an FFT power spectrum from sampled data and turns it into named measurement parameters
 * and an annotated XY trace. ProcessData drives each run: it validates the input, reads single- or
 * two-tone settings from the metadata of the first data-history entry, and fills the spectrum
 * through GenerateFFT. A preset then builds frequency bands, and an FftAnalysis computes noise,
 * SNR, SFDR, THD, SINAD and dynamic range before parameters, band notes and XY data are published.
 * Tone boundaries live in a static table keyed by source path, so each run starts from the
 * fundamentals and intermod windows left by the previous run on that source. The helpers share
 * state through instance fields, so they rely on the order in which ProcessData calls them.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Analysis;
using DortaTor.Csa.Analysis.Enumerations;
using DortaTor.Csa.Evaluation.Analyzers.Enumerations;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;

#endregion

namespace DortaTor.Csa.Evaluation.Analyzers
{
	public class FFTAnalyzer : AnalyzerBase, IFFTAnalyzer
	{
		#region Constructors

		public FFTAnalyzer(FFTSettings settings)
			: base(settings)
		{
			this.settings = settings;
		}

		#endregion

		/// <summary>
		/// Working set of fundamental frequencies and intermod search windows in MHz for one
		/// source. It is read from and written back to PersistentToneBoundaries around each
		/// ProcessData call.
		/// </summary>
		private class ToneBoundaries
		{
			#region Public Properties

			/// <summary>
			/// The image fundamentals start at -1.0 until a two-tone "Fund 1 (Image)" or "Fund 2
			/// (Image)" band sets them in AddCalcBands. Until then, the -1.0 takes part in the
			/// Max/Min searches of FindMostLeastFund.
			/// </summary>
			public double Fund1ImageMHz { get; set; } = -1.0;

			public double Fund2ImageMHz { get; set; } = -1.0;

			public double FundSingleMHz { get; set; }

			public double Fund1MHz { get; set; }

			public double Fund2MHz { get; set; }

			public double UpperBoundaryMHz { get; set; }

			public double LowerBoundaryMHz { get; set; }

			public double PosUpperFund { get; set; }

			public double PosLowerFund { get; set; }

			public double NegUpperFund { get; set; }

			public double NegLowerFund { get; set; }

			public double MinUpperInterModFreqMHz { get; set; }

			public double MaxUpperInterModFreqMHz { get; set; }

			public double MinLowerInterModFreqMHz { get; set; }

			public double MaxLowerInterModFreqMHz { get; set; }

			#endregion

			/// <summary>
			/// Every property is a double, so the memberwise clone is fully independent of the
			/// original. ProcessData can therefore change the copy without touching the entry
			/// stored in the shared table.
			/// </summary>
			public ToneBoundaries Copy()
			{
				return (ToneBoundaries) MemberwiseClone();
			}
		}

		#region Private Static Fields

		private const double HertzPerMegaHertz = 1e6;

		/// <summary>
		/// Maps the "&lt;band&gt; Frequency", "&lt;band&gt; Power" and "&lt;band&gt; Bins" names
		/// built in AddCalcBands to StandardResults. ConvertNameToStandardResults returns
		/// StandardResults.Unknown for any name not listed here.
		/// </summary>
		private static readonly Dictionary<string, StandardResults> ResultLookup =
				new Dictionary<string, StandardResults>
					{
							{ "Harm 2 Power", StandardResults.Harm2Pow },
							{ "Harm 2 (Image) Power", StandardResults.Harm2ImagePow }, { "Harm 3 Power", StandardResults.Harm3Pow },
							{ "Harm 3 (Image) Power", StandardResults.Harm3ImagePow }, { "Harm 4 Power", StandardResults.Harm4Pow },
							{ "Harm 4 (Image) Power", StandardResults.Harm4ImagePow }, { "Harm 5 Power", StandardResults.Harm5Pow },
							{ "Harm 5 (Image) Power", StandardResults.Harm5ImagePow }, { "Harm 6 Power", StandardResults.Harm6Pow },
							{ "Harm 6 (Image) Power", StandardResults.Harm6ImagePow },
							{ "Harm 2 Frequency", StandardResults.Harm2Freq },
							{ "Harm 2 (Image) Frequency", StandardResults.Harm2ImageFreq },
							{ "Harm 3 Frequency", StandardResults.Harm3Freq },
							{ "Harm 3 (Image) Frequency", StandardResults.Harm3ImageFreq },
							{ "Harm 4 Frequency", StandardResults.Harm4Freq },
							{ "Harm 4 (Image) Frequency", StandardResults.Harm4ImageFreq },
							{ "Harm 5 Frequency", StandardResults.Harm5Freq },
							{ "Harm 5 (Image) Frequency", StandardResults.Harm5ImageFreq },
							{ "Harm 6 Frequency", StandardResults.Harm6Freq },
							{ "Harm 6 (Image) Frequency", StandardResults.Harm6ImageFreq },
							{ "DC Frequency", StandardResults.DCFreq }, { "DC (Image) Frequency", StandardResults.DCImageFreq },
							{ "DC Power", StandardResults.DCPow }, { "DC (Image) Power", StandardResults.DCImagePow },
							{ "Worst Other Frequency", StandardResults.WorstOtherFreq },
							{ "Worst Other (Image) Frequency", StandardResults.WorstOtherImageFreq },
							{ "Worst Other Power", StandardResults.WorstOtherPow },
							{ "Worst Other (Image) Power", StandardResults.WorstOtherImagePow },
							{ "Fund Frequency", StandardResults.FundFreq }, { "Fund (Image) Frequency", StandardResults.FundImageFreq },
							{ "Fund Power", StandardResults.FundPow }, { "Fund (Image) Power", StandardResults.FundImagePow },
							{ "Fund Bins", StandardResults.FundBins }, { "Fund 1 Frequency", StandardResults.Fund1Freq },
							{ "Fund 1 (Image) Frequency", StandardResults.Fund1ImageFreq }, { "Fund 1 Power", StandardResults.Fund1Pow },
							{ "Fund 1 (Image) Power", StandardResults.Fund1ImagePow }, { "Fund 1 Bins", StandardResults.Fund1Bins },
							{ "Fund 2 Frequency", StandardResults.Fund2Freq },
							{ "Fund 2 (Image) Frequency", StandardResults.Fund2ImageFreq }, { "Fund 2 Power", StandardResults.Fund2Pow },
							{ "Fund 2 (Image) Power", StandardResults.Fund2ImagePow }, { "Fund 2 Bins", StandardResults.Fund2Bins }
					};

		/// <summary>
		/// Shared by all instances. GenerateFFT takes a scratch buffer from it and always returns
		/// the buffer in a finally block.
		/// </summary>
		private static readonly BigBufferCache<double> BufferCache = new BigBufferCache<double>();

		/// <summary>
		/// Static and shared across instances, keyed by the lower-cased source path. Every read and
		/// write goes through a lock on the dictionary itself.
		/// </summary>
		private static readonly Dictionary<string, ToneBoundaries> PersistentToneBoundaries = new Dictionary<string, ToneBoundaries>();

		/// <summary>
		/// The static validators below all span double.MinValue to double.MaxValue with
		/// double.Epsilon as the third argument. They differ only in prefix and unit, which tag the
		/// parameter each one is paired with.
		/// </summary>
		private static VirtualRangeValidator<double> nphValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.None, Units.Volts | Units.RootHz);

		private static VirtualRangeValidator<double> abnValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.None, Units.Decibels);

		private static VirtualRangeValidator<double> snrValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.None, Units.Decibels);

		private static VirtualRangeValidator<double> snrfsValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.None, Units.Decibels);

		private static VirtualRangeValidator<double> noiseValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.None, Units.DecibelsFullScale);

		private static VirtualRangeValidator<double> refFreqValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.Mega, Units.Hertz);

		private static VirtualRangeValidator<double> refPowValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.None, Units.DecibelsFullScale);

		private static VirtualRangeValidator<double> refBinsValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.None, Units.None);

		private static VirtualRangeValidator<double> customValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.None, Units.Decibels);

		private static VirtualRangeValidator<double> defFreqValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.Mega, Units.Hertz);

		private static VirtualRangeValidator<double> defPowValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.None, Units.DecibelsFullScale);

		private static VirtualRangeValidator<double> freqValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.Mega, Units.Hertz);

		private static VirtualRangeValidator<double> countValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.None, Units.None);

		private static VirtualRangeValidator<double> harmFreqValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
				double.Epsilon, Prefixes.Mega, Units.Hertz);

		#endregion

		#region Private Methods

		#region Public Methods

		/// <summary>
		/// Returns the live power-spectrum array, not a copy. It is null until the first
		/// ProcessData call completes GenerateFFT.
		/// </summary>
		public double[] GetAnalyzedData()
		{
			return resultData;
		}

		public override void ProcessData(ISampleData data)
		{
			data.AssertNotNull(nameof(data));

			// The power-of-two test runs before anything else. For example, 1024 samples pass and
			// 1000 samples throw.
			if (!IsPowerTwo(data.SampleCount))
			{
				throw new ArgumentException("SampleCount must be a power of 2 for FFT");
			}

			bool isComplex = CheckIfComplex(data);
			// The complex flag is stored in settings, which the IsComplex property reads back.
			settings.IsComplex = isComplex;

			DataMetaInformation metaData = null;

			if (data.DataHistory != null && data.DataHistory.Any())
			{
				metaData = new DataMetaInformation(data.DataHistory.First());
			}
			else
			{
				throw new ArgumentException("FFTAnalyzer.ProcessData() ISample data does not contain a DataHistory " +
				                            "or the DataHistory is empty.");
			}

			// Gets the shared entry for this source and works on a copy. The shared entry is only
			// replaced at the end through SetOldBoundaries, so a run that throws partway leaves
			// the stored boundaries unchanged.
			ToneBoundaries oldBoundaries = GetPreviousBoundaries(metaData.SourcePath);
			boundaries = oldBoundaries.Copy();

			// A DDCFFTSettings instance decides DDC mode by itself. Otherwise the "IsDDCOn"
			// metadata key decides, and it defaults to false when absent.
			bool isDDC = settings is DDCFFTSettings settingsDDC ? settingsDDC.IsDDCOn : CheckIfDDC(metaData);
			CheckIfTwoTone(metaData);

			// The boundary readers must run before the bin-width step below, because they can
			// overwrite fundSearchSSB, which feeds fundBinLeakage.
			if (isTwoTone)
			{
				GetTwoToneBoundaries(metaData);
			}
			else
			{
				GetSingleToneBoundaries(metaData);
			}

			ResetResults();

			sourceIndex = metaData.SourceId;

			decimal sampleRateHz = data.SampleFrequencyHz;
			// Complex data holds two doubles per sample, so the point count doubles. Example: 100
			// MHz, 1024 real samples gives a bin width of 100e6/2/1024 = 48828.125 Hz and
			// megaHertzDelta of 0.048828125. With fundSearchSSB = 100, fundBinLeakage is
			// 100e6/48828.125 = 2048 bins; the int cast truncates any fraction.
			int ffts = isComplex ? data.SampleCount * 2 : data.SampleCount;
			double binWidthHz = (double) sampleRateHz / 2 / ffts;
			megaHertzDelta = binWidthHz / HertzPerMegaHertz;
			fundBinLeakage = (int) (fundSearchSSB * HertzPerMegaHertz / binWidthHz);

			//This code does the actual processing.
			GenerateFFT(data, isComplex, metaData);

			var analysis = new FftAnalysis
			{
				HarmAreDbc = settings.PreferFullScalePower == false, //Logic for if the users wants results in DBC or DBFS
			};

			FrequencyBandCalculator fbc = settings.GetBandCalculator(isDDC);

			if (isDDC)
			{
				fbc.RunIfType<DDCFreqBandCalc>(bc => bc.SetParametersFromMetaData(metaData));
			}

			if (isTwoTone)
			{
				// Runs after GenerateFFT because clearing fundamentals in DDC mode searches
				// resultData. It also runs before the preset so that the Fund1MHz and Fund2MHz it
				// finds are passed on below.
				CheckTwoToneBoundaries(isComplex, isDDC, sampleRateHz);
			}

			var presetBase = settings.GetPreset();

			double Fund = 0.0;
			double Fund2 = 0.0;

			FrequencyBandList fdl;

			// Single-tone DDC runs with fundamental clearing locate the fundamental in the
			// spectrum. The search starts from the user-supplied frequency and spans
			// fundBinLeakage bins.
			if ((isTwoTone == false) & isDDC && clearFundamental)
			{
				double fundamentalMHz;
				FundamentalFinder.TransformFundamental(
						userInputFund1SglToneMHz * HertzPerMegaHertz,
						resultData, (double) sampleRateHz, isComplex ? 1 : 0, fundBinLeakage, out fundamentalMHz);
				boundaries.FundSingleMHz = fundamentalMHz;
			}

			// Only DDC runs hand known fundamentals to the preset. Otherwise both stay 0.0 and the
			// preset works from the spectrum alone.
			if (isDDC)
			{
				Fund = isTwoTone ? boundaries.Fund1MHz : boundaries.FundSingleMHz;
				Fund2 = boundaries.Fund2MHz;
			}

			fdl = presetBase.Preset(resultData, (double) sampleRateHz, isComplex ? 1 : 0, fundBinLeakage, Fund, Fund2);

			// Only the handler that matches the preset's runtime type runs. It copies the
			// fundamentals the preset found into boundaries when they differ from the stored ones.
			presetBase.RunIfType<SingleTonePreset>(p => UpdateFromSingleTonePreset(isDDC, p));
			
			presetBase.RunIfType<BoundedTwoTonePreset>(p => UpdateFromTwoTonePreset(isDDC, p));

			analysis.Analyze(resultData, (double) data.SampleFrequencyHz, isComplex, fdl, fbc, StandardCalculations.Psd | StandardCalculations.Abn |
			                                                          StandardCalculations.Snr |
			                                                          StandardCalculations.SnrFS |
			                                                          StandardCalculations.Sfdr |
			                                                          StandardCalculations.Thd |
			                                                          StandardCalculations.Sinad |
			                                                          StandardCalculations.DynamicRange
				);

			// Order matters: AddSignalCharacteristics and the earlier AddSamples fill
			// ResultsCollection before AddCalcBands. GenerateNote, called from AddCalcBands, looks
			// up the sample-frequency result there.
			AddSignalCharacteristics(analysis);

			AddDateTime();

			AddCalcBands(analysis, isComplex);
			// Stores this run's boundaries, including any image fundamentals recorded by
			// AddCalcBands, for the next run on the same source.
			SetOldBoundaries(metaData.SourcePath);

			// The trace is named after the text following the last '.' of the source path. For
			// example, "capture.ch1" gives "ch1", and a path with no dot is used whole.
			GenerateXyResultData(metaData.SourcePath.Split('.').Last());

			InitAccessControl();
			OnDataProcessChange();
		}

		#endregion

		#region Protected Methods

		protected override object DoGetAnalyzedData()
		{
			return GetAnalyzedData();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Fills resultData with the magnitude-squared spectrum. The steps are copy, optional
		/// normalisation, window, FFT, and for complex data a shift by half the length; the Samples
		/// and SampleFreq parameters are recorded last.
		/// </summary>
		private void GenerateFFT(ISampleData data, bool isComplex, DataMetaInformation metaData)
		{
			decimal sampleRateHz = data.SampleFrequencyHz;
			int ffts = data.SampleCount;
			double[] buffer = null;

			try
			{
				if (isComplex)
				{
					// Complex samples are copied interleaved as real/imaginary pairs, so ffts
					// becomes the count of doubles. Real data gets a buffer twice the sample
					// count, but only the first ffts entries are copied.
					ffts *= 2;
					buffer = BufferCache.GetBuffer(ffts, false);
					((IComplexSampleData) data).CopyToInterleaved(0, buffer, 0, ffts);
				}
				else
				{
					buffer = BufferCache.GetBuffer(ffts * 2, false);
					data.CopyTo(0, buffer, 0, ffts);
				}

				if (settings.Normalize)
				{
					// Scales integer codes by 2^-(Resolution-1). For example, Resolution 16 gives
					// 1/32768, which maps a code of 32767 just under 1.0.
					double normalizeScaleFactor = 1.0 / Math.Pow(2.0, metaData.Resolution - 1);

					for (int i = 0; i < ffts; i++)
					{
						buffer[i] *= normalizeScaleFactor;
					}
				}

				PerformWindowing(buffer, ffts, isComplex);

				if (isComplex)
				{
					Signal.ComplexFFT(ref buffer, ffts);
				}
				else
				{
					Signal.RealFFT(ref buffer, ffts);
				}

				// Treats the buffer as interleaved pairs and produces one power value per pair.
				resultData = MathFunctions.MagSqInterleaved(buffer, buffer.Length / 2);
			}
			finally
			{
				if (buffer != null)
				{
					BufferCache.ReleaseBuffer(buffer);
				}
			}

			// For complex data the spectrum is advanced by half its length (the ceiling, for odd
			// lengths). GenerateNote subtracts the same half-length from bin indices, so notes for
			// complex data are placed around zero.
			if (isComplex)
			{
				int midPoint = Convert.ToInt32(Math.Ceiling(resultData.Length / (decimal) 2));
				MathFunctions.Advance(resultData, midPoint);
			}

			// Add standard parameters
			AddSamples(sampleRateHz, isComplex ? ffts / 2 : ffts);
		}

		private bool IsPowerTwo(int x)
		{
			// x & (x - 1) clears the lowest set bit, so the result is zero only when a single bit
			// is set. For example, 1024 & 1023 == 0, while 1000 & 999 != 0. Zero is excluded
			// explicitly.
			return x != 0 && (x & (x - 1)) == 0; // returns true if x = 2^n
		}

		/// <summary>
		/// Publishes a parameter set for each band with ShowResult and, unless the band is
		/// suppressed, an XY note. The note list is rebuilt on every call.
		/// </summary>
		private void AddCalcBands(FftAnalysis analysis, bool isComplex)
		{
			string frequencyResultName = string.Empty;
			string powerResultName = string.Empty;

			notes = new List<IXyNote>();

			Units units = analysis.HarmAreDbc ? Units.DecibelsCarrier : Units.DecibelsFullScale;

			foreach (FrequencyBand calc_band in analysis.CalcBands)
			{
				if (calc_band.ShowResult)
				{
					BinGroup bin = calc_band.Bins;
					bool isLower = false;

					switch (calc_band.Calc)
					{
						case PowerCalculationMode.FundAmpTone:
							// A two-tone FundAmpTone band is suppressed when its power is below
							// minInterModPower. It is also suppressed when its frequency falls
							// outside the intermod windows.
							if (isTwoTone) //then these bands are two-tone related,
							{
								isLower = bin.Power < minInterModPower;
								if (!isLower)
								{
									if (isComplex)
									{
										// && binds tighter than ||, so this tests f < MinLower, or
										// MaxLower < f < MinUpper, or f > MaxUpper. In other
										// words, it keeps only frequencies inside [MinLower,
										// MaxLower] or [MinUpper, MaxUpper]. Real data has no
										// negative side and checks only the upper window.
										isLower = double.Parse(calc_band.Frequency) < boundaries.MinLowerInterModFreqMHz ||
										          double.Parse(calc_band.Frequency) > boundaries.MaxLowerInterModFreqMHz &&
										          double.Parse(calc_band.Frequency) < boundaries.MinUpperInterModFreqMHz ||
										          double.Parse(calc_band.Frequency) > boundaries.MaxUpperInterModFreqMHz;
									}
									else
									{
										isLower = double.Parse(calc_band.Frequency) < boundaries.MinUpperInterModFreqMHz ||
										          double.Parse(calc_band.Frequency) > boundaries.MaxUpperInterModFreqMHz;
									}
								}
							}

							if (!isLower)
							{
								var validator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
										double.Epsilon, Prefixes.None, units);

								// These names bypass ResultLookup. The string overload derives the
								// id by lower-casing and hyphenating the name, so "Harm 2 Power"
								// gets the id "harm-2-power".
								powerResultName = calc_band.Name + " Power";

								AddParameterToCollection(powerResultName, bin.Power, validator);

								frequencyResultName = calc_band.Name + " Frequency";

								AddParameterToCollection(frequencyResultName,
										bin.Frequency / HertzPerMegaHertz, harmFreqValidator);
							}

							break;

						case PowerCalculationMode.AbnCalc:
							{
								powerResultName = calc_band.Name + " Power";
								base.AddParameterToCollection(powerResultName, bin.Power, noiseValidator, sourceIndex);

								break;
							}

						case PowerCalculationMode.Generic:
							frequencyResultName = calc_band.Name + " Frequency";
							AddParameterToCollection(ConvertNameToStandardResults(frequencyResultName),
									bin.Frequency / HertzPerMegaHertz, refFreqValidator);

							// Add peak power, parameter name is band name + " Power"
							powerResultName = calc_band.Name + " Power";
							AddParameterToCollection(ConvertNameToStandardResults(powerResultName), bin.Power, refPowValidator);
							string binsResultName = calc_band.Name + " Bins";
							// The bin count is inclusive of both ends. For example, LowBin 100 and
							// HighBin 104 count as 5 bins.
							AddParameterToCollection(ConvertNameToStandardResults(binsResultName),
									(double) (bin.HighBin - bin.LowBin + 1), refBinsValidator);
							break;

						case PowerCalculationMode.CustomValue:
							base.AddParameterToCollection(calc_band.Name, bin.Power, customValidator, sourceIndex);
							break;

						default: // Peak
							// Add peak frequency in MHz, parameter name is band name + " Frequency"

							frequencyResultName = calc_band.Name + " Frequency";
							AddParameterToCollection(ConvertNameToStandardResults(frequencyResultName),
									bin.Frequency / HertzPerMegaHertz, defFreqValidator);

							// Add peak power, parameter name is band name + " Power"
							powerResultName = calc_band.Name + " Power";
							AddParameterToCollection(ConvertNameToStandardResults(powerResultName), bin.Power, defPowValidator);

							// Records where the image fundamentals were found. SetOldBoundaries
							// persists them, and the next two-tone run on this source uses them in
							// FindMostLeastFund.
							if (isTwoTone) //This tone set two-tone characteristics from this band
							{
								if (calc_band.Name.Contains("Fund 1 (Image)"))
								{
									boundaries.Fund1ImageMHz = bin.Frequency / HertzPerMegaHertz;
								}

								if (calc_band.Name.Contains("Fund 2 (Image)"))
								{
									boundaries.Fund2ImageMHz = bin.Frequency / HertzPerMegaHertz;
								}
							}
							
							break;
					}

					// Every shown band kind except a suppressed FundAmpTone band produces a note.
					if (isLower == false)
					{
						notes.Add(GenerateNote(calc_band, isComplex));
					}
				}
			}
		}

		private StandardResults ConvertNameToStandardResults(string name)
		{
			if (!ResultLookup.TryGetValue(name, out StandardResults r))
				return StandardResults.Unknown;
			return r;
		}

		private void AddSamples(decimal sampFreq, int sampSize)
		{
			AddParameterToCollection(StandardResults.SampleFreq, (double) sampFreq / HertzPerMegaHertz, freqValidator);
			AddParameterToCollection(StandardResults.Samples, sampSize, countValidator);
		}

		/// <summary>
		/// Uses the StandardResults name and UniqueId and tags the parameter with the current
		/// sourceIndex.
		/// </summary>
		private void AddParameterToCollection(StandardResults result, double data, VirtualRangeValidator<double> validator)
		{
			base.AddParameterToCollection(result.Name, result.UniqueId, data, validator, sourceIndex);
		}

		private void AddParameterToCollection(string resultName, double data, VirtualRangeValidator<double> validator)
		{
			string id = resultName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Replace(' ', '-');
			base.AddParameterToCollection(resultName, id, data, validator, sourceIndex);
		}

		/// <summary>
		/// The SFDR, THD and SINAD validators take dBc or dBFS from fftAnalysis.IsDbc. Dynamic
		/// range is always tagged dBFS.
		/// </summary>
		private void AddSignalCharacteristics(FftAnalysis fftAnalysis)
		{
			Units dbType = fftAnalysis.IsDbc ? Units.DecibelsCarrier : Units.DecibelsFullScale;

			var sfdrValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon,
					Prefixes.None, dbType);

			var thdValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon,
					Prefixes.None, dbType);

			var sinadValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon,
					Prefixes.None, dbType);

			var dynamicRangeValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,
					double.Epsilon, Prefixes.None, Units.DecibelsFullScale);

			AddParameterToCollection(StandardResults.NoisePerHz, fftAnalysis.GetResult(StandardCalculations.Psd),
					nphValidator);
			AddParameterToCollection(StandardResults.AvgBinNoise, fftAnalysis.GetResult(StandardCalculations.Abn),
					abnValidator);
			AddParameterToCollection(StandardResults.SNR, fftAnalysis.GetResult(StandardCalculations.Snr), snrValidator);
			AddParameterToCollection(StandardResults.SNRFS, fftAnalysis.GetResult(StandardCalculations.SnrFS), snrfsValidator);
			AddParameterToCollection(StandardResults.SFDR, fftAnalysis.GetResult(StandardCalculations.Sfdr), sfdrValidator);
			AddParameterToCollection(StandardResults.THD, fftAnalysis.GetResult(StandardCalculations.Thd), thdValidator);
			AddParameterToCollection(StandardResults.SINAD, fftAnalysis.GetResult(StandardCalculations.Sinad),
					sinadValidator);
			AddParameterToCollection(StandardResults.DynamicRange, fftAnalysis.GetResult(StandardCalculations.DynamicRange),
					dynamicRangeValidator);
		}

		private void PerformWindowing(double[] inputSamples, int length, bool isComplex)
		{
			SignalWindowingMode windowMode = settings.Window;

			// HanningSmooth subtracts the mean of the first length entries before windowing. For
			// example, samples 1, 2, 3 become -1, 0, 1.
			if (windowMode == SignalWindowingMode.HanningSmooth) // Needs an extra operation
			{
				double average = 0.0;
				for (int i = 0; i < length; i++) //Calculate Average
				{
					average += inputSamples[i];
				}

				average /= length;

				for (int i = 0; i < length; i++) //Mean Removal
				{
					inputSamples[i] -= average;
				}
			}

			if (windowMode != SignalWindowingMode.NoWindow)
			{
				Signal.ApplyWindow(inputSamples, isComplex, length, windowMode);
			}
		}

		/// <summary>
		/// The runtime type decides complexity. A data object whose IsComplex flag claims complex
		/// but does not implement IComplexSampleData is rejected.
		/// </summary>
		private bool CheckIfComplex(ISampleData data)
		{
			bool isComplex = false;
			var complexData = data as IComplexSampleData;
			if (data is IComplexSampleData)
			{
				isComplex = true;
			}

			if ((complexData == null) && data.IsComplex)
			{
				throw new NotSupportedException(
						"data.IsComplex == true does not agree with data not cast as IComplexSampleData.");
			}

			return isComplex;
		}

		private bool CheckIfDDC(IDataMetaInformation dmi)
		{
			bool isDdc = false;

			if (!dmi.TryGetMetaInfo("IsDDCOn", out isDdc))
			{
				isDdc = false;
			}

			return isDdc;
		}

		/// <summary>
		/// Sets isTwoTone and picks the preset kind in settings. ProcessData calls
		/// settings.GetPreset() later, after this choice is made.
		/// </summary>
		private void CheckIfTwoTone(IDataMetaInformation dmi)
		{
			if (dmi.TryGetMetaInfo("IsTwoTone", out isTwoTone) && isTwoTone)
			{
				settings.Preset = FFTAnalysisKind.BoundedTwoTone;
			}
			else
			{
				isTwoTone = false;
				settings.Preset = FFTAnalysisKind.SingleTone;
			}

		}

		/// <summary>
		/// Metadata keys that are absent leave the corresponding field or boundary as it was. Those
		/// values come from earlier runs of this instance or from the persisted boundaries.
		/// </summary>
		private void GetTwoToneBoundaries(IDataMetaInformation dmi)
		{
			//Get two-tone values from file.
			usePercent = false;
			// usePercent is reset to false first, so fixed frequency windows are the default when
			// the "UsePercent" key is missing.
			dmi.TryGetMetaInfo("UsePercent", out usePercent);

			if (!usePercent) //User used Frequency Band instead of percent.
			{
				if (dmi.TryGetMetaInfo("MinUpperInterModFreqMHz", out double tmpBound))
				{
					boundaries.MinUpperInterModFreqMHz = tmpBound;
				}

				if (dmi.TryGetMetaInfo("MaxUpperInterModFreqMHz", out tmpBound))
				{
					boundaries.MaxUpperInterModFreqMHz = tmpBound;
				}

				if (dmi.TryGetMetaInfo("MinLowerInterModFreqMHz", out tmpBound))
				{
					boundaries.MinLowerInterModFreqMHz = tmpBound;
				}

				if (dmi.TryGetMetaInfo("MaxLowerInterModFreqMHz", out tmpBound))
				{
					boundaries.MaxLowerInterModFreqMHz = tmpBound;
				}
			}

			if (dmi.TryGetMetaInfo("MinInterModPower", out double tmpPower)) minInterModPower = tmpPower;
			if (dmi.TryGetMetaInfo("MaxInterModLevel", out int tmpLevel)) maxInterModLevel = tmpLevel;

			if (usePercent) //User used Percent instead of Frequency Band
			{
				if (dmi.TryGetMetaInfo("MinInterModPercent", out double tmpMinPct)) minInterModPercent = tmpMinPct;
				if (dmi.TryGetMetaInfo("MaxInterModPercent", out double tmpMaxPct)) maxInterModPercent = tmpMaxPct;
			}

			if (dmi.TryGetMetaInfo("ClearFundamentals", out bool tmpClear)) clearFundamentals = tmpClear;
			dmi.TryGetMetaInfo("OpenFrequencyBoundaries", out openFrequencyBoundaries);
			dmi.TryGetMetaInfo("UserInputFund1MHz", out userInputFund1MHz);
			dmi.TryGetMetaInfo("UserInputFund2MHz", out userInputFund2MHz);
			if (dmi.TryGetMetaInfo("FundSearchSSB", out double tmpSearch)) fundSearchSSB = tmpSearch;
		}

		/// <summary>
		/// Reads only the single-tone keys. A missing "ClearFundamental" or "FundSearchSSB" keeps
		/// the previous field value.
		/// </summary>
		private void GetSingleToneBoundaries(IDataMetaInformation dmi)
		{
			dmi.TryGetMetaInfo("UserInputFund1SglToneMHz", out userInputFund1SglToneMHz);
			if (dmi.TryGetMetaInfo("ClearFundamental", out bool tmpClear)) clearFundamental = tmpClear;
			if (dmi.TryGetMetaInfo("FundSearchSSB", out double tmpSearch)) fundSearchSSB = tmpSearch;
		}

		/// <summary>
		/// Finds the extreme fundamentals used as anchors for the intermod windows. On the positive
		/// side, complex data considers all four fundamentals and real data only Fund1 and its
		/// image; the negative side always uses all four.
		/// </summary>
		private void FindMostLeastFund(bool positive, bool isComplex)
		{
			double[] common = { boundaries.Fund1MHz, boundaries.Fund2MHz, boundaries.Fund1ImageMHz, boundaries.Fund2ImageMHz };
			double[] posCommon = { boundaries.Fund1MHz, boundaries.Fund1ImageMHz };

			if (positive)
			{
				if (isComplex) //Can include all four.
				{
					boundaries.PosUpperFund = common.Max();
					boundaries.PosLowerFund = common.MinValWithFloor(-double.Epsilon);
				}
				else //Only includes Fund1 and Fund1 Image
				{
					boundaries.PosUpperFund =posCommon.Max();
					boundaries.PosLowerFund = posCommon.MinValWithFloor(-double.Epsilon);
				}
			}
			else
			{
				boundaries.NegUpperFund = common.Min();
				boundaries.NegLowerFund = common.MaxValWithCeiling(0);
			}
		}

		/// <summary>
		/// Returns the stored instance itself, creating and registering a default entry on first
		/// use of a path. Callers must copy it before changing it.
		/// </summary>
		private ToneBoundaries GetPreviousBoundaries(string sourcePath)
		{
			string imPath = sourcePath.ToLowerInvariant();

			lock (PersistentToneBoundaries)
			{
				if (!PersistentToneBoundaries.TryGetValue(imPath, out ToneBoundaries prevBounds))
				{
					prevBounds = new ToneBoundaries();
					PersistentToneBoundaries.Add(imPath, prevBounds);
				}

				return prevBounds;
			}
		}

		private void SetOldBoundaries(string sourcePath)
		{
			string imPath = sourcePath.ToLowerInvariant();

			lock (PersistentToneBoundaries)
			{
				// Replaces the entry with this instance's working object rather than a copy.
				PersistentToneBoundaries[imPath] = boundaries;
			}
		}

		/// <summary>
		/// Derives the two-tone intermod windows from the fundamentals. This runs in order:
		/// optional DDC fundamental clearing, then percent widths, then fundamental extremes, then
		/// windows, then the open-boundary override.
		/// </summary>
		private void CheckTwoToneBoundaries(bool isComplex, bool isDDC, decimal sampFreq)
		{
			//Clear fundamentals
			if (isDDC && clearFundamentals)
			{
				FundamentalFinder.TransformFundamentals(
						userInputFund1MHz * HertzPerMegaHertz,
						userInputFund2MHz * HertzPerMegaHertz,
						resultData, (double) sampFreq, isComplex ? 1 : 0, fundBinLeakage,
						out double fund1,
						out double fund2);
				boundaries.Fund1MHz = fund1;
				boundaries.Fund2MHz = fund2;
			}

			//Calculate Boundaries
			if (usePercent)
			{
				// Percent widths are fractions of the sample rate in MHz. For example, 100 MHz
				// with maxInterModPercent 1.6 and minInterModPercent 0.5 gives 1.6 MHz and 0.5
				// MHz.
				boundaries.UpperBoundaryMHz = (double) sampFreq / HertzPerMegaHertz * maxInterModPercent * 0.01;
				boundaries.LowerBoundaryMHz = (double) sampFreq / HertzPerMegaHertz * minInterModPercent * 0.01;
			}

			//Finding Fund Upper/Lower
			boundaries.PosUpperFund = 0.0;
			boundaries.PosLowerFund = 0.0;
			boundaries.NegUpperFund = 0.0;
			boundaries.NegLowerFund = 0.0;

			FindMostLeastFund(true, isComplex);
			FindMostLeastFund(false, isComplex);

			if (usePercent) //User used Percentages
			{
				// Continuing that example with PosLowerFund 10 and PosUpperFund 11, the upper
				// window runs from 9.5 to 12.6 MHz. Complex data also gets a matching lower window
				// around the negative fundamentals.
				boundaries.MinUpperInterModFreqMHz = boundaries.PosLowerFund - boundaries.LowerBoundaryMHz;
				boundaries.MaxUpperInterModFreqMHz = boundaries.PosUpperFund + boundaries.UpperBoundaryMHz;

				if (isComplex)
				{
					boundaries.MinLowerInterModFreqMHz = boundaries.NegUpperFund - boundaries.UpperBoundaryMHz;
					boundaries.MaxLowerInterModFreqMHz = boundaries.NegLowerFund + boundaries.LowerBoundaryMHz;
				}
			}

			// When open boundaries are requested, the windows computed above are replaced with
			// values derived directly from the sample frequency.
			if (openFrequencyBoundaries)
			{
				boundaries.MinUpperInterModFreqMHz = 0.0;
				boundaries.MaxUpperInterModFreqMHz = (double) sampFreq;
				boundaries.MinLowerInterModFreqMHz = 0.0;
				boundaries.MaxLowerInterModFreqMHz = 0.0;

				if (isComplex)
				{
					boundaries.MinLowerInterModFreqMHz = -(double) sampFreq / 2;
					boundaries.MaxUpperInterModFreqMHz = (double) sampFreq / 2;
				}
			}

			settings.MaxInterModLevel = maxInterModLevel;
		}

		#region STPSingleTonePreset

		private void UpdateFromSingleTonePreset(bool isDDC, SingleTonePreset stpSingleTonePreset)
		{
			double tmpSglMHz = stpSingleTonePreset.Fund1;

			// The preset's fundamental is adopted only when it moves by more than one bin width,
			// and never in DDC mode. For example, with a delta of 0.0488 MHz, a shift from 10.00
			// to 10.03 MHz is ignored.
			if (Math.Abs(boundaries.FundSingleMHz - tmpSglMHz) > megaHertzDelta && !isDDC)
			{
				boundaries.FundSingleMHz = tmpSglMHz;
			}
		}

		#endregion

		#region BTTwoTonePreset
		
		private void UpdateFromTwoTonePreset(bool isDDC, BoundedTwoTonePreset stpBoundedTwoTonePreset)
		{
			double tmpFund1MHz = stpBoundedTwoTonePreset.Fund1;
			double tmpFund2MHz = stpBoundedTwoTonePreset.Fund2;

			// If either tone moves by more than one bin width, both tones are replaced together,
			// and only outside DDC mode.
			if (Math.Abs(boundaries.Fund1MHz - tmpFund1MHz) > megaHertzDelta ||
			    Math.Abs(boundaries.Fund2MHz - tmpFund2MHz) > megaHertzDelta)
			{
				if (!isDDC)
				{
					boundaries.Fund1MHz = tmpFund1MHz;
					boundaries.Fund2MHz = tmpFund2MHz;
				}
			}
		}

		#endregion

		private void GenerateXyResultData(string name)
		{
			// The x axis is the bin index 0..N-1, not a frequency. The band notes computed in
			// AddCalcBands are attached to the trace.
			xyResultData = new XyAnalysisData(
					name,
					"Frequency Bin",
					"Amplitude",
					Enumerable.Range(0, resultData.Length).Select(i => (double) i),
					resultData,
					notes,
					resultData.Length
					);
		}

		/// <summary>
		/// Converts a band's bin range into a frequency span for its note, with the marker level as
		/// a flat y range.
		/// </summary>
		private IXyNote GenerateNote(FrequencyBand calc_band, bool isComplex)
		{
			double sampFreq = 0.0;

			try
			{
				// Reads the sample frequency that AddSamples stored in MHz, so the resulting bin
				// width is also in MHz. When the caught exception occurs, sampFreq stays 0 and
				// every note collapses to zero width.
				sampFreq = (double) ResultsCollection.FirstOrDefault(r =>
						r.UniqueId.EndsWith(StandardResults.SampleFreq.UniqueId, StringComparison.Ordinal)).Data;
			}
			catch (ArgumentNullException)
			{
				TraceLogger.WriteLine("Results collection inside FFTAnalysis.GenerateNote() does not contain {0}.",
						StandardResults.SampleFreq.UniqueId);
			}

			// For example, 100 MHz and 2048 result points give 100 / 2 / 1024 = 0.048828125 MHz
			// per bin.
			double binWidth = sampFreq / 2 / (resultData.Length / 2.0);

			BinGroup bins = calc_band.Bins;
			double markerLevel = calc_band.MarkerLevel;

			int fftPoints = resultData.Length / 2;

			if (!isComplex)
			{
				return new XyNote(
						calc_band.Name,
						string.Empty,
						Range<double>.Create(bins.LowBin * binWidth, bins.HighBin * binWidth),
						Range<double>.Create(markerLevel, markerLevel));
			}

			// Complex spectra were shifted by half their length in GenerateFFT, so bins are
			// re-centred here. For example, LowBin 1030 with fftPoints 1024 starts 6 bins above
			// zero.
			return new XyNote(
					calc_band.Name,
					string.Empty,
					Range<double>.Create((bins.LowBin - fftPoints) * binWidth, (bins.HighBin - fftPoints) * binWidth),
					Range<double>.Create(markerLevel, markerLevel));
		}

		#endregion
		#endregion

		#region Private Fields

		/// <summary>
		/// The per-run working copy of the tone boundaries, persisted by SetOldBoundaries at the
		/// end of ProcessData.
		/// </summary>
		private ToneBoundaries boundaries;
		private bool clearFundamental = true;
		private bool usePercent = true;
		private bool clearFundamentals = true;
		private double minInterModPercent = 0.5;
		private double maxInterModPercent = 1.6;
		private double minInterModPower = -100;
		private int maxInterModLevel = 11;
		private double userInputFund1SglToneMHz;
		private double userInputFund1MHz;
		private double userInputFund2MHz;
		/// <summary>
		/// Recomputed in ProcessData from fundSearchSSB and the bin width before any search uses
		/// it.
		/// </summary>
		private int fundBinLeakage = 10;
		private double fundSearchSSB = 100;
		private bool isTwoTone;
		private bool openFrequencyBoundaries;

		private FFTSettings settings;
		private int sourceIndex = -1;
		/// <summary>
		/// One bin width in MHz, recomputed on each run. The preset update handlers use it as their
		/// change threshold.
		/// </summary>
		private double megaHertzDelta = 0.001;
		/// <summary>
		/// Magnitude-squared spectrum from the last run. Complex spectra are shifted by half their
		/// length.
		/// </summary>
		private double[] resultData;
		private IXyAnalysisData xyResultData;
		private List<IXyNote> notes;

		#endregion

		#region IFFTAnalyzer Members

		public object RaldarenAnalaysis { get; private set; }

		/// <summary>
		/// Reflects the flag that ProcessData stores in settings, and is false when settings is
		/// null.
		/// </summary>
		public bool IsComplex => settings?.IsComplex ?? false;

		/// <summary>
		///     Gets the analyzed XY data.
		/// </summary>
		/// <returns>The analyzed XY data.</returns>
		IXyAnalysisData ISampleAnalyzer<IXyAnalysisData>.GetAnalyzedData()
		{
			// Null until the first ProcessData call reaches GenerateXyResultData.
			return xyResultData;
		}

		#endregion
	}
}
