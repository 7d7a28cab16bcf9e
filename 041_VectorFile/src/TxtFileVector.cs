/*
 * Turns a text file of numbers into sample data for the vector generator. DoBuildVector reads the
 * parameters and picks one of three lazy parsers by file format. It optionally scales the values
 * by an attenuation and wraps them in real or complex sample data, with optional lazy bit-shift
 * rescaling. The parsers record bad lines and format flags while iterating, and
 * LogIfAnyErrorWhileParsingFile reports them once iteration ends. Handlers on the format and
 * rescale parameters switch overrides so only relevant fields stay editable, and Dispose detaches
 * them and makes running parsers stop and throw.
 */
namespace Vector.File
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Numerics;
	using DortaTor.Csa;
	using DortaTor.Csa.Dialogs;
	using DortaTor.Csa.Evaluation.Data;
	using DortaTor.Csa.Evaluation.Data.Enumerations;
	using DortaTor.Csa.Evaluation.Data.Interfaces;
	using DortaTor.Csa.Evaluation.Devices.Parameters;
	using DortaTor.Csa.Numerics;
	using DortaTor.Csa.Objects;
	using DortaTor.Csa.UI;
	using DortaTor.Csa.UI.Dialogs;
	using DortaTor.Csa.Validation;
	using DortaTor.Csa.VectorGenerator;

	/// <summary>
	///     Reads in a file containing a list of number and makes samples data with them.
	/// </summary>
	public class TxtFileVector : VectorBuilderBase<ISampleData>
	{
		private readonly IMessageBoxService messageBoxService;
		/// <summary>
		/// Checked by every parser loop on each step, so disposing mid-iteration ends parsing and
		/// then raises ObjectDisposedException.
		/// </summary>
		private bool isDisposed;
		private ValidationMessageProvider validation;
		/// <summary>
		/// Set after the first report in a build and reset at the start of DoBuildVector, so
		/// re-enumerating the same lazy sequence does not report the same problems twice.
		/// </summary>
		private bool wasErrorReported;
		/// <summary>
		/// One-based line numbers whose values failed to parse; filled by the parsers and emptied
		/// by LogIfAnyErrorWhileParsingFile.
		/// </summary>
		private List<int> lineWithInvalidSamples;
		/// <summary>
		/// Set when an interleaved file has an odd number of lines, leaving an in-phase value
		/// without its quadrature partner.
		/// </summary>
		private bool isInterleavedFileInvalid;
		/// <summary>
		/// Set when a tab-separated line yields fewer than two values; parsing stops at that line.
		/// </summary>
		private bool isTabSeparatedFileInvalid;
		/// <summary>
		/// Recomputed on each build and read by the single-file ParseFile to choose between paired
		/// and single-value parsing.
		/// </summary>
		private bool isComplex;
		private VectorParameter<string> fileNameParam;
		private VectorParameter<string> secondFileNameParam;
		private VectorParameter<int> resolutionParam;
		private VectorParameter<double> dBAttenuationParam;
		private VectorParameter<bool> rescaleDataParam;
		private VectorParameter<int> rescalingResolutionParam;
		private VectorParameter<double> dataRateParam;
		private VectorParameter<string> fileFormatParam;

		/// <summary>
		///     Initializes a new instance of the <see cref="TxtFileVector" /> class.
		/// </summary>
		public TxtFileVector()
		{
			isDisposed = false;
			wasErrorReported = false;
			lineWithInvalidSamples = new List<int>();
			isInterleavedFileInvalid = false;
			isTabSeparatedFileInvalid = false;
			isComplex = false;
			fileNameParam =
				new VectorParameter<string>("File Path", string.Empty,
					new FilePathValidator(false, new List<FilterEntry>
					{
						FilterEntries.Text,
					}), Widgets.FileSelect);

			// Starts overridden because the default format is Real Vector, matching what
			// FileFormatParamChanged applies for any non-separate format.
			secondFileNameParam =
				new VectorParameter<string>("Second File Path", string.Empty,
					new FilePathValidator(true, new List<FilterEntry>
					{
						FilterEntries.Text,
					}), Widgets.FileSelect) { IsOverriden = true };

			resolutionParam =
				new VectorParameter<int>("Original Resolution", 16, new VirtualRangeValidator<int>(1, 64, 1, Prefixes.None,
					Units.None), Widgets.NumericUpDown);

			dBAttenuationParam =
				new VectorParameter<double>("Attenuation", 0, new VirtualRangeValidator<double>(0, double.MaxValue),
					Widgets.NumericUpDown);

			rescaleDataParam = new VectorParameter<bool>("Rescale Data", false, Widgets.CheckBox);

			// Starts overridden because Rescale Data defaults to false, matching
			// RescaleDataParamChanged.
			rescalingResolutionParam =
				new VectorParameter<int>("New Resolution", 16, new VirtualRangeValidator<int>(1, 64, 1, Prefixes.None,
					Units.None), Widgets.NumericUpDown) { IsOverriden = true };

			dataRateParam = new VectorParameter<double>("Data Rate", 100e6, Widgets.NumericUpDown);

			fileFormatParam =
				new VectorParameter<string>("File Format", "Real Vector",
					new VirtualEnumerationValidator<string>(new[]
					{
						"Real Vector",
						"Complex - Interleaved",
						"Complex - Separate Files",
						"Complex - Tab Separated",
					}), Widgets.ComboBox);

			InternalParameters.Add(fileFormatParam);
			InternalParameters.Add(fileNameParam);
			InternalParameters.Add(secondFileNameParam);
			InternalParameters.Add(resolutionParam);
			InternalParameters.Add(rescaleDataParam);
			InternalParameters.Add(rescalingResolutionParam);
			InternalParameters.Add(dBAttenuationParam);
			InternalParameters.Add(dataRateParam);

			// These handlers keep the overrides in step with later edits; Dispose removes both
			// subscriptions.
			fileFormatParam.DataChanged += FileFormatParamChanged;
			rescaleDataParam.DataChanged += RescaleDataParamChanged;

			validation = ValidationMessageService.OpenProvider(this.GetPath());

			messageBoxService = new WpfMessageBoxService();
		}

		/// <summary>
		///     Builds the sample data from a txt file containing numerals.
		/// </summary>
		/// <returns>A sample data object containing a series of numbers generated from the file.</returns>
		protected override ISampleData DoBuildVector()
		{
			// Clearing both errors and the reported flag lets this build report its own parse
			// problems afresh.
			validation.ClearErrors(this);
			wasErrorReported = false;

			var filePath = fileNameParam.Data;
			var secondFilePath = secondFileNameParam.Data;

			var isInterleaved = fileFormatParam.Data.EqualsOrdinal("Complex - Interleaved", true);
			var isSeparated = fileFormatParam.Data.EqualsOrdinal("Complex - Separate Files", true);
			var isTabSeparated = fileFormatParam.Data.EqualsOrdinal("Complex - Tab Separated", true);
			isComplex = isInterleaved || isSeparated || isTabSeparated;

			var attenuation = dBAttenuationParam.Data;

			var resolution = resolutionParam.Data;
			var rescaledResolution = rescalingResolutionParam.Data;
			var dataRate = dataRateParam.Data;

			var numberOfSamples = 0;
			var samples = Enumerable.Empty<double>();

			if (isSeparated)
			{
				// If either file is missing, samples stay empty and the count stays zero; no error
				// is added here.
				if (File.Exists(filePath) && File.Exists(secondFilePath))
				{
					samples = ParseFile(filePath, secondFilePath);
					// Count enumerates the lazy sequence, so the files are parsed here; each
					// complex sample takes two values, so 2000 values give 1000 samples.
					numberOfSamples = samples.Count() / 2;
				}
			}
			else
			{
				if (File.Exists(filePath))
				{
					// With Real Vector the single-file ParseFile yields one value per line; with
					// Interleaved it reads two lines per sample because isComplex is already set.
					samples = isTabSeparated ? ParseTabSeparatedFile(filePath) : ParseFile(filePath);
					numberOfSamples = samples.Count() / (isComplex ? 2 : 1);
				}
			}

			if (attenuation > 0)
			{
				// Converts decibels to an amplitude factor, e.g. 6 dB gives 10^(-0.3) ≈ 0.501.
				// ToList materializes the scaled values, so this path parses the file once more
				// and then stops re-reading it.
				var linearGain = Math.Pow(10, -attenuation / 20.0);
				samples = samples.Select(sample => sample * linearGain).ToList();
			}

			var metaInformation = new DataMetaInformation
			{
				IsComplex = isComplex,
				Resolution = resolution,
				Format = BinaryNumberFormat.TwosComplement,

				BytesPerSample = 4,

				SourceId = 0,
				SourcePathType = SourcePathType.None,
				SourcePath = this.GetPath(),

				SampleCount = numberOfSamples,
				DisplayScale = 1.0 / Math.Pow(2.0, resolution - 1),
				DisplayOffset = 0.0,
			};

			try
			{
				ISampleData vector;
				if (isComplex)
				{
					vector = new ComplexSampleData(metaInformation, samples, numberOfSamples, (decimal)dataRate, true);
				}
				else
				{
					vector = new SampleData(metaInformation, samples, numberOfSamples, (decimal)dataRate);
				}

				// Rescaling is skipped when the resolutions match, so no conversion is attached in
				// that case.
				if (rescaleDataParam.Data && rescaledResolution != resolution)
				{
					SampleConverter converter;
					if (rescaledResolution < resolution)
					{
						// Narrowing drops low bits with an arithmetic right shift, e.g. 16 to 12
						// bits turns 1000 into 62 and keeps negative values negative.
						converter = (convertFrom, convertFromInfo, convertToInfo) =>
							convertFrom.Select<double, double>(realValue => ((long)Math.Round(realValue)) >> (resolution - rescaledResolution));
					}
					else
					{
						// Widening multiplies by a power of two, e.g. 12 to 16 bits turns 100 into
						// 1600.
						converter = (convertFrom, convertFromInfo, convertToInfo) =>
							convertFrom.Select<double, double>(realValue => ((long)Math.Round(realValue)) << (rescaledResolution - resolution));
					}

					// Copies the metadata but with the new resolution and a matching display
					// scale, so rescaled values still display in the same range.
					metaInformation = new DataMetaInformation(metaInformation)
					{
						Format = BinaryNumberFormat.TwosComplement,
						Resolution = rescaledResolution,
						DisplayScale = 1.0 / Math.Pow(2.0, rescaledResolution - 1),
					};

					// Complex data takes its conversion through the complex interface so both
					// in-phase and quadrature values are converted.
					if (isComplex)
					{
						((IComplexSampleData)vector).ApplyLazyComplexConversion(metaInformation, converter);
					}
					else
					{
						vector.ApplyLazyConversion(metaInformation, converter);
					}
				}

				return vector;
			}
			catch (ArgumentOutOfRangeException ex) when (ex.ParamName == "sampleCount")
			{
				// Only a count rejected under the sampleCount parameter name lands here; the error
				// names both files for the separate-files format.
				validation.AddError(this, "Text File " + 
				                          fileNameParam.Data +
				                          (fileFormatParam.Data == "Complex - Separate Files" ? " and " + secondFileNameParam.Data : string.Empty),
					ValidationMessageCode.ValueOutOfRange,
					string.Format("Vector can not contain more than {0} samples", SampleData.RuntimeMaxSampleSetCount));

				// Returns empty sample data so the caller still gets a vector while the validation
				// error explains the failure.
				return new SampleData();
			}
		}

		/// <summary>
		///     Detaches the parameter change handlers and marks the builder as disposed.
		/// </summary>
		/// <param name="disposing">Indicates whether managed resources are being released.</param>
		protected override void Dispose(bool disposing)
		{
			// Guards against running the unsubscription twice; the base Dispose is still called
			// every time.
			if (!isDisposed)
			{
				if (disposing)
				{
					this.fileFormatParam.DataChanged -= FileFormatParamChanged;
					rescaleDataParam.DataChanged -= RescaleDataParamChanged;
				}

				isDisposed = true;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		///     Parses the specified file at filepath and generates a list of doubles
		/// </summary>
		/// <param name="filePath">The path of file being parsed.</param>
		private IEnumerable<double> ParseFile(string filePath)
		{
			var lineNb = 1;

			// File.ReadLines streams the file, so every new enumeration of the returned sequence
			// opens and reads the file again.
			using (var it = File.ReadLines(filePath).GetEnumerator())
			{
				if (isComplex)
				{
					// Reads lines in pairs, in-phase first; lineNb advances by two per pair so
					// reported numbers match file lines.
					while (!isDisposed && it.MoveNext())
					{
						var inPhaseStringValue = it.Current;

						if (!it.MoveNext())
						{
							// An odd trailing line is dropped and reported as a missing quadrature
							// sample.
							isInterleavedFileInvalid = true;
							break;
						}

						var quadratureStringValue = it.Current;

						double inPhaseValue, quadratureValue;
						if (double.TryParse(inPhaseStringValue, out inPhaseValue) &&
						    double.TryParse(quadratureStringValue, out quadratureValue))
						{
							yield return inPhaseValue;
							yield return quadratureValue;
						}
						else
						{
							lineWithInvalidSamples.AddRange(new[] { lineNb, lineNb + 1 });
						}

						lineNb += 2;
					}
				}
				else
				{
					while (!isDisposed && it.MoveNext())
					{
						double inPhaseValue;
						if (double.TryParse(it.Current, out inPhaseValue))
						{
							yield return inPhaseValue;
						}
						else
						{
							lineWithInvalidSamples.Add(lineNb);
						}

						lineNb++;
					}
				}
			}

			// Runs only when the loop finishes or breaks, not if the consumer stops enumerating
			// early.
			LogIfAnyErrorWhileParsingFile();

			if (isDisposed)
			{
				throw new ObjectDisposedException("The iterator has been disposed!");
			}
		}

		/// <summary>
		///     Parses the txt file containing real and imaginary values seperated by a tab, parses this to doubles and returns an array containing I Q values
		/// </summary>
		/// <param name="filePath">The path of file being parsed.</param>
		/// <returns>The interleaved in-phase and quadrature values.</returns>
		private IEnumerable<double> ParseTabSeparatedFile(string filePath)
		{
			var lineNb = 1;

			using (var it = File.ReadLines(filePath).GetEnumerator())
			{
				while (!isDisposed && it.MoveNext())
				{
					// A null separator splits on any whitespace, so spaces work as well as tabs,
					// and empty entries from repeated separators are removed.
					var values = it.Current?.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					var inPhaseStringValue = string.Empty;
					var quadratureStringValue = string.Empty;

					try
					{
						// A line with fewer than two values, including a blank line, makes the
						// index throw; values after the second are ignored.
						inPhaseStringValue = values?[0];
						quadratureStringValue = values?[1];
					}
					catch (IndexOutOfRangeException e)
					{
						Trace.WriteLine(string.Format("Error occurred parsing tab separated file with file path {0}: {1}", filePath, e));
						isTabSeparatedFileInvalid = true;
						// Stops parsing at the first malformed line, so later lines are neither
						// returned nor checked.
						break;
					}
					
					if (double.TryParse(inPhaseStringValue, out var inPhaseValue) &&
					    double.TryParse(quadratureStringValue, out var quadratureValue))
					{
						yield return inPhaseValue;
						yield return quadratureValue;
					}
					else
					{
						// Unlike the interleaved case, one line holds both values, so only that
						// line number is recorded.
						lineWithInvalidSamples.Add(lineNb);
					}

					lineNb++;
				}
			}

			LogIfAnyErrorWhileParsingFile();

			if (isDisposed)
			{
				throw new ObjectDisposedException("The iterator has been disposed!");
			}
		}

		/// <summary>
		///     Parses two given files containing inphase values and quadrature values and generates a list of doubles (interleaved)
		/// </summary>
		/// <param name="filePath">The path of file being parsed.</param>
		/// <param name="secondFilePath">The path of the second file being parsed.</param>
		private IEnumerable<double> ParseFile(string filePath, string secondFilePath)
		{
			var lineNb = 1;

			using (var inPhaseValues = File.ReadLines(filePath).GetEnumerator())
			{
				using (var quadratureValues = File.ReadLines(secondFilePath).GetEnumerator())
				{
					// Stops at the end of the shorter file; leftover lines in the longer file are
					// not read or reported.
					while (!isDisposed && inPhaseValues.MoveNext() && quadratureValues.MoveNext())
					{
						var inPhaseStringValue = inPhaseValues.Current;
						var quadratureStringValue = quadratureValues.Current;

						double inPhaseValue, quadratureValue;
						if (double.TryParse(inPhaseStringValue, out inPhaseValue) &&
						    double.TryParse(quadratureStringValue, out quadratureValue))
						{
							yield return inPhaseValue;
							yield return quadratureValue;
						}
						else
						{
							// Both files share one line number, since line n of each file forms
							// sample n.
							lineWithInvalidSamples.Add(lineNb);
						}

						lineNb++;
					}
				}
			}

			LogIfAnyErrorWhileParsingFile();

			if (isDisposed)
			{
				throw new ObjectDisposedException("The iterator has been disposed!");
			}
		}

		private void FileFormatParamChanged(object sender, DeviceDataChangedEventArgs e)
		{
			// Override the second file path depending on the selected file format.
			if (fileFormatParam.Data.EqualsOrdinal("Complex - Separate Files", true))
			{
				// Separate-files format requires the second path and frees it for editing.
				secondFileNameParam.Validator.RunIfType<FilePathValidator>(p => p.BlankIsValid = false);
				RemoveParameterOverrides(new[] { "Second File Path" });
			}
			else
			{
				secondFileNameParam.Validator.RunIfType<FilePathValidator>(p => p.BlankIsValid = true);
				// Any other format accepts a blank second path and pins it to an empty string.
				ApplyParameterOverrides(new StringKeyDictionary<string> { { "Second File Path", string.Empty } });
			}
		}

		private void RescaleDataParamChanged(object sender, DeviceDataChangedEventArgs e)
		{
			if (rescaleDataParam.Data)
			{
				// Removing the override lets the user edit the new resolution when rescaling is
				// on.
				RemoveParameterOverrides(new[] { rescalingResolutionParam.Name });
			}
			else
			{
				// With rescaling off, the new resolution is pinned to its current value.
				ApplyParameterOverrides(new StringKeyDictionary<string> { { rescalingResolutionParam.Name, rescalingResolutionParam.Data.ToString() } });
			}
		}

		private void LogIfAnyErrorWhileParsingFile()
		{
			// Generic error encountered whilst parsing - likely incorrect file format.
			if (wasErrorReported)
			{
				// Once a report has been made in this build, the state from a further parse is
				// discarded so the same problems are not shown again.
				lineWithInvalidSamples.Clear();
				isInterleavedFileInvalid = false;
				isTabSeparatedFileInvalid = false;
				return;
			}

			var errors = new List<string>();
			const string errorLog = "TxtFileVector: Error parsing text file for vector generation";

			if (isInterleavedFileInvalid)
			{
				const string errorMessage = "Unexpected end of file : Missing a quadrature sample.";
				Trace.WriteLine(errorLog + " - " + errorMessage);
				errors.Add(errorMessage);
				validation.AddError(this, "Text File " + fileNameParam.Data, ValidationMessageCode.ValueInvalid, errorMessage);
				wasErrorReported = true;
				isInterleavedFileInvalid = false;
			}

			if (isTabSeparatedFileInvalid)
			{
				const string errorMessage = "Error parsing tab separated file - Please ensure tab separation formatting is correct";
				Trace.WriteLine(errorLog + " - " + errorMessage);
				errors.Add(errorMessage);
				validation.AddError(this, "Text File " + fileNameParam.Data, ValidationMessageCode.ValueInvalid, errorMessage);
				wasErrorReported = true;
				isTabSeparatedFileInvalid = false;
			}

			// Errors encountered whilst parsing - may be empty or invalid samples within the file.
			if (lineWithInvalidSamples.Any())
			{
				// Lists at most ten line numbers, e.g. 15 bad lines give the first ten followed by
				// ", and more.".
				var errorMessage = "Invalid samples on line(s) " +
				                   string.Join(", ", lineWithInvalidSamples.Take(10)) +
				                   (lineWithInvalidSamples.Count > 10 ? ", and more." : string.Empty);
				Trace.WriteLine(errorLog + " - " + errorMessage);
				errors.Add(errorMessage);
				validation.AddError(
					this, "Text File " +
					      fileNameParam.Data +
					      (fileFormatParam.Data == "Complex - Separate Files" ? " and " + secondFileNameParam.Data : string.Empty),
					ValidationMessageCode.ValueInvalid,
					errorMessage);
				wasErrorReported = true;
				// Clearing the list keeps a later parse from repeating these line numbers.
				lineWithInvalidSamples.Clear();
			}

			// Pop up with errors encountered when parsing - mostly used for debugging but useful for users if an error is encountered.
			if (errors.Any())
			{
				// All problems found in one parse go into a single warning box, one per line.
				var p = new MessageBoxParameters("The following errors were encountered when parsing the Txt file for sample data:\n\n" +
				                                 string.Join(Environment.NewLine, errors) +
				                                 "\n\nPlease ensure that the correct File Format is selected and that the sample data in the file is formatted correctly",
					"Error parsing Txt file"
					, MessageBoxButton.Ok, MessageBoxImage.Warning);
				messageBoxService.ShowMessageBox(p);
				errors.Clear();
			}
		}
	}
}
